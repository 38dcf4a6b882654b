// Stand-in for UnityEngine.Events: UnityEvent and UnityAction. Invoke calls the persistent (inspector) listeners, then those added at run time, in order.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    [Serializable]
    public abstract class UnityEventBase
    {
        private readonly List<Delegate> _calls = new List<Delegate>();
        private object _owner;
        // The inspector's listeners: an object and its method's name, kept by the serializer (a copy's point at the copy's objects).
        [SerializeField] private List<Object> m_Targets = new List<Object>();
        [SerializeField] private List<string> m_MethodNames = new List<string>();

        // Instantiate copies a built-in component's fields as they are, so a copy would share its original's event.
        // The component reads its event through this: an event made for another component is replaced by a copy
        // with the same listeners, which then belongs to this one.
        internal static T Own<T>(ref T field, object owner) where T : UnityEventBase, new()
        {
            if (field != null && field._owner != null && !ReferenceEquals(field._owner, owner))
            {
                var copy = new T();
                copy._calls.AddRange(field._calls);
                field = copy;
            }
            if (field != null) field._owner = owner;
            return field;
        }

        protected void AddCall(Delegate call)
        {
            if (call != null) _calls.Add(call);
        }

        protected void RemoveCall(Delegate call)
        {
            // Removes every registration of the same target and method, as Unity does.
            _calls.RemoveAll(c => c.Equals(call));
        }

        // A snapshot, so listeners added or removed while the event runs take effect from the next Invoke.
        protected Delegate[] Calls(Type type)
        {
            var calls = new List<Delegate>();
            for (int i = 0; i < m_Targets.Count; i++) calls.Add(Delegate.CreateDelegate(type, m_Targets[i], m_MethodNames[i]));
            calls.AddRange(_calls);
            return calls.ToArray();
        }

        public void RemoveAllListeners()
        {
            _calls.Clear();
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { AddCall(call); }
        public void RemoveListener(UnityAction call) { RemoveCall(call); }

        public void Invoke()
        {
            foreach (Delegate call in Calls(typeof(UnityAction))) ((UnityAction)call)();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { AddCall(call); }
        public void RemoveListener(UnityAction<T0> call) { RemoveCall(call); }

        public void Invoke(T0 arg0)
        {
            foreach (Delegate call in Calls(typeof(UnityAction<T0>))) ((UnityAction<T0>)call)(arg0);
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) { AddCall(call); }
        public void RemoveListener(UnityAction<T0, T1> call) { RemoveCall(call); }

        public void Invoke(T0 arg0, T1 arg1)
        {
            foreach (Delegate call in Calls(typeof(UnityAction<T0, T1>))) ((UnityAction<T0, T1>)call)(arg0, arg1);
        }
    }
}
