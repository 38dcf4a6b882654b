/*
 * Base class for adapters that wrap a Unity selectable component found lazily on the same object.
 * It turns Unity's select, pointer-enter and pointer-exit callbacks into Selected, MouseEnter and
 * MouseLeave events that carry the adapter itself. Calling Select raises Selected directly, and
 * destroying the object drops all subscribers.
 */
using System;
using Prinelix.UI;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Prinelix.UI
{
    public abstract class SelectableViewAdapterBase<TSelectable> : ViewAdapterBase, ISelectableViewAdapter, IViewAdapter, ISelectHandler, IEventSystemHandler, IPointerEnterHandler, IPointerExitHandler where TSelectable : MonoBehaviour
    {
        private TSelectable _selectable;

        public abstract TSelectable GetUnderlyingElement();

        public abstract bool Interactable { get; set; }

        protected TSelectable Selectable
        {
            get
            {
                // Unity's bool test treats a destroyed component as missing, so it is fetched
                // again. GetComponent yields null if none is attached.
                if (!_selectable)
                {
                    _selectable = GetComponent<TSelectable>();
                }
                return _selectable;
            }
        }

        public event Action<ISelectableViewAdapter> Selected;

        protected virtual void OnSelected(ISelectableViewAdapter sender)
        {
            this.Selected?.Invoke(sender);
        }

        public event Action<ISelectableViewAdapter> MouseEnter;

        protected virtual void OnMouseEnter(ISelectableViewAdapter sender)
        {
            this.MouseEnter?.Invoke(sender);
        }

        public event Action<ISelectableViewAdapter> MouseLeave;

        protected virtual void OnMouseLeave(ISelectableViewAdapter sender)
        {
            this.MouseLeave?.Invoke(sender);
        }

        /// <summary>
        /// Raises Selected without going through the EventSystem. UButtonViewAdapter overrides this
        /// to also select the real button.
        /// </summary>
        public virtual void Select()
        {
            OnSelected(this);
        }

        /// <summary>
        /// Subclasses override this to drop their own events as well, for example SelectionChanged.
        /// </summary>
        public virtual void ClearEventSubscribers()
        {
            Selected = null;
            MouseEnter = null;
            MouseLeave = null;
        }

        protected virtual void OnDestroy()
        {
            ClearEventSubscribers();
        }

        /// <summary>
        /// Explicit interface handlers route Unity's calls through the overridable raisers.
        /// </summary>
        void ISelectHandler.OnSelect(BaseEventData eventData)
        {
            OnSelected(this);
        }

        void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData)
        {
            OnMouseEnter(this);
        }

        void IPointerExitHandler.OnPointerExit(PointerEventData eventData)
        {
            OnMouseLeave(this);
        }
    }
}
