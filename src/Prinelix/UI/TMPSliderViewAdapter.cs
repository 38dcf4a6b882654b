/*
 * Slider adapter backed by a Unity Slider on the same GameObject, with two TMP labels for the
 * caption and the value. Awake routes the slider's value changes into OnValueChanged. OnDestroy
 * removes that wiring before the base class drops ValueChanged subscribers.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Prinelix.UI {
    [DisallowMultipleComponent]
    [RequireComponent(typeof(Slider))]
    public class TMPSliderViewAdapter : SliderViewAdapterBase<Slider, TMPLabelViewAdapter> {

        [SerializeField]
        private TMPLabelViewAdapter _label;
        [SerializeField]
        private TMPLabelViewAdapter _valueLabel;

        protected override TMPLabelViewAdapter Label { get { return _label; } }
        protected override TMPLabelViewAdapter ValueLabel { get { return _valueLabel; } }

        public override string Text {
            // Uses the serialized fields directly, so both labels must be assigned in the
            // Inspector.
            get { return _label.Text; }
            set { _label.Text = value; }
        }
        public override string ValueText {
            get { return _valueLabel.Text; }
            set { _valueLabel.Text = value; }
        }
        public override float Value {
            get { return Slider.value; }
            set { Slider.value = value; }
        }
        public override float NormalizedValue {
            get { return Slider.normalizedValue; }
            set { Slider.normalizedValue = value; }
        }
        public override bool Enabled {
            get { return Slider.gameObject.activeSelf; }
            // The Slider sits on this same GameObject, so this activates or deactivates the
            // adapter itself.
            set { Slider.gameObject.SetActive(value); }
        }

        private void Awake() {
            Slider.onValueChanged.RemoveAllListeners();
            Slider.onValueChanged.AddListener(OnValueChanged);
        }

        protected override void OnDestroy() {
            Slider.onValueChanged.RemoveAllListeners();
            Slider.onValueChanged = null;
            base.OnDestroy();
        }
    }
}
