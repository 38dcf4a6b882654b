// Stand-in for MEC (More Effective Coroutines): Timing runs IEnumerator<float> coroutines on the engine's frame loop.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MEC
{
    /// <summary>
    /// A coroutine yields a float: a value above the segment's local time makes it wait until
    /// that time (Timing.WaitForSeconds returns LocalTime + seconds); anything else (0,
    /// WaitForOneFrame) resumes it next frame. Timing.WaitUntilDone makes it wait for another
    /// coroutine. A new coroutine runs its first step at once, inside RunCoroutine.
    /// </summary>
    public static class Timing
    {
        private sealed class Routine
        {
            public int Id;
            public IEnumerator<float> Enumerator;
            public Segment Segment;
            public int? Layer;
            public float WaitUntil = float.NegativeInfinity;
            public CoroutineHandle WaitingFor;
            public bool Done;
        }

        private const float SlowUpdateInterval = 1f / 7f;
        private const float TimeTolerance = 1e-4f;
        private const int SegmentCount = (int)Segment.EndOfFrame + 1;

        private static readonly Dictionary<int, Routine> _running = new Dictionary<int, Routine>();
        private static readonly List<Routine>[] _bySegment = CreateLists();
        private static readonly float[] _localTime = new float[SegmentCount];
        private static readonly float[] _deltaTime = new float[SegmentCount];
        private static float _slowAccumulated;
        private static int _nextId;
        private static Segment _currentSegment = Segment.Update;
        private static CoroutineHandle _pendingWait;

        /// <summary>Yield this to resume next frame.</summary>
        public static float WaitForOneFrame => float.NegativeInfinity;

        /// <summary>The time of the segment that is running now (the Update segment outside a coroutine).</summary>
        public static float LocalTime => _localTime[(int)_currentSegment];

        /// <summary>The time step of the segment that is running now.</summary>
        public static float DeltaTime => _deltaTime[(int)_currentSegment];

        public static CoroutineHandle RunCoroutine(IEnumerator<float> coroutine)
        {
            return Run(coroutine, Segment.Update, null);
        }

        public static CoroutineHandle RunCoroutine(IEnumerator<float> coroutine, Segment segment)
        {
            return Run(coroutine, segment, null);
        }

        public static CoroutineHandle RunCoroutine(IEnumerator<float> coroutine, Segment segment, int layer)
        {
            return Run(coroutine, segment, layer);
        }

        /// <summary>Returns LocalTime + seconds; yielding it waits that long in the segment's time.</summary>
        public static float WaitForSeconds(float seconds)
        {
            if (float.IsNaN(seconds))
                seconds = 0f;
            return LocalTime + seconds;
        }

        /// <summary>Yielding the result makes the running coroutine wait until the other one ends.</summary>
        public static float WaitUntilDone(CoroutineHandle otherCoroutine)
        {
            if (!IsRunningInternal(otherCoroutine))
                return 0f;
            _pendingWait = otherCoroutine;
            return float.NaN;
        }

        /// <summary>Starts the coroutine (in the current segment) and waits until it ends.</summary>
        public static float WaitUntilDone(IEnumerator<float> newCoroutine)
        {
            return WaitUntilDone(Run(newCoroutine, _currentSegment, null));
        }

        /// <summary>Kills every coroutine; returns how many.</summary>
        public static int KillCoroutines()
        {
            int count = 0;
            foreach (Routine routine in _running.Values)
            {
                routine.Done = true;
                count++;
            }
            _running.Clear();
            return count;
        }

        public static int KillCoroutines(CoroutineHandle handle)
        {
            if (!_running.TryGetValue(handle.Id, out Routine routine))
                return 0;
            routine.Done = true;
            _running.Remove(handle.Id);
            return 1;
        }

        /// <summary>Kills the coroutines started on that layer.</summary>
        public static int KillCoroutines(int layer)
        {
            List<int> ids = new List<int>();
            foreach (Routine routine in _running.Values)
            {
                if (routine.Layer == layer)
                    ids.Add(routine.Id);
            }
            foreach (int id in ids)
            {
                _running[id].Done = true;
                _running.Remove(id);
            }
            return ids.Count;
        }

        internal static bool IsRunningInternal(CoroutineHandle handle)
        {
            return handle.Id != 0 && _running.ContainsKey(handle.Id);
        }

        private static List<Routine>[] CreateLists()
        {
            List<Routine>[] lists = new List<Routine>[SegmentCount];
            for (int i = 0; i < lists.Length; i++)
                lists[i] = new List<Routine>();
            return lists;
        }

        private static CoroutineHandle Run(IEnumerator<float> coroutine, Segment segment, int? layer)
        {
            if (coroutine == null)
                return default;
            Hook();
            if (segment < 0 || (int)segment >= SegmentCount)
                segment = Segment.Update;

            Routine routine = new Routine
            {
                Id = ++_nextId,
                Enumerator = coroutine,
                Segment = segment,
                Layer = layer,
            };
            _running.Add(routine.Id, routine);
            _bySegment[(int)segment].Add(routine);

            // As MEC does, the first step runs now, so code before the first yield runs inside RunCoroutine.
            Step(routine);
            return new CoroutineHandle(routine.Id);
        }

        /// <summary>Runs one step of the coroutine and reads what it waits for.</summary>
        private static void Step(Routine routine)
        {
            Segment previousSegment = _currentSegment;
            CoroutineHandle previousWait = _pendingWait;
            _currentSegment = routine.Segment;
            _pendingWait = default;
            try
            {
                bool more;
                try
                {
                    more = routine.Enumerator.MoveNext();
                }
                catch (Exception exception)
                {
                    Debug.LogException(exception);
                    more = false;
                }

                if (routine.Done)
                    return;
                if (!more)
                {
                    Finish(routine);
                    return;
                }

                float value = routine.Enumerator.Current;
                routine.WaitingFor = default;
                routine.WaitUntil = float.NegativeInfinity;
                if (float.IsNaN(value))
                {
                    if (_pendingWait.IsValid && _pendingWait.Id != routine.Id)
                        routine.WaitingFor = _pendingWait;
                }
                else if (value > _localTime[(int)routine.Segment])
                {
                    routine.WaitUntil = value;
                }
            }
            finally
            {
                _currentSegment = previousSegment;
                _pendingWait = previousWait;
            }
        }

        private static void Finish(Routine routine)
        {
            routine.Done = true;
            _running.Remove(routine.Id);
        }

        private static void Tick(Segment segment, float deltaTime)
        {
            int index = (int)segment;
            _deltaTime[index] = deltaTime;
            _localTime[index] += deltaTime;

            List<Routine> list = _bySegment[index];
            if (list.Count == 0)
                return;

            // Coroutines started during this tick have run their first step already; they go on next frame.
            Routine[] snapshot = list.ToArray();
            foreach (Routine routine in snapshot)
            {
                if (routine.Done)
                    continue;
                if (routine.WaitingFor.IsValid)
                {
                    if (_running.ContainsKey(routine.WaitingFor.Id))
                        continue;
                    routine.WaitingFor = default;
                }
                // A small tolerance keeps float rounding of the summed time steps from costing an extra frame.
                if (_localTime[index] + TimeTolerance < routine.WaitUntil)
                    continue;
                Step(routine);
            }
            list.RemoveAll(r => r.Done);
        }

        private static void OnFixedStep()
        {
            Tick(Segment.FixedUpdate, Time.fixedDeltaTime);
        }

        private static void OnUpdate()
        {
            Tick(Segment.Update, Time.deltaTime);
            Tick(Segment.RealtimeUpdate, Time.unscaledDeltaTime);

            _slowAccumulated += Time.unscaledDeltaTime;
            if (_slowAccumulated >= SlowUpdateInterval)
            {
                Tick(Segment.SlowUpdate, _slowAccumulated);
                _slowAccumulated = 0f;
            }
        }

        private static void OnLateUpdate()
        {
            Tick(Segment.LateUpdate, Time.deltaTime);
            Tick(Segment.EndOfFrame, Time.deltaTime);
        }

        /// <summary>Hooks into the frame loop (once: removing first keeps a single subscription).</summary>
        private static void Hook()
        {
            EngineLoop.Resetting -= OnReset;
            EngineLoop.Resetting += OnReset;
            EngineLoop.FixedStep -= OnFixedStep;
            EngineLoop.FixedStep += OnFixedStep;
            EngineLoop.Update -= OnUpdate;
            EngineLoop.Update += OnUpdate;
            EngineLoop.LateUpdate -= OnLateUpdate;
            EngineLoop.LateUpdate += OnLateUpdate;
        }

        /// <summary>EngineLoop.Reset drops the coroutines of the old run.</summary>
        private static void OnReset()
        {
            foreach (Routine routine in _running.Values)
                routine.Done = true;
            _running.Clear();
            foreach (List<Routine> list in _bySegment)
                list.Clear();
            Array.Clear(_localTime, 0, _localTime.Length);
            Array.Clear(_deltaTime, 0, _deltaTime.Length);
            _slowAccumulated = 0f;
            _pendingWait = default;
            _currentSegment = Segment.Update;
        }
    }
}
