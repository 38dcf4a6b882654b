/*
 * A button with a text label. Text and Color go to a ULabelViewAdapter, either the serialized one
 * or one on the same object. Color here therefore tints the label text rather than the button's
 * highlight.
 */
using Prinelix.UI;
using UnityEngine;

namespace Prinelix.UI
{
    public class ULabelButtonViewAdapter : UButtonViewAdapter, ILabelButtonViewAdapter, ILabelViewAdapter, IViewAdapter, IButtonViewAdapter, ISelectableViewAdapter
    {
        [SerializeField]
        private ULabelViewAdapter _label;

        protected ULabelViewAdapter Label
        {
            get
            {
                // Unity's bool test also treats a destroyed label as missing and looks it up
                // again.
                if (!_label)
                {
                    _label = GetComponent<ULabelViewAdapter>();
                }
                return _label;
            }
        }

        public string Text
        {
            get
            {
                return Label.Text;
            }
            set
            {
                Label.Text = value;
            }
        }

        public override Color Color
        {
            get
            {
                return Label.Color;
            }
            set
            {
                Label.Color = value;
            }
        }
    }
}
