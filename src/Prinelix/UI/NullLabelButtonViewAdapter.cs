/*
 * Fills the label button role when no real one is available, through one shared static instance.
 * Reading or writing Text or Color, or calling PerformClick, Select or ClearEventSubscribers, only
 * logs an error; the getters return an empty string and black.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

using EventSystemsExtended;

namespace Prinelix.UI
{
    public class NullLabelButtonViewAdapter : ViewAdapterBase, ILabelButtonViewAdapter
    {
        static NullLabelButtonViewAdapter _Instance = new NullLabelButtonViewAdapter();

        public static NullLabelButtonViewAdapter Instance
        {
            get { return _Instance; }
        }

        public string Text
        {
            get { Debug.LogError("NullLabelButtonViewAdapter::Text:: Not implemented!"); return String.Empty; }
            set { Debug.LogError("NullLabelButtonViewAdapter::Text:: Not implemented!"); }
        }

        public Color Color
        {
            get { Debug.LogError("NullLabelButtonViewAdapter::Color:: Not implemented!"); return Color.black; }
            set { Debug.LogError("NullLabelButtonViewAdapter::Color:: Not implemented!"); }
        }

        public bool Interactable
        {
            // Interactable is the one member that logs nothing: writes are ignored and it always
            // reads false.
            set { }
            get { return false; }
        }

        public void PerformClick()
        {
            Debug.LogError("NullLabelButtonViewAdapter::PerformClick:: Not implemented!");
        }

        public void Select()
        {
            Debug.LogError("NullLabelButtonViewAdapter::Select:: Not implemented!");
        }

        public void ClearEventSubscribers()
        {
            Debug.LogError("NullLabelButtonViewAdapter::ClearEventSubscribers:: Not implemented!");
        }

        /// <summary>
        /// These events are declared for the interface and are never raised by this class.
        /// </summary>
        public event Action<object> Click;
        public event Action<ISelectableViewAdapter> Selected;
        public event Action<ISelectableViewAdapter> MouseEnter;
        public event Action<ISelectableViewAdapter> MouseLeave;
    }
}
