// Stand-in for UnityEngine: the main thread's SynchronizationContext, so the code after an await in a script goes on in the frame loop.
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace UnityEngine
{
    /// <summary>
    /// As the engine's own context does: what an await posts back (from any thread) runs on the main thread during the
    /// next EngineLoop.Step, after Update; a fault in it is logged and the loop goes on.
    /// </summary>
    internal sealed class FrameSynchronizationContext : SynchronizationContext
    {
        static readonly FrameSynchronizationContext s_Instance = new FrameSynchronizationContext();
        static readonly ConcurrentQueue<(SendOrPostCallback callback, object state)> s_Posted = new ConcurrentQueue<(SendOrPostCallback, object)>();
        static int s_Operations;

        public override void Post(SendOrPostCallback d, object state) => s_Posted.Enqueue((d, state));

        // An async void method of a script counts from its start to its end.
        public override void OperationStarted() => Interlocked.Increment(ref s_Operations);
        public override void OperationCompleted() => Interlocked.Decrement(ref s_Operations);

        /// <summary>An async void method is still awaiting, or what an await posted back has not run yet.</summary>
        internal static bool Awaiting => s_Operations > 0 || !s_Posted.IsEmpty;

        public override SynchronizationContext CreateCopy() => this;

        /// <summary>Makes this the context of the calling thread (the one that steps the frame loop).</summary>
        internal static void Install()
        {
            if (Current != s_Instance) SetSynchronizationContext(s_Instance);
        }

        /// <summary>Runs what was posted before this call; what those post runs next frame.</summary>
        internal static void Run()
        {
            for (int n = s_Posted.Count; n > 0 && s_Posted.TryDequeue(out var item); n--)
            {
                try { item.callback(item.state); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        internal static void Clear()
        {
            while (s_Posted.TryDequeue(out _)) { }
            s_Operations = 0;
        }
    }
}
