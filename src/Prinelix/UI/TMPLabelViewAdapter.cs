/*
 * Label adapter over TextMeshProUGUI that raises TextChanged whenever its text actually changes.
 */
using System;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

namespace Prinelix.UI {
    public class TMPLabelViewAdapter : LabelViewAdapterBase<TextMeshProUGUI> {
        public override string Text { 
            get { return TextField.text; } 
            set { 
                // Assigning the current string again, e.g. "Play" over "Play", neither writes nor
                // raises TextChanged.
                if (TextField.text != value) {
                    TextField.text = value;
                    OnTextChanged(this, System.EventArgs.Empty);
                } 
            } 
        }
        public override Color Color {
            get { return TextField.color; }
            set { TextField.color = value; }
        }
        public override bool Enabled {
            get { return TextField.enabled; }
            // Toggles only the text component, so the GameObject stays active.
            set { TextField.enabled = value; }
        } 

        public event Action<ILabelViewAdapter, EventArgs> TextChanged;
        protected virtual void OnTextChanged(ILabelViewAdapter sender, EventArgs args) {
            if (TextChanged != null) { TextChanged(sender, args); }
        }
        protected virtual void OnDestroy() {
            // Clears subscribers when the label is destroyed.
            TextChanged = null;
        }
    }
}
