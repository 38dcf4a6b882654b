/*
 * Base for text label adapters: subclasses implement Text and Color on the TLabel component.
 * TextField finds that component on the same GameObject, caches it, and looks it up again if it
 * was destroyed.
 */
using UnityEngine;

namespace Prinelix.UI
{
    public abstract class LabelViewAdapterBase<TLabel> : ViewAdapterBase, ILabelViewAdapter where TLabel : MonoBehaviour
    {
        TLabel _textField;

        protected TLabel TextField
        {
            get 
            {
                if (!_textField)
                {
                    _textField = GetComponent<TLabel>();
                }
                return _textField;
            }
        }

        public abstract string Text { get; set; }
        public abstract Color Color { get; set; }
    }
}
