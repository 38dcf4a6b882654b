/*
 * Binds the general options panel to its presenter. Eight controls, seven option buttons and one
 * option slider, are serialized here, and the properties hand them out only as
 * IOptionButtonViewAdapter and IOptionSliderViewAdapter. Awake locates the GeneralMenuPresenter,
 * passes this view to it and seeds Visible. Show and Hide then mirror Visible onto the panel
 * GameObject.
 */
using TMPro;
using UnityEngine;

namespace Prinelix.UI
{
    public class UGeneralMenuViewAdapter : ViewAdapterBase, IGeneralMenuViewAdapter
    {
        #region Inspector Variables

        /// <summary>
        /// Root GameObject toggled by Show and Hide; its active state at Awake becomes the initial
        /// Visible.
        /// </summary>
        [SerializeField]
        private GameObject _generalMenuPanel;
        
        [SerializeField]
        private Transform _categoriesContainer;

        /// ----------------------------------------------
        /// General Options

        [SerializeField]
        private TMPOptionButtonViewAdapter _hudInformationButton;
        
        [SerializeField]
        private TMPOptionButtonViewAdapter _crosshairButton;
        
        [SerializeField]
        private TMPOptionButtonViewAdapter _highlightingButton;
        
        [SerializeField]
        private TMPOptionButtonViewAdapter _temperatureUnitsButton;
        
        [SerializeField]
        private TMPOptionButtonViewAdapter _tutorialButton;
        
        [SerializeField]
        private TMPOptionButtonViewAdapter _cameraViewModeButton;

        /// <summary>
        /// The one slider on this panel, exposed as IOptionSliderViewAdapter rather than the plain
        /// slider interface.
        /// </summary>
        [SerializeField]
        private TMPOptionSliderViewAdapter _oceanRotationSlider;

        [SerializeField]
        private TMPOptionButtonViewAdapter _languageButton;
        
        #endregion

        #region Public Properties
        public Transform CategoriesContainer => _categoriesContainer;
        public IOptionButtonViewAdapter HudInformationButton => _hudInformationButton;
        public IOptionButtonViewAdapter CrosshairButton => _crosshairButton;
        public IOptionButtonViewAdapter HighlightingButton => _highlightingButton;
        public IOptionButtonViewAdapter TemperatureUnitsButton => _temperatureUnitsButton;
        public IOptionButtonViewAdapter TutorialButton => _tutorialButton;
        public IOptionButtonViewAdapter CameraViewModeButton => _cameraViewModeButton;
        public IOptionSliderViewAdapter OceanRotationSlider => _oceanRotationSlider;
        public IOptionButtonViewAdapter LanguageButton => _languageButton;

        #endregion

        #region Lifecycle Methods
        /// <summary>
        /// Needs a GeneralMenuPresenter in the loaded scene, otherwise FindObjectOfType returns
        /// null and Initialize throws. The presenter receives this view before Visible is seeded
        /// from the panel.
        /// </summary>
        private void Awake()
        {
            FindObjectOfType<GeneralMenuPresenter>().Initialize(this);

            Visible = _generalMenuPanel.activeSelf;
        }

        /// <summary>
        /// Base Show runs first; the panel's active state then follows Visible.
        /// </summary>
        public override void Show()
        {
            base.Show();
            _generalMenuPanel.SetActive(Visible);
        }

        /// <summary>
        /// Same order as Show: base Hide first, then the panel follows Visible.
        /// </summary>
        public override void Hide()
        {
            base.Hide();
            _generalMenuPanel.SetActive(Visible);
        }
        #endregion
    }
}
