/*
 * Wraps MEC coroutine timing with waits for other MEC coroutines to yield on: unscaled delays,
 * loops that block until multiplayer peers or players appear or leave, delayed or breakable
 * actions, and a background-thread action whose completion can be awaited. Each public Wait method
 * returns the float from Timing.WaitUntilDone, which pauses the caller only when yielded inside a
 * running MEC coroutine. The polling loops check their condition once per frame and log start and
 * finish through MultiplayerMng.
 */
using Renmelia;
using MEC;
using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

namespace Prinelix
{
    public static class PrinelixTiming
    {
        /// <summary>
        /// Scaled mode uses MEC's own delay. Any other mode runs an unscaled counter coroutine and
        /// waits for it, so the delay still passes at timeScale 0.
        /// </summary>
        public static float WaitForSeconds(float seconds, TimingUpdateMode mode = TimingUpdateMode.Scaled)
        {
            if (mode == TimingUpdateMode.Scaled)
            {
                return Timing.WaitForSeconds(seconds);
            }
            else
            {
                return Timing.WaitUntilDone(Timing.RunCoroutine(WaitForSecondsUnscaled_Sequence(seconds)));
            }
        }

        public static MEC.CoroutineHandle RunCoroutine(IEnumerator<float> routine)
        {
            return Timing.RunCoroutine(routine);
        }

        private static IEnumerator<float> WaitForSecondsUnscaled_Sequence(float seconds)
        {
            float timer = 0f;

            // Adds one frame's unscaled delta per frame, so the wait ends on the first frame at or
            // past the target. A zero or negative duration ends without yielding.
            while (timer < seconds)
            {
                timer += Time.unscaledDeltaTime;
                yield return 0f;
            }
        }

        public static float WaitForAllPeers()
        {
            return Timing.WaitUntilDone(WaitForAllPeers_Sequence());
        }

        private static IEnumerator<float> WaitForAllPeers_Sequence()
        {
            MultiplayerMng.Log("WaitForAllPeers...", "default", "yellow");

            while (!PlayerUtilities.AllPeersPresent())
            {
                yield return 0f;
            }

            MultiplayerMng.Log("WaitForAllPeers...Done", "default", "yellow");
        }

        public static float WaitForPeer(int id, float timeout = 0f)
        {
            return Timing.WaitUntilDone(WaitForPeer_Sequence(id, timeout));
        }

        private static IEnumerator<float> WaitForPeer_Sequence(int id, float timeout)
        {
            MultiplayerMng.Log($"WaitForPeer {id}...", "default", "yellow");

            // The timeout is measured in unscaled time, and 0 means waiting with no limit.
            float start = Time.unscaledTime;
            bool isFound;
            bool hasTime;

            // The condition is sampled before the yield, so the wait always lasts at least one
            // frame. For example, with timeout 5 starting at 10 s, the first check at 15 s or
            // later fails, one more frame passes, then Timeout is logged.
            do
            {
                isFound = PlayerUtilities.GetPeerFromId(id) != null;
                hasTime = timeout == 0f || Time.unscaledTime - start < timeout;
                yield return 0f;
            }
            while (!isFound && hasTime);

            MultiplayerMng.Log($"WaitForPeer {id}...{(isFound ? "Done" : "Timeout")}", "default", "yellow");
        }

        public static float WaitForAllPlayers()
        {
            return Timing.WaitUntilDone(WaitForAllPlayers_Sequence());
        }

        private static IEnumerator<float> WaitForAllPlayers_Sequence()
        {
            MultiplayerMng.Log("WaitForAllPlayers...", "default", "yellow");
            // A one-second scaled pause comes before polling starts.
            yield return Timing.WaitForSeconds(1f);

            while (!PlayerUtilities.AllPlayersPresent())
            {
                yield return 0f;
            }

            MultiplayerMng.Log("WaitForAllPlayers...Done", "default", "yellow");
        }

        public static float WaitForPeersToUnspawn()
        {
            return Timing.WaitUntilDone(WaitForPeersToUnspawn_Sequence());
        }

        private static IEnumerator<float> WaitForPeersToUnspawn_Sequence()
        {
            MultiplayerMng.Log("WaitForPeersToUnspawn...", "default", "yellow");

            while (PlayerUtilities.AnyPeersPresent())
            {
                yield return 0f;
            }

            MultiplayerMng.Log("WaitForPeersToUnspawn...Done", "default", "yellow");
        }

        public static float WaitForPlayersToUnspawn()
        {
            return Timing.WaitUntilDone(WaitForPlayersToUnSpawn_Sequence());
        }

        private static IEnumerator<float> WaitForPlayersToUnSpawn_Sequence()
        {
            MultiplayerMng.Log("WaitForPlayersToUnspawn...", "default", "yellow");

            while (PlayerUtilities.AnyPlayersPresent())
            {
                yield return 0f;
            }

            MultiplayerMng.Log("WaitForPlayersToUnspawn...Done", "default", "yellow");
        }

        /// <summary>
        /// Runs the action after the delay in its own coroutine and returns the handle, so killing
        /// that handle before the delay ends cancels the action.
        /// </summary>
        public static MEC.CoroutineHandle WaitAnd(float waitPeriod, Action action, TimingUpdateMode mode = TimingUpdateMode.Scaled)
        {
            return Timing.RunCoroutine(WaitAnd_Sequence(waitPeriod, action, mode));
        }

        private static IEnumerator<float> WaitAnd_Sequence(float waitPeriod, Action action, TimingUpdateMode mode)
        {
            yield return WaitForSeconds(waitPeriod, mode);

            action?.Invoke();
        }

        public static MEC.CoroutineHandle BreakedWait(float waitPeriod, Func<bool> breakCondition)
        {
            return Timing.RunCoroutine(WaitWhile_Sequence(waitPeriod, breakCondition));
        }

        /// <summary>
        /// Limited by scaled Time.time: ends after waitPeriod or on the first frame breakCondition
        /// returns true, whichever comes first. A null condition never breaks early.
        /// </summary>
        private static IEnumerator<float> WaitWhile_Sequence(float waitPeriod, Func<bool> breakCondition)
        {
            float start = Time.time;
            while (Time.time < start + waitPeriod)
            {
                if (breakCondition?.Invoke() == true)
                {
                    break;
                }

                yield return 0f;
            }
        }

        /// <summary>
        /// Starts its action on a new thread as soon as it is constructed. WaitUntilDone then polls
        /// the completion flag once per frame from an MEC coroutine.
        /// </summary>
        public class ThreadedAction
        {
            private bool _isDone;
            private string _tag;

            public ThreadedAction(Action action)
            {
                Thread thread = new Thread(() => {
                    try
                    {
                        action?.Invoke();
                    }
                    catch (Exception e)
                    {
                        Debug.LogError("Error exectuing ThreadedAction" + "\n" + e.Message + "\n" + e.StackTrace);
                    }
                    // The flag is set after the catch, so a throwing action still counts as done
                    // and releases waiting coroutines.
                    _isDone = true;
                });
                thread.Start();
            }

            public float WaitUntilDone(string tag)
            {
                return Timing.WaitUntilDone(WaitUntilDone_Sequence(tag));
            }

            private IEnumerator<float> WaitUntilDone_Sequence(string tag)
            {
                MultiplayerMng.Log("Wait for " + tag + "...", "default", "yellow");

                while (!_isDone)
                {
                    yield return 0f;
                }

                MultiplayerMng.Log("Wait for " + tag + "...Done", "default", "yellow");
            }
        }
    }
}
