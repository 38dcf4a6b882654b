// The game's post-processing layer on a camera: the profile of effects it renders and its anti-aliasing mode.
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

namespace Prinelix.PostEffects
{
    /// <summary>
    /// Sits on each camera that has post effects. Profile holds the effect settings that the
    /// controllers switch and tune; AntialiasingMode is passed to the camera's PostProcessLayer
    /// when it has one.
    /// </summary>
    [RequireComponent(typeof(Camera))]
    public class PrinelixPfxLayer : MonoBehaviour
    {
        [SerializeField]
        private PostProcessProfile _profile;

        [SerializeField]
        private PostProcessLayer.Antialiasing _antialiasingMode = PostProcessLayer.Antialiasing.None;

        public PostProcessProfile Profile
        {
            get
            {
                if (_profile == null)
                    _profile = ScriptableObject.CreateInstance<PostProcessProfile>();
                return _profile;
            }
            set { _profile = value; }
        }

        public PostProcessLayer.Antialiasing AntialiasingMode
        {
            get { return _antialiasingMode; }
            set
            {
                _antialiasingMode = value;
                PostProcessLayer layer = GetComponent<PostProcessLayer>();
                if (layer != null)
                    layer.antialiasingMode = value;
            }
        }
    }
}
