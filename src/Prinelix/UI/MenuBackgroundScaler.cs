/*
 * Sizes a left-anchored RawImage background to the parent canvas every frame, in edit mode as
 * well. On canvases narrower than 16:9, the image widens to keep 16:9 at full height. On wider
 * canvases, the image stays 1920 wide, a fill rect covers the remaining width, and a fade rect
 * scales with that fill.
 */
using Rewired;
using UnityEngine;
using UnityEngine.UI;

namespace Prinelix.UI
{
    [ExecuteInEditMode]
    [RequireComponent(typeof(RawImage))]
    public class MenuBackgroundScaler : MonoBehaviour
    {
        private const float RATIO_16x9 = 16f / 9f;

        [SerializeField]
        private float _width;
        [SerializeField]
        private float _height;
        [SerializeField]
        private RectTransform _fillRect;
        [SerializeField]
        private RectTransform _fadeRect;
        [SerializeField]
        private float _maxFadeWidth;
        private Canvas _canvas;
        private RawImage _image;

        #region Unity Messages

        private void OnEnable()
        {
            if (_image == null)
            {
                _image = GetComponent<RawImage>();
            }
            // Anchors and pivot sit at the left middle, so sizeDelta grows the image rightward and
            // a zero anchoredPosition keeps it on the left edge.
            _image.rectTransform.anchorMin = new Vector2(0f, 0.5f);
            _image.rectTransform.anchorMax = new Vector2(0f, 0.5f);
            _image.rectTransform.pivot = new Vector2(0f, 0.5f);
        }

        private void Update()
        {
            if (_canvas == null)
            {
                _canvas = GetComponentInParent<Canvas>();
            }

            Vector2 screenSize = ((RectTransform) _canvas.transform).sizeDelta;

            // Example: a 1440x1080 canvas has ratio 1.33, below 1.78, so the image becomes
            // 1920x1080 and the fill and fade rects keep their last sizes.
            if (screenSize.x / screenSize.y < RATIO_16x9)
            {
                _image.rectTransform.sizeDelta = new Vector3(screenSize.y * RATIO_16x9, screenSize.y, 1f);
            }
            else
            {
                _image.rectTransform.sizeDelta = new Vector3(1920f, screenSize.y, 1f);
                // Example: a 2560x1080 canvas gives a 640-wide fill and a fade width of 2560
                // clamped to _maxFadeWidth.
                _fillRect.sizeDelta = new Vector2(screenSize.x - _image.rectTransform.sizeDelta.x, _fillRect.sizeDelta.y);
                _fadeRect.sizeDelta = new Vector2(Mathf.Clamp(_fillRect.rect.width * 4f, 0f, _maxFadeWidth), _fadeRect.sizeDelta.y);
            }
            _image.rectTransform.anchoredPosition = Vector2.zero;
        }
        #endregion
    }
}
