/*
 * Adapts a button component of type TButton on the same GameObject to the button view interface.
 * It adds a Click event, a Color contract, and Show and Hide methods that switch the button's
 * GameObject on and off. Subclasses raise clicks through OnClick, and PerformClick raises the same
 * event from code.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Prinelix.UI
{
	public abstract class ButtonViewAdapterBase<TButton> : SelectableViewAdapterBase<TButton>, IButtonViewAdapter where TButton : MonoBehaviour
	{
        TButton _button;

        protected TButton Button
        {
            get
            {
                // Unity's bool conversion treats a destroyed component as false, so a destroyed
                // button is looked up again on the next read.
                if (!_button)
                {
                    _button = GetComponent<TButton>();
                }
                return _button;
            }
        }

        public event Action<object> Click;

        protected virtual void OnClick(object sender)
        {
            Click?.Invoke(sender);
        }

        public abstract Color Color { get; set; }

        public override void Show()
    	{
            Button.gameObject.SetActive(true);
    		base.Show();
    	}

    	public override void Hide()
    	{
            Button.gameObject.SetActive(false);
    		base.Hide();
    	}

        public override void ClearEventSubscribers()
        {
            Click = null;

            base.ClearEventSubscribers();
        }

        public virtual void PerformClick()
        {
            OnClick(this);
        }

        protected override void OnDestroy()
        {
            Click = null;
                
            base.OnDestroy();
        }
	}
}
