// Stand-in for UnityEngine: coroutines, the yield instructions, and MonoBehaviour.Invoke timers, run by EngineLoop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction { internal readonly float m_Seconds; public WaitForSeconds(float seconds) { m_Seconds = seconds; } }
    public sealed class WaitForFixedUpdate : YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        float m_Until = -1f;
        public float waitTime { get; set; }
        public WaitForSecondsRealtime(float time) { waitTime = time; }
        public override bool keepWaiting
        {
            get
            {
                if (m_Until < 0f) m_Until = Time.realtimeSinceStartup + waitTime;
                if (Time.realtimeSinceStartup < m_Until) return true;
                m_Until = -1f; return false;
            }
        }
        public override void Reset() { m_Until = -1f; }
    }
    public sealed class WaitUntil : CustomYieldInstruction { readonly Func<bool> m_Predicate; public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; } public override bool keepWaiting => !m_Predicate(); }
    public sealed class WaitWhile : CustomYieldInstruction { readonly Func<bool> m_Predicate; public WaitWhile(Func<bool> predicate) { m_Predicate = predicate; } public override bool keepWaiting => m_Predicate(); }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Root;
        internal string m_MethodName;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal bool m_Done;
        internal Coroutines.Wait m_Wait;
        internal float m_Until;
        internal int m_Frame;
        internal object m_WaitOn;
        internal Coroutine() { }
    }

    internal static class Coroutines
    {
        internal enum Phase { Fixed, Update, EndOfFrame }
        internal enum Wait { NextFrame, Seconds, Fixed, EndOfFrame, Coroutine, Async }
        static readonly List<Coroutine> s_All = new List<Coroutine>();

        internal static void Clear() => s_All.Clear();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (owner.m_Destroyed || owner.m_GameObject == null || !owner.m_GameObject.IsLive)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { m_Owner = owner, m_Root = routine, m_MethodName = methodName };
            c.m_Stack.Push(routine);
            s_All.Add(c);
            Advance(c);
            return c;
        }

        internal static void Stop(MonoBehaviour owner, Predicate<Coroutine> which)
        {
            foreach (Coroutine c in s_All) if (c.m_Owner == (object)owner && !c.m_Done && which(c)) c.m_Done = true;
        }

        internal static void Run(Phase phase)
        {
            int n = s_All.Count;
            for (int i = 0; i < n && i < s_All.Count; i++)
            {
                Coroutine c = s_All[i];
                if (c.m_Done) continue;
                if (c.m_Owner.m_Destroyed) { c.m_Done = true; continue; }
                if (Ready(c, phase)) Advance(c);
            }
            s_All.RemoveAll(c => c.m_Done);
        }

        static bool Ready(Coroutine c, Phase phase)
        {
            switch (c.m_Wait)
            {
                case Wait.Fixed: return phase == Phase.Fixed;
                case Wait.EndOfFrame: return phase == Phase.EndOfFrame;
                case Wait.NextFrame: return phase == Phase.Update && Time.frameCount > c.m_Frame;
                case Wait.Seconds: return phase == Phase.Update && Time.frameCount > c.m_Frame && Time.time >= c.m_Until - 1e-6f;
                case Wait.Coroutine: return phase == Phase.Update && ((Coroutine)c.m_WaitOn).m_Done;
                case Wait.Async: return phase == Phase.Update && ((AsyncOperation)c.m_WaitOn).isDone;
            }
            return false;
        }

        static void Advance(Coroutine c)
        {
            while (!c.m_Done)
            {
                IEnumerator top = c.m_Stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { c.m_Done = true; Debug.LogException(e, c.m_Owner); return; }
                if (c.m_Done) return;   // stopped from inside
                if (!more)
                {
                    c.m_Stack.Pop();
                    if (c.m_Stack.Count == 0) { c.m_Done = true; return; }
                    continue;
                }
                object y = top.Current;
                c.m_Frame = Time.frameCount;
                switch (y)
                {
                    case null: c.m_Wait = Wait.NextFrame; return;
                    case WaitForSeconds ws: c.m_Wait = Wait.Seconds; c.m_Until = Time.time + ws.m_Seconds; return;
                    case WaitForFixedUpdate _: c.m_Wait = Wait.Fixed; return;
                    case WaitForEndOfFrame _: c.m_Wait = Wait.EndOfFrame; return;
                    case Coroutine other: c.m_Wait = Wait.Coroutine; c.m_WaitOn = other; if (other.m_Done) c.m_Wait = Wait.NextFrame; return;
                    case AsyncOperation op: c.m_Wait = Wait.Async; c.m_WaitOn = op; return;
                    case IEnumerator nested: c.m_Stack.Push(nested); continue;
                    default: c.m_Wait = Wait.NextFrame; return;
                }
            }
        }
    }

    internal static class Invokes
    {
        sealed class Entry { public MonoBehaviour Owner; public string Name; public float At, Rate; public bool Dead; }
        static readonly List<Entry> s_All = new List<Entry>();
        internal static void Clear() => s_All.Clear();
        internal static void Add(MonoBehaviour owner, string name, float time, float rate)
        {
            if (Messages.Find(owner.GetType(), name, 0) == null) { Debug.LogError("Trying to Invoke method: " + owner.GetType().Name + "." + name + " couldn't be called."); return; }
            s_All.Add(new Entry { Owner = owner, Name = name, At = Time.time + time, Rate = rate });
        }
        internal static void Cancel(MonoBehaviour owner, string name)
        {
            foreach (Entry e in s_All) if (e.Owner == (object)owner && (name == null || e.Name == name)) e.Dead = true;
        }
        internal static bool IsInvoking(MonoBehaviour owner, string name)
        {
            foreach (Entry e in s_All) if (!e.Dead && e.Owner == (object)owner && (name == null || e.Name == name)) return true;
            return false;
        }
        internal static void Run()
        {
            int n = s_All.Count;
            for (int i = 0; i < n && i < s_All.Count; i++)
            {
                Entry e = s_All[i];
                if (e.Dead) continue;
                if (e.Owner.m_Destroyed) { e.Dead = true; continue; }
                if (Time.time + 1e-6f < e.At) continue;
                if (e.Rate > 0f) e.At += e.Rate; else e.Dead = true;
                Messages.Call(e.Owner, Messages.Find(e.Owner.GetType(), e.Name, 0));
            }
            s_All.RemoveAll(e => e.Dead);
        }
    }
}
