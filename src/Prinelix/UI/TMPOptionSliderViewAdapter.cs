/*
 * Option slider that shows its value as a percentage and reports pointer enter, pointer exit and
 * selection through its own events. Each value change refreshes the value text before the base
 * class raises ValueChanged, so subscribers read the updated text.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Prinelix.UI {
    public class TMPOptionSliderViewAdapter : TMPSliderViewAdapter, IOptionSliderViewAdapter,
        IPointerEnterHandler, IPointerExitHandler, ISelectHandler {
        [SerializeField]
        private string _tooltip;

        public string GetTooltip() { return _tooltip; }

        /// <summary>
        /// Maps straight to the underlying Slider's interactable flag.
        /// </summary>
        public bool Interactable { 
            get { return Slider.interactable; } 
            set { Slider.interactable = value; } 
        }

        public event Action<ISelectableViewAdapter> MouseEnter;
        protected virtual void OnMouseEnter(ISelectableViewAdapter sender) {
            if (MouseEnter != null) { MouseEnter(sender); }
        }

        public event Action<ISelectableViewAdapter> MouseLeave;
        protected virtual void OnMouseLeave(ISelectableViewAdapter sender) {
            if (MouseLeave != null) { MouseLeave(sender); }
        }

        public event Action<ISelectableViewAdapter> Selected;
        protected virtual void OnSelected(ISelectableViewAdapter sender) {
            if (Selected != null) { Selected(sender); }
        }

        protected override void OnDestroy() {
            // Clears these subscribers before the base class clears ValueChanged.
            MouseEnter = null;
            MouseLeave = null;
            Selected = null;
            base.OnDestroy();
        }

        protected override void OnValueChanged(float value) {
            Refresh();
            base.OnValueChanged(value);
        }

        public void Refresh() {
            // P0 multiplies by 100 and rounds to a whole number, so 0.456 shows as 46 percent,
            // with the sign placed by the current culture.
            ValueText = string.Format("{0:P0}", NormalizedValue);
        }

        Transform IViewAdapter.transform { get { return base.transform; } }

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
