/*
 * Keeps one fence object per Fence enum value and lets the two sides of a session wait for each
 * other at that point. Register must run first to fill the static table. Sync starts a coroutine
 * that posts a ReplicateDone message naming the fence, then waits frame by frame until the peer's
 * copy of that message sets Done, or until the local peer's timeout passes, in which case the
 * session is disconnected. Done is cleared at the end so the same fence can be reused.
 */
using System;
using Photon.Bolt;
using Prinelix;
using MEC;
using System.Collections.Generic;
using UnityEngine;

namespace Renmelia
{
    /// <summary>
    /// Fence synchronization
    /// </summary>
    public class MultiplayerFence
    {
        public Fence Fence;
        private static MultiplayerFence[] _fences = new MultiplayerFence[Enum.GetValues(typeof(Fence)).Length];

        private class ReplicateDone : MultiplayerMessage
        {
            [Replicate]
            public byte Fence;

            public override void OnPeer()
            {
                // An early arrival is kept: if the peer reaches the fence first, Done is already
                // true and the local wait ends at once.
                MultiplayerFence.Get((Fence)this.Fence).Done = true; 
            }
        }

        public bool Done;

        

        public MultiplayerFence(Fence fence)
        {
            this.Fence = fence;
            this.Done = false;
        }

        private static MultiplayerFence Get(Fence fence)
        {
            return _fences[(int) fence];
        }

        public static CoroutineHandle Sync(Fence fence)
        {
            return Get(fence).Sync();
        }

        public static void Register()
        {
            int fenceId = Enum.GetValues(typeof(Fence)).Length;
            // Slots are filled by index, so Get finds a fence only if its integer value lies
            // between zero and the enum count minus one.
            for (int i = 0; i < fenceId; i++)
            {
                _fences[i] = new MultiplayerFence((Fence) i);
            }
        }

        public CoroutineHandle Sync()
        {
            return Timing.RunCoroutine(Sync_Sequence());
        }
        
        private IEnumerator<float> Sync_Sequence()
        {
            MultiplayerMng.Log($"Waiting for fence {Fence}...");

            if (!Game.Mode.IsMultiplayer())
            {
                MultiplayerMng.Log($"Waiting for fence {Fence}...Done");
                yield break;
            }

            if (Game.Mode.IsServer())
            {

                // With no client connected the server has no one to wait for.
                if (!PlayerRegistry.IsClientPeerValid)
                {
                    MultiplayerMng.Log($"Waiting for fence {Fence}...Done");
                    yield break;
                }
                new ReplicateDone
                {
                    Fence = (byte)Fence
                }.Post();
                
                var startTime = Time.unscaledTime;

                while (!Done)
                {
                    if (Time.unscaledTime > startTime + PlayerRegistry.LocalPeer.GlobalTimeout)
                    {
                        break;
                    }

                    yield return 0f;

                    // A client that drops during the wait ends it as done rather than as a
                    // timeout.
                    if (!PlayerRegistry.IsClientPeerValid)
                    {
                        Done = true;
                    }
                }
            }
            else
            {
                new ReplicateDone
                {
                    Fence = (byte)Fence
                }.Post();

                var startTime = Time.unscaledTime;

                while (!Done)
                {
                    if (Time.unscaledTime > startTime + PlayerRegistry.LocalPeer.GlobalTimeout)
                    {
                        break;
                    }

                    yield return 0f;
                }
            }

            MultiplayerMng.Log($"Waiting for fence {Fence}...{(Done ? "Done" : "Timeout")}");
            if (!Done)
            {
                if (Game.Mode.IsServer())
                {
                    if (PlayerRegistry.IsClientPeerValid)
                    {
                        var peer = PlayerUtilities.GetPeerFromId(1);
                        if (peer != null)
                        {
                            peer.ReplicatedDisconnect(DisconnectDetail.Timeout_Fence);
                        }
                    }
                }
                else
                {
                    PlayerRegistry.LocalPeer.ReplicatedDisconnect(DisconnectDetail.Timeout_Fence);
                }
            }

            // Reset so the next Sync waits for a fresh message.
            Done = false;
        }
    }

    public static class MultiplayerFenceExtension
    {
        public static Fence ToFence(this MissionAssetLoader.MissionType missionType)
        {
            // Converts by integer value, so both enums must use the same numbers for matching
            // entries.
            return (Fence) missionType;
        }
    }
}
