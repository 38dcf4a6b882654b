/*
 * Option row with a TMP label and a set of input-field buttons spawned from a prefab into a
 * container. CreateButton adds each new button to Buttons. SetNavigation then links the row and
 * its first two buttons from left to right, skipping disabled ones. Pointer enter, pointer exit
 * and select events are forwarded to the base class with this row as sender.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Prinelix.UI {
    public class TMPOptionInputFieldButtonViewAdapter : USelectableViewAdapter, IOptionInputFieldButtonViewAdapter,
        IPointerEnterHandler, IPointerExitHandler, ISelectHandler {

        [SerializeField]
        private TMPLabelViewAdapter _label;
        [SerializeField]
        private TMPInputFieldButtonViewAdapter _inputFieldButtonPrefab;
        [SerializeField]
        private Transform _inputFieldButtonContainer;

        protected ILabelViewAdapter Label { 
            get {
                if (!_label) { _label = GetComponent<TMPLabelViewAdapter>(); }
                return _label;
            }
        }

        Transform IViewAdapter.transform { get { return base.transform; } }

        public string Text {
            get { return Label.Text; }
            set { Label.Text = value; }
        }   
        /// <summary>
        /// Rows of this kind have no tooltip.
        /// </summary>
        public string GetTooltip() { return string.Empty; }

        public IList<IInputFieldButtonViewAdapter> Buttons { get { return _buttons; } }

        private List<IInputFieldButtonViewAdapter> _buttons = new List<IInputFieldButtonViewAdapter>();

        protected override void OnDestroy() {
            // Only forgets the buttons; it does not destroy them.
            _buttons.Clear();
            base.OnDestroy();
        }

        public IInputFieldButtonViewAdapter CreateButton() {
            var button = GameObject.Instantiate(_inputFieldButtonPrefab);
            // false keeps the prefab's local layout rather than its world position.
            button.transform.SetParent(_inputFieldButtonContainer, false);
            _buttons.Add(button);
            return button;
        }

        public void SetNavigation() {
            // Needs at least two created buttons; only the first two take part, in creation order.
            var btn1 = _buttons[0];
            var btn2 = _buttons[1];

            // For example, with btn1 off and btn2 on, the row's Right goes to btn2 and btn2's Left
            // points back to the row; with both off, nothing is linked.
            if (btn1.Enabled) {
                transform.SetNavigation(NavigationDirection.Right, btn1.transform);
                btn1.transform.SetNavigation(NavigationDirection.Left, transform);
                if (btn2.Enabled) {
                    btn1.transform.SetNavigation(NavigationDirection.Right, btn2.transform);
                    btn2.transform.SetNavigation(NavigationDirection.Left, btn1.transform);
                }
            }
            else if (btn2.Enabled) {
                transform.SetNavigation(NavigationDirection.Right, btn2.transform);
                btn2.transform.SetNavigation(NavigationDirection.Left, transform);
            }
        }

        void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData) {
            OnMouseEnter(this);
        }
        void IPointerExitHandler.OnPointerExit(PointerEventData eventData) {
            OnMouseLeave(this);
        }
        void ISelectHandler.OnSelect(BaseEventData eventData) {
            OnSelected(this);
        }
    }
}
