/*
 * Routes typed events from any caller to listeners registered for the event's class, through one
 * scene object that persists across scene loads and is reached by static methods. Each listener is
 * wrapped in an untyped delegate that casts back to its type, and all wrappers for one class are
 * chained into a single multicast delegate stored per type. Before a manager has woken, or after
 * it is destroyed, adds, removes and raises are dropped.
 */
using System;
using System.Collections.Generic;
using Prinelix.Utilities;
using UnityEngine;

namespace Prinelix.Events
{
    public class EventManager : MonoBehaviour
    {
        #region Singleton

        /// <summary>
        /// Set by the first manager to wake and cleared only when that same object is destroyed.
        /// </summary>
        public static EventManager Instance { get; private set; }

        #endregion


        #region Public Methods API
        public static void AddListener<T>(EventDelegate<T> del) where T: IEvent
        {
            Instance?.AddListener_(del);
        }

        public static void RemoveListener<T>(EventDelegate<T> del) where T: IEvent
        {
            Instance?.RemoveListener_(del);
        }

        public static void RaiseEvent<T>(T e) where T: IEvent
        {
            if (Instance)
            {
                Instance.RaiseEvent_(e);
            }
        }
        #endregion


        #region Unity Methods

        void Awake()
        {
            if (Instance != null)
            {
                // A later manager calls Destroy on its own game object and returns, so Instance
                // keeps pointing at the first one.
                gameObject.Destroy();
                return;
            }

            Instance = this;
            DontDestroyOnLoad(gameObject);
        }

        void OnDestroy()
        {
            if (Instance == this)
            {
                Instance = null;
            }
        }

        #endregion

        //* Private Methods

        private Dictionary<Type, EventDelegate> delegates = new Dictionary<Type, EventDelegate>();
        /// <summary>
        /// Links each caller delegate to its wrapper so removal can find it; equal delegates,
        /// meaning the same method on the same target, share one entry, so a second add is ignored.
        /// </summary>
        private Dictionary<Delegate, EventDelegate> delegateLookup = new Dictionary<Delegate, EventDelegate>();

        void AddListener_<T>(EventDelegate<T> del) where T: IEvent
        {
            if (delegateLookup.ContainsKey(del))
            {
                return;
            }

            EventDelegate newDelegate = (e) =>
            {
                del((T)e);
            };
            delegateLookup[del] = newDelegate;

            if (delegates.TryGetValue(typeof(T), out EventDelegate tempDel))
            {
                // Delegates are immutable, so the combined chain must be written back into the
                // dictionary.
                delegates[typeof(T)] = tempDel += newDelegate;
            }
            else
            {
                delegates[typeof(T)] = newDelegate;
            }
        }

        public void RemoveListener_<T>(EventDelegate<T> del) where T: IEvent
        {
            if (delegateLookup.TryGetValue(del, out EventDelegate internalDel))
            {
                if (delegates.TryGetValue(typeof(T), out EventDelegate tempDel))
                {
                    tempDel -= internalDel;

                    if (tempDel == null)
                    {
                        delegates.Remove(typeof(T));
                    }
                    else
                    {
                        delegates[typeof(T)] = tempDel;
                    }
                }

                delegateLookup.Remove(del);
            }
        }

        private void RaiseEvent_<T>(T e) where T: IEvent
        {
            // Dispatch uses the runtime type, so listeners registered for a base class or
            // interface are not called; an exception from one listener stops the rest of the chain
            // and is logged.
            if (delegates.TryGetValue(e.GetType(), out EventDelegate del))
            {
                try
                {
                    del(e);
                }
                catch (Exception ex)
                {
                    Debug.LogError("Error raising event T\n" + ex.Message + "\n" + ex.StackTrace);
                }
            }
        }

        private delegate void EventDelegate(IEvent e);
        public delegate void EventDelegate<T>(T e) where T: IEvent;
    }
}
