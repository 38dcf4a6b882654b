/*
 * Wraps a Unity Slider with two inspector-assigned labels, one for its caption and one for the
 * value text. Value and NormalizedValue pass through to the slider. Slider changes are forwarded
 * to the base OnValueChanged handler.
 */
using Prinelix.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Prinelix.UI
{
    [DisallowMultipleComponent]
    [RequireComponent(typeof(Slider))]
    public class USliderViewAdapter : SliderViewAdapterBase<Slider, ULabelViewAdapter>
    {
        [SerializeField]
        private ULabelViewAdapter _label;

        [SerializeField]
        private ULabelViewAdapter _valueLabel;

        protected override ULabelViewAdapter Label => _label;

        protected override ULabelViewAdapter ValueLabel => _valueLabel;

        /// <summary>
        /// Text and ValueText use the serialized fields directly, with no fallback lookup, so both
        /// fields need assigning in the inspector.
        /// </summary>
        public override string Text
        {
            get
            {
                return _label.Text;
            }
            set
            {
                _label.Text = value;
            }
        }

        public override string ValueText
        {
            get
            {
                return _valueLabel.Text;
            }
            set
            {
                _valueLabel.Text = value;
            }
        }

        public override float Value
        {
            get
            {
                return Slider.value;
            }
            set
            {
                Slider.value = value;
            }
        }

        /// <summary>
        /// Maps between minValue and maxValue. With a range of 0 to 10, setting 0.5 gives a Value
        /// of 5.
        /// </summary>
        public override float NormalizedValue
        {
            get
            {
                return Slider.normalizedValue;
            }
            set
            {
                Slider.normalizedValue = value;
            }
        }

        /// <summary>
        /// Unlike the other adapters, this shows or hides the slider's whole GameObject, which is
        /// this adapter's own object. activeSelf ignores inactive parents.
        /// </summary>
        public override bool Enabled
        {
            get
            {
                return Slider.gameObject.activeSelf;
            }
            set
            {
                Slider.gameObject.SetActive(value);
            }
        }
        private void Awake()
        {
            // Runtime listeners are cleared first, so OnValueChanged is registered exactly once.
            Slider.onValueChanged.RemoveAllListeners();
            Slider.onValueChanged.AddListener(OnValueChanged);
        }

        protected override void OnDestroy()
        {
            Slider.onValueChanged.RemoveAllListeners();
            Slider.onValueChanged = null;
            base.OnDestroy();
        }
    }
}
