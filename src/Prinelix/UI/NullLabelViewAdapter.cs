/*
 * Null label adapter whose Text and Color just hold written values.
 */
using UnityEngine;

namespace Prinelix.UI {
    public class NullLabelViewAdapter : NullViewAdapter<NullLabelViewAdapter>, ILabelViewAdapter {
        public string Text { get; set; }
        public Color Color { get; set; }
    }
}
