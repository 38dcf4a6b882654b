// The game's user interface: one event system per local player (the persistent one, or a split-screen player's own), with the selectables that belong to it.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Prinelix.UI
{
    /// <summary>
    /// A player's interface: the event system that drives its selection and navigation. Views
    /// created inside a UserInterfaceContext belong to the interface of that context.
    /// </summary>
    public class UserInterface : MonoBehaviour
    {
        [SerializeField]
        private EventSystem m_eventSystem;

        /// <summary>
        /// The interface of the innermost open UserInterfaceContext, or null outside any.
        /// </summary>
        internal static UserInterface Current
        {
            get { return UserInterfaceContext.Current; }
        }

        /// <summary>
        /// Falls back to an event system under this object, then to the current one.
        /// </summary>
        public EventSystem EventSystem
        {
            get
            {
                if (!m_eventSystem)
                {
                    m_eventSystem = GetComponentInChildren<EventSystem>(true);
                }
                return m_eventSystem ? m_eventSystem : EventSystem.current;
            }
        }
    }

    /// <summary>
    /// Binds selectables to a user interface and suspends an interface's event system.
    /// </summary>
    public static class UserInterfaceExtensions
    {
        private static readonly ConditionalWeakTable<Selectable, UserInterface> _assigned = new ConditionalWeakTable<Selectable, UserInterface>();

        /// <summary>
        /// Binds the selectable to that interface; null unbinds it.
        /// </summary>
        public static void SetUserInterface(this Selectable selectable, UserInterface userInterface)
        {
            if (selectable == null)
                return;

            _assigned.Remove(selectable);
            if (userInterface != null)
            {
                _assigned.Add(selectable, userInterface);
            }
        }

        /// <summary>
        /// The interface the selectable was bound to, or null.
        /// </summary>
        internal static UserInterface GetUserInterface(this Selectable selectable)
        {
            if (selectable != null && _assigned.TryGetValue(selectable, out UserInterface userInterface))
                return userInterface;
            return null;
        }

        public static void SetUserInterfaceFromInput(this IEnumerable<Selectable> selectables, Rewired.Player input)
        {
            RewiredUtilities.SetUserInterfaceFromInput(selectables, input);
        }

        /// <summary>
        /// A suspended event system processes no input until it is resumed.
        /// </summary>
        public static void Suspend(this EventSystem eventSystem, bool suspend)
        {
            if (eventSystem == null)
                return;

            eventSystem.enabled = !suspend;
        }
    }
}
