/*
 * New game menu view. It exposes its serialized option buttons, action buttons and lobby detail
 * labels through the base contract, shows and hides a root GameObject, and cross-fades tooltip
 * text with LeanTween on this GameObject. SetTooltip fades the current text out over a time scaled
 * by its alpha and chains FadeTooltipIn for non-empty text, while ClearTooltip cancels fades and
 * blanks the tooltip at once. ToggleHostButtons switches a set of controls together, and the back
 * button is the first button to select.
 */
using static Options;
using UnityEngine;

namespace Prinelix.UI
{
    public class TMPNewGameMenuViewAdapter : NewGameMenuViewAdapterBase
    {
        /// <summary>
        /// Seconds for a full fade-in; a fade-out lasts this times the current alpha.
        /// </summary>
        private const float FADE_TIME = 0.15f;

        [SerializeField]
        private GameObject _newGameViewGameObject;
        [SerializeField]
        private TMPOptionButtonViewAdapter _modeOptionButton;
        [SerializeField]
        private TMPOptionButtonViewAdapter _difficultyOptionButton;
        [SerializeField]
        private TMPOptionButtonViewAdapter _worldOptionButton;
        [SerializeField]
        private TMPOptionButtonViewAdapter _genderOptionButton;
        [SerializeField]
        private TMPOptionButtonViewAdapter _gender2OptionButton;
        [SerializeField]
        private TMPOptionButtonViewAdapter _permadeathOptionButton;
        [SerializeField]
        private TMPOptionButtonViewAdapter _wildlifeOptionButton;
        [SerializeField]
        private TMPOptionButtonViewAdapter _startingCrateOptionButton;
        [SerializeField]
        private TMPLabelButtonViewAdapter _kickButton;
        [SerializeField]
        private TMPLabelButtonViewAdapter _startButton;
        [SerializeField]
        private TMPLabelButtonViewAdapter _backButton;
        [SerializeField]
        private UCanvasGroupViewAdapter _tooltipCanvasGroup;
        [SerializeField]
        private TMPLabelViewAdapter _tooltipLabel;
        [SerializeField]
        private TMPLabelViewAdapter _titleLabel;
        [SerializeField]
        private GameObject _lobbyDetails;
        [SerializeField]
        private UButtonViewAdapter _copyCodeButton;
        [SerializeField]
        private TMPLabelViewAdapter _lobbyNameLabel;
        [SerializeField]
        private TMPLabelViewAdapter _regionLabel;
        [SerializeField]
        private TMPLabelViewAdapter _pingLabel;
        [SerializeField]
        private TMPLabelViewAdapter _codeLabel;

        private string _tooltip;

        public override IOptionButtonViewAdapter ModeOptionButton => _modeOptionButton;
        public override IOptionButtonViewAdapter DifficultyOptionButton => _difficultyOptionButton;
        public override IOptionButtonViewAdapter WorldOptionButton => _worldOptionButton;
        public override IOptionButtonViewAdapter GenderOptionButton => _genderOptionButton;
        public override IOptionButtonViewAdapter Gender2OptionButton => _gender2OptionButton;
        public override IOptionButtonViewAdapter PermadeathOptionButton => _permadeathOptionButton;
        public override IOptionButtonViewAdapter WildlifeOptionButton => _wildlifeOptionButton;
        public override IOptionButtonViewAdapter StartingCrateOptionButton => _startingCrateOptionButton;
        public override ILabelButtonViewAdapter KickButton => _kickButton;
        public override ILabelButtonViewAdapter StartButton => _startButton;
        public override ILabelButtonViewAdapter BackButton => _backButton;
        public override ILabelViewAdapter TitleLabel => _titleLabel;
        public override GameObject LobbyDetails => _lobbyDetails;
        public override IButtonViewAdapter CopyCodeButton => _copyCodeButton;
        public override ILabelViewAdapter LobbyNameLabel => _lobbyNameLabel;
        public override ILabelViewAdapter RegionLabel => _regionLabel;
        public override ILabelViewAdapter PingLabel => _pingLabel;
        public override ILabelViewAdapter CodeLabel => _codeLabel;

        public override IButtonViewAdapter GetFirstButton()
        {
            // The back button, not the first option, is what SelectFirstButton selects.
            return _backButton;
        }

        private void Awake()
        {
            // Visible starts from the root's active state as set in the scene.
            Visible = _newGameViewGameObject.activeSelf;

            ClearTooltip();
        }

        public override void Show()
        {
            // Only an inactive root is shown, so OnViewShow runs once per opening; unlike the
            // create-session view, button interactability is not reset here.
            if (!_newGameViewGameObject.activeSelf)
            {
                ClearTooltip();

                _newGameViewGameObject.SetActive(true);

                Visible = true;

                OnViewShow();
            }
        }

        public override void Hide()
        {
            if (_newGameViewGameObject.activeSelf)
            {
                // Visible is cleared and OnViewHide raised while the root is still active; only
                // then is the root deactivated.
                Visible = false;

                OnViewHide();

                _newGameViewGameObject.SetActive(false);
            }
        }

        private void ClearTooltip()
        {
            // Cancels every LeanTween on this GameObject, including a pending fade-in that would
            // otherwise write an old tooltip after clearing.
            LeanTween.cancel(gameObject);
            _tooltip = null;
            _tooltipLabel.Text = string.Empty;
            _tooltipCanvasGroup.Alpha = 0f;
        }

        public override void SetTooltip(string tooltip)
        {
            // A repeat of the shown non-empty tooltip returns early so its fade is not restarted;
            // null or empty always passes through.
            if (!string.IsNullOrEmpty(_tooltip) && _tooltip == tooltip)
            {
                return;
            }
            _tooltip = tooltip;

            LeanTween.cancel(gameObject);
            FadeTooltipOut();
        }

        private void FadeTooltipOut()
        {
            var alpha = _tooltipCanvasGroup.Alpha;
            // Example: alpha 0.5 fades to 0 in 0.075 s, and alpha 0 finishes at once.
            // setIgnoreTimeScale keeps the fade moving when Time.timeScale is 0.
            var lt = LeanTween.value(gameObject, FadeCallback, alpha, 0f, alpha * FADE_TIME).setIgnoreTimeScale(true);
            if (!string.IsNullOrEmpty(_tooltip))
            {
                // The label text changes only at zero alpha, after the fade-out completes.
                lt.setOnComplete(FadeTooltipIn);
            }
        }

        private void FadeTooltipIn()
        {
            _tooltipLabel.Text = _tooltip;

            // Always fades up from 0 over the full FADE_TIME.
            LeanTween.value(gameObject, FadeCallback, 0f, 1f, FADE_TIME).setIgnoreTimeScale(true);
        }

        private void FadeCallback(float fade)
        {
            _tooltipCanvasGroup.Alpha = fade;
        }

        /// <summary>
        /// Gender2OptionButton, the lobby labels and the title are not in this set; the state given
        /// applies to every listed control alike.
        /// </summary>
        public void ToggleHostButtons(bool state)
        {
            ModeOptionButton.Interactable = state;
            DifficultyOptionButton.Interactable = state;
            WorldOptionButton.Interactable = state;
            GenderOptionButton.Interactable = state;
            PermadeathOptionButton.Interactable = state;
            WildlifeOptionButton.Interactable = state;
            StartingCrateOptionButton.Interactable = state;
            CopyCodeButton.Interactable = state;
            KickButton.Interactable = state;
            StartButton.Interactable = state;
            BackButton.Interactable = state;
        }
    }
}
