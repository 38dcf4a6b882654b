/*
 * Save slot picker view whose slot buttons are the TMP label buttons under a group object; each is
 * labelled with its position and moves a marker onto itself when clicked. Show and Hide switch the
 * root object, keep Visible in step and raise the view events. The first button is the one at the
 * last used save slot index.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Prinelix.UI
{
    public class TMPChangeSaveSlotView : ChangeSaveSlotViewBase
    {
        [SerializeField]
        private GameObject _changeSaveSlotViewGameObject;
        [SerializeField]
        private GameObject _slotButtonsGroup;
        [SerializeField]
        private UButtonViewAdapter _applyButton;
        [SerializeField]
        private UButtonViewAdapter _cancelButton;
        [SerializeField]
        private ButtonMarker _slotButtonMarker;
        private TMPLabelButtonViewAdapter[] _slotButtons;

        public override IButtonViewAdapter ApplyButton => _applyButton;
        public override IButtonViewAdapter CancelButton => _cancelButton;

        public override IButtonViewAdapter[] SlotButtons
        {
            get
            {
                // The list is cached on first read, and the true argument also collects buttons on
                // inactive children.
                if (_slotButtons == null)
                {
                    _slotButtons = _slotButtonsGroup.GetComponentsInChildren<TMPLabelButtonViewAdapter>(true);
                }
                return _slotButtons;
            }
        }

        private void Awake()
        {
            Visible = _changeSaveSlotViewGameObject.activeSelf;

            foreach (TMPLabelButtonViewAdapter slotButton in SlotButtons)
            {
                // The third child, at sibling index 2, gets the text key followed by 3.
                slotButton.Text = $"CHANGE_SAVE_SLOT_MENU_BUTTON_SLOT {slotButton.transform.GetSiblingIndex() + 1}";
                slotButton.Click += SlotButton_Click;
            }
        }

        private void SlotButton_Click(object sender)
        {
            var button = (TMPLabelButtonViewAdapter) sender;
            MarkButton(button);
        }

        private void MarkButton(IButtonViewAdapter button)
        {
            // With no marker assigned, nothing moves.
            _slotButtonMarker?.SetPosition(button.transform as RectTransform);
        }

        public override void Show()
        {
            // Acts only when the root is inactive, so a repeated Show does not raise OnViewShow
            // twice.
            if (!_changeSaveSlotViewGameObject.activeSelf)
            {
                _changeSaveSlotViewGameObject.SetActive(true);
                MarkButton(GetFirstButton());

                Visible = true;

                OnViewShow();
            }
        }

        public override void Hide()
        {
            if (_changeSaveSlotViewGameObject.activeSelf)
            {
                Visible = false;

                // The hide event fires before the root is deactivated.
                OnViewHide();

                _changeSaveSlotViewGameObject.SetActive(false);
            }
        }

        public override IButtonViewAdapter GetFirstButton()
        {
            int lastSaveSlot = Options.GeneralSettings.LastSaveSlotUsed;
            // LastSaveSlotUsed is used as a zero-based child index: 0 picks the first slot button.
            return _slotButtonsGroup.transform.GetChild(lastSaveSlot).GetComponent<TMPLabelButtonViewAdapter>();
        }
    }
}
