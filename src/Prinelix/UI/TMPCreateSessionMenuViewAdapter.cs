/*
 * Create-session menu view. Show re-enables all buttons, resets the tooltip and activates the
 * root, while Hide raises OnViewHide before deactivating it. Tooltips cross-fade through LeanTween
 * on this GameObject: SetTooltip fades the current text out, then FadeTooltipIn swaps in the new
 * text and fades it up. ClearTooltip cancels any running fade and hides the tooltip at once.
 */
using UnityEngine;

namespace Prinelix.UI
{
    public class TMPCreateSessionMenuViewAdapter : CreateSessionMenuViewAdapterBase
    {
        /// <summary>
        /// Seconds for a full fade; fade-outs scale this by the current alpha.
        /// </summary>
        private const float FADE_TIME = 0.15f;

        [SerializeField]
        private GameObject _createSessionViewGameObject;
        [SerializeField]
        private TMPInputFieldViewAdapter _inputField;
        [SerializeField]
        private TMPOptionButtonViewAdapter _visibilityOptionButton;
        [SerializeField]
        private TMPOptionButtonViewAdapter _regionOptionButton;
        [SerializeField]
        private TMPLabelButtonViewAdapter _createButton;
        [SerializeField]
        private TMPLabelButtonViewAdapter _backButton;
        [SerializeField]
        private UCanvasGroupViewAdapter _tooltipCanvasGroup;
        [SerializeField]
        private TMPLabelViewAdapter _tooltipLabel;

        private string _tooltip;

        public override IInputFieldViewAdapter InputField => _inputField;
        public override IOptionButtonViewAdapter VisibilityOptionButton => _visibilityOptionButton;
        public override IOptionButtonViewAdapter RegionOptionButton => _regionOptionButton;
        public override ILabelButtonViewAdapter CreateButton => _createButton;
        public override ILabelButtonViewAdapter BackButton => _backButton;

        public override IButtonViewAdapter GetFirstButton()
        {
            return _visibilityOptionButton;
        }

        private void Awake()
        {
            Visible = _createSessionViewGameObject.activeSelf;

            ClearTooltip();
        }

        public override void Show()
        {
            if (!_createSessionViewGameObject.activeSelf)
            {
                // Buttons are re-enabled on each Show, so a disable from
                // SetAllButtonInteractability does not carry over to the next opening.
                SetAllButtonInteractability(true);

                ClearTooltip();

                _createSessionViewGameObject.SetActive(true);

                Visible = true;

                OnViewShow();
            }
        }

        public override void Hide()
        {
            if (_createSessionViewGameObject.activeSelf)
            {
                Visible = false;

                OnViewHide();

                _createSessionViewGameObject.SetActive(false);
            }
        }

        private void ClearTooltip()
        {
            LeanTween.cancel(gameObject);
            _tooltip = null;
            _tooltipLabel.Text = string.Empty;
            _tooltipCanvasGroup.Alpha = 0f;
        }

        public override void SetTooltip(string tooltip)
        {
            // Re-sending the same non-empty tooltip keeps the running fade, while a null or empty
            // request always restarts the fade-out.
            if (!string.IsNullOrEmpty(_tooltip) && _tooltip == tooltip)
            {
                return;
            }
            _tooltip = tooltip;

            // Cancelling first stops a pending fade-in from showing the previous text.
            LeanTween.cancel(gameObject);
            FadeTooltipOut();
        }

        private void FadeTooltipOut()
        {
            var alpha = _tooltipCanvasGroup.Alpha;
            // Example: at alpha 1 the fade-out takes 0.15 s, and at 0.4 it takes 0.06 s. Ignoring
            // the time scale lets fades run even when Time.timeScale is 0.
            var lt = LeanTween.value(gameObject, FadeCallback, alpha, 0f, alpha * FADE_TIME).setIgnoreTimeScale(true);
            if (!string.IsNullOrEmpty(_tooltip))
            {
                // Only a non-empty tooltip fades back in; an empty one just fades out, leaving the
                // old label text at zero alpha.
                lt.setOnComplete(FadeTooltipIn);
            }
        }

        private void FadeTooltipIn()
        {
            _tooltipLabel.Text = _tooltip;

            LeanTween.value(gameObject, FadeCallback, 0f, 1f, FADE_TIME).setIgnoreTimeScale(true);
        }

        private void FadeCallback(float fade)
        {
            _tooltipCanvasGroup.Alpha = fade;
        }

        public override void SetAllButtonInteractability(bool state)
        {
            // The input field is not part of this switch.
            VisibilityOptionButton.Interactable = state;
            RegionOptionButton.Interactable = state;
            CreateButton.Interactable = state;
            BackButton.Interactable = state;
        }
    }
}
