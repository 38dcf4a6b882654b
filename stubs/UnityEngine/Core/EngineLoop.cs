// Stand-in for UnityEngine: the frame loop (EngineLoop) and the script messages it sends by reflection.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// The engine's frame loop, driven by the start or the tests. Step() runs one frame of 1/60 s:
    /// scene loads asked for last frame, Start of new scripts, FixedUpdate (+ FixedStep event, WaitForFixedUpdate),
    /// Update (+ Update event), Invoke, what awaits posted back (FrameSynchronizationContext) and coroutines, LateUpdate (+ LateUpdate event), WaitForEndOfFrame, then the destroys.
    /// Messages that throw are logged with Debug.LogException and the loop goes on, as the engine does.
    /// </summary>
    public static class EngineLoop
    {
        internal static readonly List<GameObject> s_Objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        internal static readonly List<ScriptableObject> s_ScriptableObjects = new List<ScriptableObject>();
        static readonly List<(Object obj, float time, int frame)> s_Destroys = new List<(Object, float, int)>();
        static readonly List<MonoBehaviour> s_Deferred = new List<MonoBehaviour>();
        static int s_DeferDepth;
        static bool s_InStep;

        public static event Action FixedStep;
        public static event Action Update;
        public static event Action LateUpdate;
        /// <summary>Raised by Reset() after the core state is dropped, so other stand-ins can drop theirs.</summary>
        public static event Action Resetting;

        /// <summary>A script's async method awaits something outside the frame loop (a web request) and goes on in a later frame.</summary>
        public static bool Awaiting => FrameSynchronizationContext.Awaiting;

        public static void Step(int frames) { for (int i = 0; i < frames; i++) Step(); }
        public static void Step()
        {
            if (s_InStep) throw new InvalidOperationException("EngineLoop.Step is already running.");
            s_InStep = true;
            FrameSynchronizationContext.Install();
            try
            {
                SceneManager.ProcessPending();
                Time.BeginFrame();
                Input.BeginFrame();
                RunStarts();

                Time.s_FixedAccumulator += Time.deltaTime;
                int steps = 0;
                while (Time.s_FixedAccumulator >= Time.fixedDeltaTime * 0.9999f && Time.fixedDeltaTime > 0f && steps < 10)
                {
                    Time.s_FixedAccumulator -= Time.fixedDeltaTime;
                    Time.s_FixedTime += Time.fixedDeltaTime;
                    Time.inFixedTimeStep = true;
                    try
                    {
                        ForEachScript(m => m.FixedUpdate);
                        Safe(FixedStep);
                        Coroutines.Run(Coroutines.Phase.Fixed);
                    }
                    finally { Time.inFixedTimeStep = false; }
                    steps++;
                }
                // At most 10 fixed steps run in one frame, and any backlog left after that is
                // dropped. Unity instead bounds the catch-up through Time.maximumDeltaTime.
                if (steps == 10) Time.s_FixedAccumulator = 0f;

                RunStarts();
                ForEachScript(m => m.Update);
                Safe(Update);
                Invokes.Run();
                FrameSynchronizationContext.Run();
                Coroutines.Run(Coroutines.Phase.Update);
                RunStarts();
                ForEachScript(m => m.LateUpdate);
                Safe(LateUpdate);
                Coroutines.Run(Coroutines.Phase.EndOfFrame);
                RunDestroys();
                s_Behaviours.RemoveAll(b => b.m_Destroyed);
                s_Objects.RemoveAll(g => g.m_Destroyed);
            }
            finally { s_InStep = false; }
        }

        /// <summary>Drops every object, scene and static state of the stand-in (the scripts get OnDestroy, no other message). Tests call it.</summary>
        public static void Reset()
        {
            // The scripts' own cleanup (OnDestroy lets go of static events) runs first, as when the engine unloads a scene.
            foreach (MonoBehaviour mb in s_Behaviours.ToArray()) if (!mb.m_Destroyed && mb.m_Awoken) Messages.Call(mb, Messages.Of(mb).OnDestroy);
            foreach (GameObject go in s_Objects) { go.m_Destroyed = true; foreach (Component c in go.m_Components) c.m_Destroyed = true; }
            foreach (ScriptableObject so in s_ScriptableObjects) so.m_Destroyed = true;
            s_Objects.Clear(); s_Behaviours.Clear(); s_ScriptableObjects.Clear(); s_Destroys.Clear(); s_Deferred.Clear();
            s_DeferDepth = 0; s_InStep = false;
            Coroutines.Clear(); Invokes.Clear(); FrameSynchronizationContext.Clear(); FrameSynchronizationContext.Install();
            Time.Reset(); Input.Reset(); Random.InitState(0); LayerMask.ResetNames();
            Resources.Reset(); PlayerPrefs.Reset(); Application.Reset(); SceneManager.Reset();
            Safe(Resetting);
        }

        /// <summary>A prefab: a GameObject outside every scene that gets no messages and is not found; Instantiate makes live copies.
        /// Children parented under it become part of it (parent them before adding their components).</summary>
        public static GameObject CreatePrefab(string name)
        {
            var go = new GameObject(name);
            MarkAsset(go);
            return go;
        }
        internal static void MarkAsset(GameObject go)
        {
            go.m_IsAsset = true;
            s_Objects.Remove(go);
            foreach (Transform c in go.m_Transform.m_Children) MarkAsset(c.m_GameObject);
        }

        /// <summary>Runs the action with Awake/OnEnable held back until it returns (as a scene load or Instantiate does: the fields are set first).</summary>
        public static void Build(Action build)
        {
            BeginDefer();
            try { build(); }
            catch (Exception e) { Debug.LogException(e); }
            finally { EndDefer(); }
        }
        internal static void BeginDefer() { s_DeferDepth++; }
        internal static void EndDefer()
        {
            if (--s_DeferDepth > 0) return;
            var list = s_Deferred.ToArray(); s_Deferred.Clear();
            foreach (MonoBehaviour mb in list) if (!mb.m_Destroyed && mb.m_GameObject.IsLive) Awaken(mb);
        }

        /// <summary>Runs the [RuntimeInitializeOnLoadMethod] static methods of the assembly for that load type (the start calls it).</summary>
        public static void RunInitializeOnLoadMethods(RuntimeInitializeLoadType loadType)
        {
            // Only the assembly that holds EngineLoop is scanned. Unity runs the attributed
            // methods from every script assembly.
            foreach (Type t in typeof(EngineLoop).Assembly.GetTypes())
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var a = m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>();
                    if (a != null && a.loadType == loadType && m.GetParameters().Length == 0)
                        try { m.Invoke(null, BindingFlags.DoNotWrapExceptions, null, null, null); } catch (Exception e) { Debug.LogException(e); }
                }
        }

        static void Safe(Action a)
        {
            if (a == null) return;
            foreach (Action d in a.GetInvocationList()) { try { d(); } catch (Exception e) { Debug.LogException(e); } }
        }

        // ---- lifecycle ----
        internal static void ComponentAdded(Component c) { if (c is MonoBehaviour mb) { if (s_DeferDepth > 0) s_Deferred.Add(mb); else Awaken(mb); } }
        static void Awaken(MonoBehaviour mb)
        {
            if (!mb.m_Awoken) { mb.m_Awoken = true; Messages.Call(mb, Messages.Of(mb).Awake); }
            if (mb.m_Enabled && !mb.m_Destroyed && mb.m_GameObject.IsLive) Enable(mb);
        }
        internal static void Enable(MonoBehaviour mb)
        {
            if (mb.m_EnableCalled) return;
            if (!mb.m_Awoken) { mb.m_Awoken = true; Messages.Call(mb, Messages.Of(mb).Awake); }
            mb.m_EnableCalled = true;
            Messages.Call(mb, Messages.Of(mb).OnEnable);
        }
        internal static void Disable(MonoBehaviour mb)
        {
            if (!mb.m_EnableCalled) return;
            mb.m_EnableCalled = false;
            Messages.Call(mb, Messages.Of(mb).OnDisable);
        }
        internal static void Activate(GameObject go)
        {
            if (s_DeferDepth > 0) { foreach (Component c in go.m_Components.ToArray()) if (c is MonoBehaviour mb) s_Deferred.Add(mb); }
            else foreach (Component c in go.m_Components.ToArray()) if (c is MonoBehaviour mb && !mb.m_Destroyed && go.IsLive) Awaken(mb);
            foreach (Transform ch in go.m_Transform.m_Children.ToArray()) if (ch.m_GameObject.m_ActiveSelf) Activate(ch.m_GameObject);
        }
        internal static void Deactivate(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
                if (c is MonoBehaviour mb && !mb.m_Destroyed) { Disable(mb); Coroutines.Stop(mb, _ => true); }
            foreach (Transform ch in go.m_Transform.m_Children.ToArray()) if (ch.m_GameObject.m_ActiveSelf) Deactivate(ch.m_GameObject);
        }
        internal static void ScriptableObjectCreated(ScriptableObject so)
        {
            s_ScriptableObjects.Add(so);
            Messages.Call(so, Messages.Of(so).Awake);
            so.m_EnableCalled = true;
            Messages.Call(so, Messages.Of(so).OnEnable);
        }

        static void RunStarts()
        {
            int n = s_Behaviours.Count;
            for (int i = 0; i < n && i < s_Behaviours.Count; i++)
            {
                MonoBehaviour mb = s_Behaviours[i];
                if (mb.m_Started || !mb.m_EnableCalled || mb.m_Destroyed) continue;
                mb.m_Started = true;
                Messages.Call(mb, Messages.Of(mb).Start);
            }
        }
        static void ForEachScript(Func<Messages.Set, MethodInfo> pick)
        {
            int n = s_Behaviours.Count;
            for (int i = 0; i < n && i < s_Behaviours.Count; i++)
            {
                MonoBehaviour mb = s_Behaviours[i];
                if (!mb.m_Started || !mb.m_EnableCalled || mb.m_Destroyed) continue;
                MethodInfo m = pick(Messages.Of(mb));
                if (m != null) Messages.Call(mb, m);
            }
        }

        // ---- destroy ----
        internal static void QueueDestroy(Object obj, float t) { s_Destroys.Add((obj, Time.time + t, Time.frameCount)); }
        static void RunDestroys()
        {
            var due = new List<Object>();
            for (int i = 0; i < s_Destroys.Count; i++)
                if (s_Destroys[i].time <= Time.time + 1e-6f) { due.Add(s_Destroys[i].obj); s_Destroys.RemoveAt(i--); }
            foreach (Object o in due) if (o) DestroyNow(o);
        }
        internal static void DestroyNow(Object obj)
        {
            switch (obj)
            {
                case GameObject go: DestroyGameObject(go); break;
                case Transform t when !t.m_GameObject.m_Destroyed: Debug.LogError("Destroying the Transform component is not permitted; destroy the GameObject instead."); break;
                case Component c: DestroyComponent(c, true); break;
                case ScriptableObject so:
                    if (so.m_EnableCalled) { so.m_EnableCalled = false; Messages.Call(so, Messages.Of(so).OnDisable); }
                    Messages.Call(so, Messages.Of(so).OnDestroy);
                    so.m_Destroyed = true; s_ScriptableObjects.Remove(so); break;
                default: obj.m_Destroyed = true; break;
            }
        }
        static void DestroyGameObject(GameObject go)
        {
            if (go.m_Destroyed) return;
            if (go.IsLive) Deactivate(go);
            go.m_Destroyed = true;
            foreach (Transform ch in go.m_Transform.m_Children.ToArray()) DestroyGameObject(ch.m_GameObject);
            // Every script gets OnDestroy while the object's other components are still there, as in the engine.
            foreach (Component c in go.m_Components.ToArray()) if (c is MonoBehaviour mb && !mb.m_Destroyed) Release(mb);
            foreach (Component c in go.m_Components.ToArray()) if (!(c is Transform)) c.m_Destroyed = true;
            Transform t = go.m_Transform;
            t.m_Parent?.m_Children.Remove(t);
            t.m_Parent = null;
            t.m_Destroyed = true;
        }
        static void DestroyComponent(Component c, bool detach)
        {
            if (c.m_Destroyed) return;
            if (c is MonoBehaviour mb) Release(mb);
            if (c is Transform) return;
            c.m_Destroyed = true;
            if (detach) c.m_GameObject.m_Components.Remove(c);
        }
        static void Release(MonoBehaviour mb)
        {
            Disable(mb);
            if (mb.m_Awoken) Messages.Call(mb, Messages.Of(mb).OnDestroy);
            Coroutines.Stop(mb, _ => true);
            Invokes.Cancel(mb, null);
        }

        // ---- messages by name ----
        /// <summary>Calls methodName on every script of the object (0 or 1 parameter); true if one had it.</summary>
        internal static bool SendMessage(GameObject go, string methodName, object value)
        {
            bool any = false;
            if (!go.IsLive) return false;   // messages do not reach inactive objects
            foreach (Component c in go.m_Components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || mb.m_Destroyed) continue;
                MethodInfo m = Messages.Find(mb.GetType(), methodName, value, out bool withArg);
                if (m == null) continue;
                any = true;
                Messages.Call(mb, m, withArg ? new[] { value } : null);
            }
            return any;
        }
        internal static void SendToAll(string methodName)
        {
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
                if (!mb.m_Destroyed) { MethodInfo m = Messages.Find(mb.GetType(), methodName, 0); if (m != null) Messages.Call(mb, m); }
        }
    }

    /// <summary>The message methods of each script class, looked up once by name (private ones and those of the base classes too).</summary>
    internal static class Messages
    {
        internal sealed class Set { public MethodInfo Awake, OnEnable, Start, FixedUpdate, Update, LateUpdate, OnDisable, OnDestroy; }
        static readonly Dictionary<Type, Set> s_Sets = new Dictionary<Type, Set>();
        static readonly Dictionary<(Type, string, int), MethodInfo> s_Found = new Dictionary<(Type, string, int), MethodInfo>();
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static Set Of(Object o)
        {
            Type t = o.GetType();
            if (!s_Sets.TryGetValue(t, out Set s))
                s_Sets[t] = s = new Set
                {
                    Awake = Find(t, "Awake", 0), OnEnable = Find(t, "OnEnable", 0), Start = Find(t, "Start", 0),
                    FixedUpdate = Find(t, "FixedUpdate", 0), Update = Find(t, "Update", 0), LateUpdate = Find(t, "LateUpdate", 0),
                    OnDisable = Find(t, "OnDisable", 0), OnDestroy = Find(t, "OnDestroy", 0)
                };
            return s;
        }
        internal static MethodInfo Find(Type type, string name, int args)
        {
            if (s_Found.TryGetValue((type, name, args), out MethodInfo m)) return m;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(object); t = t.BaseType)
            {
                foreach (MethodInfo mi in t.GetMethods(Flags))
                    if (mi.Name == name && mi.GetParameters().Length == args && !mi.IsGenericMethodDefinition) { m = mi; break; }
                if (m != null) break;
            }
            return s_Found[(type, name, args)] = m;
        }
        internal static MethodInfo Find(Type type, string name, object value, out bool withArg)
        {
            MethodInfo m1 = Find(type, name, 1);
            if (m1 != null && (value == null ? !m1.GetParameters()[0].ParameterType.IsValueType : m1.GetParameters()[0].ParameterType.IsInstanceOfType(value))) { withArg = true; return m1; }
            withArg = false;
            return Find(type, name, 0);
        }
        internal static void Call(Object target, MethodInfo m, object[] args = null)
        {
            if (m == null) return;
            try
            {
                object r = m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
                // Any message whose method returns an IEnumerator is started as a coroutine here,
                // Update included. Unity allows this only for Start and some event messages, and
                // it reports an error for an Update that is a coroutine.
                if (r is System.Collections.IEnumerator e && target is MonoBehaviour mb && !mb.m_Destroyed) mb.StartCoroutine(e);
            }
            catch (Exception e) { Debug.LogException(e, target); }
        }
    }
}
