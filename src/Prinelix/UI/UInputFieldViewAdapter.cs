/*
 * Wraps a legacy Unity InputField. Text and character limit pass straight through. The field's
 * value-changed and end-edit events go to the base class's OnValueChanged and OnKeyDown handlers.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Prinelix.UI
{
    [RequireComponent(typeof(InputField))]
    public class UInputFieldViewAdapter : InputFieldViewAdapterBase<InputField>
    {
        public override string Text
        {
            get
            {
                return InputField.text;
            }
            set
            {
                InputField.text = value;
            }
        }

        public override int CharacterLimit
        {
            get
            {
                return InputField.characterLimit;
            }
            set
            {
                // Unity treats a limit of 0 as no limit.
                InputField.characterLimit = value;
            }
        }

        private void Awake()
        {
            // Runtime listeners are cleared first, so each handler is registered once.
            InputField.onValueChanged.RemoveAllListeners();
            InputField.onValueChanged.AddListener(OnValueChanged);
            InputField.onEndEdit.RemoveAllListeners();
            // End-edit fires when editing finishes, on submit or on losing focus, and is routed to
            // OnKeyDown.
            InputField.onEndEdit.AddListener(OnKeyDown);
        }

        protected override void OnDestroy()
        {
            InputField.onValueChanged.RemoveAllListeners();
            InputField.onValueChanged = null;
            InputField.onEndEdit.RemoveAllListeners();
            InputField.onEndEdit = null;
            base.OnDestroy();
        }

        public override void Select()
        {
            // Runs the base selection first, then gives the field keyboard focus.
            base.Select();
            InputField.Select();
        }
    }
}
