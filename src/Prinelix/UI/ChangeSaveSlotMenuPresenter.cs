/*
 * Lets the player pick a save slot and apply it. Awake wires the view's buttons. Initialize ties
 * this menu to a parent view, so hiding the parent also hides this menu. Show seeds the pending
 * slot from the last slot used in the general settings. Clicking a slot button only changes that
 * pending value, and nothing is committed until Apply. Apply switches the save manager to the
 * pending slot and closes the menu either way; it saves options and raises SlotChanged only when
 * the switch reports success.
 */
using Prinelix.UI;
using Prinelix.Utilities;
using UnityEngine;
using UnityEngine.EventSystems;
using Rewired;
using System;

namespace Prinelix.UI
{
    public class ChangeSaveSlotMenuPresenter : MonoBehaviour
    {
        [SerializeField]
        private ChangeSaveSlotViewBase _view;
        private IViewAdapter _parent;

        private int _slotIndex;

        public event Action ShowView;
        public event Action HideView;

        public event Action SlotChanged;

        private void Awake()
        {
            _view.ShowView += View_ShowView;
            _view.HideView += View_HideView;
            _view.ApplyButton.Click += ApplyButton_Click;
            _view.CancelButton.Click += CancelButton_Click;
            foreach (IButtonViewAdapter button in _view.SlotButtons)
            {
                button.Click += SlotButton_Click;
            }
        }

        public void Initialize(IViewAdapter parent)
        {
            _parent = parent;
            if (!_parent.IsNullOrDestroyed())
            {
                _parent.HideView += Hide;
            }
        }

        private void OnDestroy()
        {
            if (!_parent.IsNullOrDestroyed())
            {
                _parent.HideView -= Hide;
            }

            _view.ShowView -= View_ShowView;
            _view.HideView -= View_HideView;
            _view.ApplyButton.Click -= ApplyButton_Click;
            _view.CancelButton.Click -= CancelButton_Click;
            foreach (IButtonViewAdapter button in _view.SlotButtons)
            {
                button.Click -= SlotButton_Click;
            }

            // Clearing these events drops outside subscribers, so this destroyed presenter does
            // not keep them reachable.
            ShowView = null;
            HideView = null;

            SlotChanged = null;
        }

        public void Show()
        {
            ControllerFocus.Instance?.Subscribe(_view);
            // Without a slot click, Apply reuses the slot already in use.
            _slotIndex = Options.GeneralSettings.LastSaveSlotUsed;
            _view.Show();
            _view.SelectFirstButton();
        }

        public void Hide()
        {
            ControllerFocus.Instance?.Unsubscribe(_view);
            _view.Hide();
        }

        /// <summary>
        /// Cancel or Back on player 0 acts like the cancel button, but only while the view is
        /// visible.
        /// </summary>
        private void Update()
        {
            var playerInput = ReInput.players.GetPlayer(0);
            if (playerInput.GetButtonDown((int)MapActions.UI_Cancel) || playerInput.GetButtonDown((int)MapActions.UI_Back))
            {
                if (_view.Visible)
                {
                    CancelButton_Click(this);
                }
            }
        }

        private void View_ShowView()
        {
            ShowView?.Invoke();
        }

        private void View_HideView()
        {
            HideView?.Invoke();
        }

        private void ApplyButton_Click(object sender)
        {
            if (SaveManager.ChangeCurrentSlot(_slotIndex))
            {
                Options.Save();
                SlotChanged?.Invoke();
            }

            Hide();
        }

        private void CancelButton_Click(object sender)
        {
            Hide();
        }

        private void SlotButton_Click(object sender)
        {
            IButtonViewAdapter buttonView = (IButtonViewAdapter)sender;
            // The slot index is the button's position among its siblings, so the slot buttons must
            // be ordered under their parent to match the save slot numbers; the third child
            // selects slot 2.
            _slotIndex = buttonView.transform.GetSiblingIndex();
        }
    }
}
