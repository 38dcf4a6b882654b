/*
 * Binds the graphics options panel to its presenter. Twenty-one option buttons, a field of view
 * slider, a scroll view and the categories container are serialized here and handed out only
 * through interfaces. Awake finds the GraphicsMenuPresenter in the scene, initializes it with this
 * view and seeds Visible from the panel's active state. Show and Hide run the base logic and then
 * set the panel GameObject active to match Visible.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Prinelix.UI
{
    public class UGraphicsMenuViewAdapter : ViewAdapterBase, IGraphicsMenuViewAdapter
    {
        #region Inspector Variables
        
        /// <summary>
        /// Root GameObject toggled by Show and Hide; its active state at Awake becomes the initial
        /// Visible.
        /// </summary>
        [SerializeField]
        private GameObject _graphicsMenuGameObject;
        /// <summary>
        /// Handed out as CategoriesContainer for this panel's category headers.
        /// </summary>
        [SerializeField]
        private Transform _categoriesContainer;

        /// <summary>
        /// Unlike the audio and general adapters, this one also publishes a scroll view, as
        /// IScrollviewViewAdapter.
        /// </summary>
        [SerializeField]
        private UScrollviewViewAdapter _scrollview;
            
        /// <summary>
        /// Option buttons, in the same order as their properties below; each is exposed only as
        /// IOptionButtonViewAdapter.
        /// </summary>
        [SerializeField]
        private TMPOptionButtonViewAdapter _presetButton;
        [SerializeField]
        private TMPOptionButtonViewAdapter _resolutionButton;
        [SerializeField]
        private TMPOptionButtonViewAdapter _colorModeButton;
        [SerializeField]
        private TMPOptionButtonViewAdapter _fullScreenButton;
        [SerializeField]
        private TMPOptionButtonViewAdapter _fixedFrameRateButton;
        [SerializeField]
        private TMPOptionButtonViewAdapter _verticalSyncButton;
        [SerializeField]
        private TMPOptionButtonViewAdapter _drawDistanceButton;
        [SerializeField]
        private TMPOptionButtonViewAdapter _textureQualityButton;
        [SerializeField]
        private TMPOptionButtonViewAdapter _shadowQualityButton;
        [SerializeField]
        private TMPOptionButtonViewAdapter _billboardDensityButton;
        [SerializeField]
        private TMPOptionButtonViewAdapter _grassButton;
        [SerializeField]
        private TMPOptionButtonViewAdapter _cloudsButton;
        [SerializeField]
        private TMPOptionButtonViewAdapter _cloudsOcclusionButton;
        [SerializeField]
        private TMPOptionButtonViewAdapter _waterQualityButton;
        [SerializeField]
        private TMPOptionButtonViewAdapter _waterReflectionsButton;
        [SerializeField]
        private TMPOptionButtonViewAdapter _causticsButton;
        [SerializeField]
        private TMPOptionButtonViewAdapter _antialiasingButton;
        [SerializeField]
        private TMPOptionButtonViewAdapter _ambientOcclusionButton;
        [SerializeField]
        private TMPOptionButtonViewAdapter _bloomButton;
        [SerializeField]
        private TMPOptionButtonViewAdapter _lensEffectsButton;
        [SerializeField]
        private TMPOptionButtonViewAdapter _motionBlurButton;

        /// <summary>
        /// A plain TMPSliderViewAdapter, exposed as ISliderViewAdapter rather than the
        /// IOptionSliderViewAdapter the general panel uses for its slider.
        /// </summary>
        [SerializeField]
        private TMPSliderViewAdapter _fieldOfViewSlider;

        #endregion

        #region Public Properties
        /// <summary>
        /// Read-only pass-throughs of the serialized fields, typed as interfaces so callers depend
        /// only on the adapter contracts.
        /// </summary>
        public Transform CategoriesContainer => _categoriesContainer;
        public IScrollviewViewAdapter Scrollview => _scrollview;
        public IOptionButtonViewAdapter PresetButton => _presetButton;
        public IOptionButtonViewAdapter ResolutionButton => _resolutionButton;
        public IOptionButtonViewAdapter ColorModeButton => _colorModeButton;
        public IOptionButtonViewAdapter FullScreenButton => _fullScreenButton;
        public IOptionButtonViewAdapter FixedFrameRateButton => _fixedFrameRateButton;
        public IOptionButtonViewAdapter VerticalSyncButton => _verticalSyncButton;
        public IOptionButtonViewAdapter DrawDistanceButton => _drawDistanceButton;
        public IOptionButtonViewAdapter TextureQualityButton => _textureQualityButton;
        public IOptionButtonViewAdapter ShadowQualityButton => _shadowQualityButton;
        public IOptionButtonViewAdapter BillboardDensityButton => _billboardDensityButton;
        public IOptionButtonViewAdapter GrassButton => _grassButton;
        public IOptionButtonViewAdapter CloudsButton => _cloudsButton;
        public IOptionButtonViewAdapter CloudsOcclusionButton => _cloudsOcclusionButton;
        public IOptionButtonViewAdapter WaterQualityButton => _waterQualityButton;
        public IOptionButtonViewAdapter WaterReflectionsButton => _waterReflectionsButton;
        public IOptionButtonViewAdapter CausticsButton => _causticsButton;
        public IOptionButtonViewAdapter AntialiasingButton => _antialiasingButton;
        public IOptionButtonViewAdapter AmbientOcclusionButton => _ambientOcclusionButton;
        public IOptionButtonViewAdapter BloomButton => _bloomButton;
        public IOptionButtonViewAdapter LensEffectsButton => _lensEffectsButton;
        public IOptionButtonViewAdapter MotionBlurButton => _motionBlurButton;
        public ISliderViewAdapter FieldOfViewSlider => _fieldOfViewSlider;

        #endregion
        
        #region Lifecycle Methods
        /// <summary>
        /// Requires a GraphicsMenuPresenter in the loaded scene; FindObjectOfType returns null
        /// otherwise and the Initialize call throws. Initialization happens before Visible is
        /// seeded.
        /// </summary>
        private void Awake()
        {
            FindObjectOfType<GraphicsMenuPresenter>().Initialize(this);

            Visible = _graphicsMenuGameObject.activeSelf;
        }

        /// <summary>
        /// Base Show first, then the GameObject is activated or deactivated to match Visible.
        /// </summary>
        public override void Show()
        {
            base.Show();
            _graphicsMenuGameObject.SetActive(Visible);
        }

        /// <summary>
        /// Mirror of Show: base Hide, then the GameObject follows Visible.
        /// </summary>
        public override void Hide()
        {
            base.Hide();
            _graphicsMenuGameObject.SetActive(Visible);
        }

        #endregion
    }
}
