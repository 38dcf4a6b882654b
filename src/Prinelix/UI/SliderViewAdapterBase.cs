/*
 * Base slider adapter that caches the TSlider on its GameObject and leaves labels and values to
 * subclasses. Subclasses call OnValueChanged when the slider moves, which raises ValueChanged.
 * TLabel is unconstrained, so this class never touches the labels itself.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Prinelix.UI {
    public abstract class SliderViewAdapterBase<TSlider, TLabel>: ViewAdapterBase, ISliderViewAdapter
        where TSlider: MonoBehaviour {
        private TSlider _slider;

        protected TSlider Slider {
            get {
                if (_slider == null) {
                    _slider = GetComponent<TSlider>();
                }
                return _slider;
            }
        }

        Transform IViewAdapter.transform { get { return base.transform; } }

        protected abstract TLabel Label { get; }
        protected abstract TLabel ValueLabel { get; }

        public abstract string Text { get; set; }
        public abstract string ValueText { get; set; }
        public abstract float Value { get; set; }
        public abstract float NormalizedValue { get; set; }

        public event FloatEventHandler ValueChanged;

        protected virtual void OnValueChanged(float value) {
            if (ValueChanged != null) { ValueChanged(value); }
        }
        protected virtual void OnDestroy() {
            // Drops all subscribers so the destroyed adapter no longer holds them.
            ValueChanged = null;
        }
    }
}
