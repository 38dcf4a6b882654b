// Stand-in for UnityEngine.EventSystems: the event system's selection, the event data and the handler interfaces. No raycasting; the start or a test sends events.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive()
        {
            return isActiveAndEnabled;
        }
    }

    public class EventSystem : UIBehaviour
    {
        private static EventSystem s_Current;
        private GameObject _currentSelected;
        private bool _selecting;

        // The one last set while it is active and enabled, else the first active and enabled one in the scene.
        public static EventSystem current
        {
            get
            {
                if (s_Current == null || !s_Current.isActiveAndEnabled)
                    s_Current = System.Array.Find(FindObjectsOfType<EventSystem>(), e => e.enabled);
                return s_Current;
            }
            set { s_Current = value; }
        }

        public GameObject currentSelectedGameObject
        {
            get { return _currentSelected; }
        }

        // No pointer is over any UI: the stand-in casts no rays.
        public bool IsPointerOverGameObject()
        {
            return false;
        }

        public void SetSelectedGameObject(GameObject selected)
        {
            SetSelectedGameObject(selected, new BaseEventData(this));
        }

        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            // A nested call made while a selection is under way returns silently here; Unity also
            // returns, but logs an error first.
            if (_selecting || selected == _currentSelected) return;
            _selecting = true;
            try
            {
                GameObject previous = _currentSelected;
                // This is set before OnDeselect runs, so the deselected object's handlers already
                // see the new selection. Unity sends OnDeselect first and only then changes
                // currentSelectedGameObject.
                _currentSelected = selected;
                if (previous != null)
                    foreach (IDeselectHandler handler in Handlers<IDeselectHandler>(previous)) handler.OnDeselect(pointer);
                if (selected != null)
                    foreach (ISelectHandler handler in Handlers<ISelectHandler>(selected)) handler.OnSelect(pointer);
            }
            finally
            {
                _selecting = false;
            }
        }

        // The active and enabled components of the object that take this kind of event, as Unity sends them.
        internal static List<T> Handlers<T>(GameObject target) where T : class, IEventSystemHandler
        {
            var result = new List<T>();
            if (target == null || !target.activeInHierarchy) return result;
            foreach (Component component in target.GetComponents<Component>())
            {
                if (component is T handler && (!(component is Behaviour behaviour) || behaviour.isActiveAndEnabled))
                    result.Add(handler);
            }
            return result;
        }
    }

    // The engine's event sender: calls the target object's handlers of one kind (the start's drag sends the drag and drop events).
    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        public static EventFunction<IBeginDragHandler> beginDragHandler => (h, d) => h.OnBeginDrag((PointerEventData)d);
        public static EventFunction<IDragHandler> dragHandler => (h, d) => h.OnDrag((PointerEventData)d);
        public static EventFunction<IDropHandler> dropHandler => (h, d) => h.OnDrop((PointerEventData)d);
        public static EventFunction<IEndDragHandler> endDragHandler => (h, d) => h.OnEndDrag((PointerEventData)d);

        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : class, IEventSystemHandler
        {
            List<T> handlers = EventSystem.Handlers<T>(target);
            // A handler that throws stops the remaining handlers and the exception reaches the
            // caller. Unity catches each handler's exception, logs it and goes on to the next.
            foreach (T handler in handlers) functor(handler, eventData);
            return handlers.Count > 0;
        }
    }

    public class BaseEventData
    {
        /// <summary>
        /// The event system passed in is ignored, so this data has no selectedObject or input
        /// module, unlike Unity's.
        /// </summary>
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton
        {
            Left = 0,
            Right = 1,
            Middle = 2,
        }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        public InputButton button { get; set; }
        public Vector2 position { get; set; }
        public Vector2 scrollDelta { get; set; }
        public RaycastResult pointerCurrentRaycast { get; set; }
    }

    public struct RaycastResult
    {
        public Vector2 screenPosition;
    }

    public interface IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
    public interface IDropHandler : IEventSystemHandler { void OnDrop(PointerEventData eventData); }
    public interface IScrollHandler : IEventSystemHandler { void OnScroll(PointerEventData eventData); }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
    public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }
}
