/*
 * Exposes the audio options view: a categories container and six volume sliders, published only
 * through ISliderViewAdapter. On Awake it finds the AudioMenuPresenter in the scene and hands
 * itself over. Show and Hide then keep the panel GameObject's active state matched to Visible.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Prinelix.UI
{
    public class UAudioMenuViewAdapter : ViewAdapterBase, IAudioMenuViewAdapter
    {
        #region Inspector Variables
        [SerializeField]
        private GameObject _audioMenuGameObject;
        
        [SerializeField]
        private Transform _categoriesContainer;

        /// ----------------------------------------------
        /// Audio Options
        [SerializeField]
        private TMPSliderViewAdapter _masterVolumeSlider;
        
        [SerializeField]
        private TMPSliderViewAdapter _musicVolumeSlider;

        [SerializeField]
        private TMPSliderViewAdapter _environmentVolumeSlider;

        [SerializeField]
        private TMPSliderViewAdapter _effectsVolumeSlider;

        [SerializeField]
        private TMPSliderViewAdapter _voiceVolumeSlider;

        [SerializeField]
        private TMPSliderViewAdapter _uiVolumeSlider;
        
        #endregion

        #region Public Properties

        public Transform CategoriesContainer => _categoriesContainer;

        /// <summary>
        /// Typed as interfaces, so callers depend only on the slider adapter contract and not on
        /// the TextMeshPro-based fields.
        /// </summary>
        public ISliderViewAdapter MasterVolumeSlider => _masterVolumeSlider;
        public ISliderViewAdapter MusicVolumeSlider => _musicVolumeSlider;
        public ISliderViewAdapter EnvironmentVolumeSlider => _environmentVolumeSlider;
        public ISliderViewAdapter EffectsVolumeSlider => _effectsVolumeSlider;
        public ISliderViewAdapter VoiceVolumeSlider => _voiceVolumeSlider;
        public ISliderViewAdapter UiVolumeSlider => _uiVolumeSlider;

        #endregion

        #region Lifecycle Methods
        /// <summary>
        /// Requires an AudioMenuPresenter in the loaded scene; FindObjectOfType returns null
        /// without one and the Initialize call throws. Visible is seeded from the panel's current
        /// active state.
        /// </summary>
        private void Awake()
        {
            FindObjectOfType<AudioMenuPresenter>().Initialize(this);

            Visible = _audioMenuGameObject.activeSelf;
        }

        /// <summary>
        /// Runs the base Show first, then sets the panel active to whatever Visible holds
        /// afterwards.
        /// </summary>
        public override void Show()
        {
            base.Show();
            _audioMenuGameObject.SetActive(Visible);
        }

        /// <summary>
        /// Same order as Show: base Hide first, then the panel follows Visible.
        /// </summary>
        public override void Hide()
        {
            base.Hide();
            _audioMenuGameObject.SetActive(Visible);
        }
        #endregion
    }
}
