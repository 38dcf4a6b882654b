/*
 * Adapter over a TMP_InputField on the same GameObject that maps Text and CharacterLimit onto the
 * field. It routes the field's value-changed and end-edit callbacks into the base class handlers
 * and removes them again on destroy.
 */
using TMPro;
using UnityEngine;

namespace Prinelix.UI {
    [RequireComponent(typeof(TMP_InputField))]
    public class TMPInputFieldViewAdapter : InputFieldViewAdapterBase<TMP_InputField> {
        public override string Text {
            get { return InputField.text; }
            set { InputField.text = value; }
        }
        public override int CharacterLimit { 
            get { return InputField.characterLimit; } 
            set { InputField.characterLimit = value; } 
        }

        private void Awake() {
            // Clearing first leaves this handler as the only script-added listener; persistent
            // listeners set in the Inspector are untouched.
            InputField.onValueChanged.RemoveAllListeners();
            InputField.onValueChanged.AddListener(OnValueChanged);

            InputField.onEndEdit.RemoveAllListeners();
            // Ending an edit is reported through OnKeyDown.
            InputField.onEndEdit.AddListener(OnKeyDown);
        }

        protected override void OnDestroy() {
            InputField.onValueChanged.RemoveAllListeners();
            InputField.onValueChanged = null;

            InputField.onEndEdit.RemoveAllListeners();
            InputField.onEndEdit = null;

            base.OnDestroy();
        }

        public override void Select() {
            base.Select();
            InputField.Select();
            // Focuses the field and starts text entry, so typing works right away.
            InputField.ActivateInputField();
        }
    }
}
