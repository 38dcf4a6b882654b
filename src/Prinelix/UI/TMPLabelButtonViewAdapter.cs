/*
 * Button adapter whose text and color both go to a TMP label.
 */
using UnityEngine;

namespace Prinelix.UI {
    public class TMPLabelButtonViewAdapter : UButtonViewAdapter, ILabelButtonViewAdapter {
        [SerializeField]
        private TMPLabelViewAdapter _label;

        protected TMPLabelViewAdapter Label {
            get {
                // Falls back to a TMPLabelViewAdapter on the same GameObject when none was
                // assigned.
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
        /// Reads and writes the label's text color.
        /// </summary>
        public override Color Color {
            get { return Label.Color; }
            set { Label.Color = value; }
        }
    }
}
