/*
 * Holds serialized references to the fader's canvas group, solid image and custom texture, and
 * exposes them only through their adapter interfaces. Show and Hide toggle the object assigned to
 * _gameObject rather than this component's own object.
 */
using UnityEngine;

namespace Prinelix.UI
{
    public class FaderView : MonoBehaviour
    {
        #region Fields

        /// <summary>
        /// The object that Show and Hide switch on and off; it is assigned in the inspector and can
        /// differ from this component's object.
        /// </summary>
        [SerializeField] private GameObject _gameObject;
        [SerializeField] private UCanvasGroupViewAdapter _canvasGroup;
        [SerializeField] private UImageViewAdapter _image;
        [SerializeField] private UTextureViewAdapter _customTexture;
        
        #endregion

        #region Properties

        public ICanvasGroupViewAdapter CanvasGroup
        {
            get { return _canvasGroup; }
        }

        public IImageViewAdapter Image
        {
            get { return _image; }
        }

        public ITextureViewAdapter CustomTexture
        {
            get { return _customTexture; }
        }

        #endregion

        public void Show()
        {
            _gameObject.SetActive(true);
        }

        public void Hide()
        {
            _gameObject.SetActive(false);
        }
    }
}
