/*
 * Null slider adapter: text and value properties store writes, and ValueChanged discards
 * subscribers, so it never fires.
 */
namespace Prinelix.UI {
    public class NullSliderViewAdapter : NullViewAdapter<NullSliderViewAdapter>, ISliderViewAdapter {
        public string Text { get; set; }
        public string ValueText { get; set; }
        public float Value { get; set; }
        event FloatEventHandler ISliderViewAdapter.ValueChanged {
            add { }
            remove { }
        }
    }
}
