/*
 * Base for text input adapters. Subclasses report edits and key presses through OnValueChanged and
 * OnKeyDown, which pass the string to ValueChanged and KeyDown subscribers. Subclasses also
 * implement Text and CharacterLimit on the TInput component, which is found on first use.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Prinelix.UI
{
    public abstract class InputFieldViewAdapterBase<TInput> : ViewAdapterBase, IInputFieldViewAdapter where TInput : MonoBehaviour
    {
        TInput _inputField;

        protected TInput InputField
        {
            get 
            {
                if (!_inputField)
                {
                    _inputField = GetComponent<TInput>();
                }
                return _inputField;
            }
        }

        public abstract string Text { get; set; }
        public abstract int CharacterLimit { get; set; }

        public event InputFieldEventHandler ValueChanged;
		protected virtual void OnValueChanged(string value)
		{
		    if (ValueChanged != null)
		    {
		        ValueChanged(value);
		    }
		}

	    public event InputFieldEventHandler KeyDown;
	    protected virtual void OnKeyDown(string value)
	    {
	        if (KeyDown != null)
	        {
	            KeyDown(value);
	        }
	    }

        /// <summary>
        /// Does nothing unless a subclass overrides it.
        /// </summary>
        public virtual void Select()
        {
            
        }

		/// <summary>
		/// Clearing both event lists on destroy stops this object from holding references to its
		/// subscribers.
		/// </summary>
		protected virtual void OnDestroy()
		{
			ValueChanged = null;
			KeyDown = null;
		}
    }
}
