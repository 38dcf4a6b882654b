/*
 * Streams a large byte payload, either a compressed world bundle or a compressed JSON save, to
 * each connection over a dedicated Bolt stream channel. Each transfer sends a one-byte header
 * naming the slot, then the payload; the receiver's stream callbacks use that header to route
 * progress and the finished buffer into the slot. Both sides poll their slot in a coroutine until
 * it reaches Completed or Abort. ReplicateState messages carry the receiver's state and ratio back
 * across. Compression and decompression run on worker threads.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using MEC;
using Photon.Bolt;
using Prinelix;
using Prinelix.Events;
using Prinelix.Terrain;
using Prinelix.Serialization;
using Prinelix.Serialization.Json;
using static Prinelix.PrinelixTiming;
using UdpKit;

namespace Renmelia
{
    public class MultiplayerWorldSync : GlobalEventListener
    {
        /// <summary>
        /// Carries one slot's state and ratio between peers. The receiver posts it, and OnPeer
        /// writes it into the local singleton's slot, which is how a sending loop finds out about
        /// completion or abort.
        /// </summary>
        private class ReplicateState : MultiplayerMessage
        {
            [Replicate]
            public byte Slot;
            [Replicate]
            public float Ratio;
            [Replicate]
            public byte State;

            public override void OnPeer()
            {
                // A slot byte from the network that is out of range is ignored instead of indexing
                // past the array.
                if (Slot >= Instance._slots.Length)
                {
                    return;
                }

                Instance._slots[Slot].State = (MultiplayerWorldSync.State)State;
                Instance._slots[Slot].Ratio = Ratio;
            }
        }

        /// <summary>
        /// None means that no transfer is pending, and it is left out of the slot array.
        /// </summary>
        private enum Slot
        {
            Save,
            Maps,

            None
        }

        private enum State
        {
            Idle,
            Working,
            Abort,
            Completed
        }

        private struct SlotData
        {
            public State State;
            public float StartTime;
            public float Ratio;
            public byte[] Buffer;
        }

        public static MultiplayerWorldSync Instance { get; private set; }

        public static bool SHOW_UI = false;

        private readonly float PROGRESS_UPDATE_TIME = 1f;
        /// <summary>
        /// Sized as the enum count minus None, so Save and Maps give 2 entries, indexed by
        /// (int)Slot.
        /// </summary>
        private SlotData[] _slots = new SlotData[Enum.GetValues(typeof(Slot)).Length - 1];
        /// <summary>
        /// Set by a header stream and cleared when the payload arrives or aborts. While it is None,
        /// the Started, Progress and Aborted callbacks ignore the channel.
        /// </summary>
        private Slot _receiving = Slot.None;

        private void Awake()
        {
            // Keeps a single instance; any later duplicate destroys its own GameObject.
            if (Instance != null)
            {
                Destroy(gameObject);
                return;
            }
            Instance = this;
        }

        private void OnDestroy()
        {
            // Only the registered instance clears Instance, so destroying a duplicate leaves it in
            // place.
            if (Instance == this)
            {
                Instance = null;
            }
        }

        private CoroutineHandle Send_Async(Slot slot, byte[] buffer, Action<float> onProgress = null, Action onSuccess = null, Action onAbort = null)
        {
            return Timing.RunCoroutine(Send_Sequence(slot, buffer, onProgress, onSuccess, onAbort));
        }

        private IEnumerator<float> Send_Sequence(Slot slot, byte[] buffer, Action<float> onProgress = null, Action onSuccess = null, Action onAbort = null)
        {
            _slots[(int)slot].State = State.Working;
            _slots[(int)slot].StartTime = Time.unscaledTime;
            _slots[(int)slot].Ratio = 0f;

            // The header byte goes first on each connection so the receiver knows which slot the
            // next stream fills.
            var header = new byte[] { (byte)slot };
            foreach (var c in BoltNetwork.Connections)
            {
                c.StreamBytes(MultiplayerMng.WorldStreamChannel, header);
                c.StreamBytes(MultiplayerMng.WorldStreamChannel, buffer);
            }

            var lastProgressTime = 0f;
            // Nothing in this method changes the state, so the loop waits for another path, such
            // as ReplicateState.OnPeer, to set Completed or Abort.
            while (_slots[(int)slot].State != State.Completed && _slots[(int)slot].State != State.Abort)
            {
                var now = Time.unscaledTime;
                // Progress fires at most once per PROGRESS_UPDATE_TIME (1 s). Because
                // lastProgressTime starts at 0, the first frame reports at once if more than a
                // second has passed since startup.
                if (now - lastProgressTime > PROGRESS_UPDATE_TIME)
                {
                    lastProgressTime = now;
                    onProgress?.Invoke(_slots[(int)slot].Ratio);
                }
                yield return 0f;
            }

            if (_slots[(int)slot].State == State.Abort)
            {
                onAbort?.Invoke();
            }
            else
            {
                // A successful transfer always reports a final 1 before onSuccess.
                onProgress?.Invoke(1f);
                onSuccess?.Invoke();
            }

            //	Return to State.Idle
            SwitchToIdle(slot);
        }

        private CoroutineHandle Receive_Async(Slot slot, Action<float> onProgress = null, Action<byte[]> onSuccess = null, Action onAbort = null)
        {
            return Timing.RunCoroutine(Receive_Sequence(slot, onProgress, onSuccess, onAbort));
        }

        private IEnumerator<float> Receive_Sequence(Slot slot, Action<float> onProgress = null, Action<byte[]> onSuccess = null, Action onAbort = null)
        {
            var lastProgressTime = 0f;
            var progressCount = 0;
            while (_slots[(int)slot].State != State.Completed && _slots[(int)slot].State != State.Abort)
            {
                var now = Time.unscaledTime;
                if (now - lastProgressTime > PROGRESS_UPDATE_TIME)
                {
                    lastProgressTime = now;
                    onProgress?.Invoke(_slots[(int)slot].Ratio);
                    // On every second progress tick, about every 2 s, the receiver posts its ratio
                    // so the sender's progress can follow along.
                    if (++progressCount % 2 == 0)
                    {
                        SendState(slot);
                    }
                }
                yield return 0f;
            }

            // This final post carries Completed or Abort, which ends the sender's wait loop.
            SendState(slot);

            if (_slots[(int)slot].State == State.Abort)
            {
                onAbort?.Invoke();
            }
            else
            {
                onProgress?.Invoke(1f);
                // The buffer is handed over here, before SwitchToIdle clears it.
                onSuccess?.Invoke(_slots[(int)slot].Buffer);
            }

            //	Return to State.Idle
            SwitchToIdle(slot);
        }

        private void SwitchToIdle(Slot slot)
        {
            // Also drops the buffer, so after this the payload lives on only in whatever the
            // onSuccess callback kept.
            _slots[(int)slot].State = State.Idle;
            _slots[(int)slot].Ratio = 0f;
            _slots[(int)slot].StartTime = 0f;
            _slots[(int)slot].Buffer = null;
        }

        public override void StreamDataStarted(BoltConnection connection, UdpChannelName channel, ulong streamID)
        {
            // The header stream arrives while _receiving is None, so it is skipped here; only the
            // payload stream that follows resets the slot to Working.
            if (!channel.Equals(MultiplayerMng.WorldStreamChannel) || _receiving == Slot.None)
            {
                return;
            }

            _slots[(int)_receiving].State = State.Working;
            _slots[(int)_receiving].Ratio = 0f;
            _slots[(int)_receiving].Buffer = null;
            _slots[(int)_receiving].StartTime = Time.unscaledTime;
        }

        public override void StreamDataProgress(BoltConnection connection, UdpChannelName channel, ulong streamID, float progress)
        {
            if (!channel.Equals(MultiplayerMng.WorldStreamChannel) || _receiving == Slot.None)
            {
                return;
            }

            _slots[(int)_receiving].Ratio = progress;
        }

        public override void StreamDataAborted(BoltConnection connection, UdpChannelName channel, ulong streamID)
        {
            if (!channel.Equals(MultiplayerMng.WorldStreamChannel) || _receiving == Slot.None)
            {
                return;
            }

            _slots[(int)_receiving].State = State.Abort;
            _slots[(int)_receiving].Ratio = 0f;
            _slots[(int)_receiving].Buffer = null;
            _slots[(int)_receiving].StartTime = 0f;
            _receiving = Slot.None;
        }

        public override void StreamDataReceived(BoltConnection connection, UdpStreamData data)
        {
            if (!data.Channel.Equals(MultiplayerMng.WorldStreamChannel))
            {
                return;
            }

            if (_receiving == Slot.None)
            {
                // With no slot pending, the data is a header. Its first byte must be a slot index
                // below None (0 or 1); otherwise it is dropped, and the next stream is again read
                // as a header.
                if (data.Data != null && data.Data.Length > 0 && data.Data[0] < (int)Slot.None)
                {
                    _receiving = (Slot)data.Data[0];
                }
                return;
            }

            // Otherwise this is the payload for the slot named by the last header, and marking it
            // Completed lets Receive_Sequence finish.
            _slots[(int)_receiving].Ratio = 1f;
            _slots[(int)_receiving].Buffer = data.Data;
            _slots[(int)_receiving].State = State.Completed;
            _receiving = Slot.None;
        }

        public void Reset()
        {
            // Returns every real slot to Idle but leaves _receiving unchanged.
            foreach (Slot slot in Enum.GetValues(typeof(Slot)))
            {
                if (slot != Slot.None)
                {
                    SwitchToIdle(slot);
                }
            }
        }

        public float SendWorld_Async(World.Bundle world, Action<CoroutineHandle> onCoroutine, Action<float> onProgress, Action onSuccess, Action onAbort)
        {
            // Returns MEC's wait value, so a caller that yields on it waits for the whole send,
            // compression included.
            return Timing.WaitUntilDone(Timing.RunCoroutine(SendWorld_Sequence(world, onCoroutine, onProgress, onSuccess, onAbort)));
        }

        private IEnumerator<float> SendWorld_Sequence(World.Bundle world, Action<CoroutineHandle> onCoroutine, Action<float> onProgress, Action onSuccess, Action onAbort)
        {
            byte[] buffer = null;

            onProgress?.Invoke(0f);

            // Compression runs on a worker thread so frames keep advancing while it works.
            yield return new ThreadedAction(
                () => buffer = world.ToArray()
            ).WaitUntilDone("compress maps");

            MultiplayerMng.Log(string.Format("Send maps size: {0}", buffer.Length), "world_sync", "green");
            var handle = Send_Async(Slot.Maps, buffer, onProgress, onSuccess, onAbort);
            // Gives the caller the inner transfer handle, for example so it can stop the transfer.
            onCoroutine?.Invoke(handle);
            yield return Timing.WaitUntilDone(handle);
        }

        public float ReceiveWorld_Async(Action<CoroutineHandle> onCoroutine, Action<float> onProgress, Action<World.Bundle> onSuccess, Action onAbort)
        {
            return Timing.WaitUntilDone(Timing.RunCoroutine(ReceiveWorld_Sequence(onCoroutine, onProgress, onSuccess, onAbort)));
        }

        private IEnumerator<float> ReceiveWorld_Sequence(Action<CoroutineHandle> onCoroutine, Action<float> onProgress, Action<World.Bundle> onSuccess, Action onAbort)
        {
            byte[] buffer = null;

            // The success callback only captures the buffer. On abort the buffer stays null, and
            // the method ends without calling onSuccess.
            var handle = Receive_Async(Slot.Maps, onProgress, data => { buffer = data; }, onAbort);
            onCoroutine?.Invoke(handle);
            yield return Timing.WaitUntilDone(handle);

            if (buffer != null)
            {
                MultiplayerMng.Log(string.Format("Received maps size: {0}", buffer.Length), "world_sync", "green");

                var world = World.Bundle.New();

                yield return new ThreadedAction(
                    () => world = buffer.ToWorld(false)
                ).WaitUntilDone("decompress maps");

                // Textures are created after the threaded step, back on the coroutine, because
                // Unity texture objects are made on the main thread.
                foreach (var map in world.Maps)
                {
                    map.CreateTextures();
                }

                onSuccess?.Invoke(world);
            }
        }

        public float SendSave_Async(JObject save, Action<CoroutineHandle> onCoroutine, Action<float> onProgress, Action<JObject> onSuccess, Action onAbort)
        {
            return Timing.WaitUntilDone(Timing.RunCoroutine(SendSave_Sequence(save, onCoroutine, onProgress, onSuccess, onAbort)));
        }

        private IEnumerator<float> SendSave_Sequence(JObject save, Action<CoroutineHandle> onCoroutine, Action<float> onProgress, Action<JObject> onSuccess, Action onAbort)
        {
            byte[] buffer = null;

            onProgress?.Invoke(0f);

            yield return new ThreadedAction(
                () => buffer = save.ToArray()
            ).WaitUntilDone("compress save");

            // 0.1 marks compression as done before the transfer's own ratio reports take over.
            onProgress?.Invoke(0.1f);

            MultiplayerMng.Log(string.Format("Send save size: {0}", buffer.Length), "world_sync", "green");
            // onSuccess receives the original JObject, not a copy decoded again from the bytes.
            var handle = Send_Async(Slot.Save, buffer, onProgress, () => onSuccess?.Invoke(save), onAbort);
            onCoroutine?.Invoke(handle);
            yield return Timing.WaitUntilDone(handle);
        }

        public float ReceiveSave_Async(Action<CoroutineHandle> onCoroutine, Action<float> onProgress, Action<JObject> onSuccess, Action onAbort)
        {
            return Timing.WaitUntilDone(Timing.RunCoroutine(ReceiveSave_Sequence(onCoroutine, onProgress, onSuccess, onAbort)));
        }

        private IEnumerator<float> ReceiveSave_Sequence(Action<CoroutineHandle> onCoroutine, Action<float> onProgress, Action<JObject> onSuccess, Action onAbort)
        {
            byte[] buffer = null;

            var handle = Receive_Async(Slot.Save, onProgress, data => { buffer = data; }, onAbort);
            onCoroutine?.Invoke(handle);
            yield return Timing.WaitUntilDone(handle);

            if (buffer != null)
            {
                JObject save = null;

                MultiplayerMng.Log(string.Format("Received save size: {0}", buffer.Length), "world_sync", "green");

                yield return new ThreadedAction(
                    () => save = buffer.ToJObject()
                ).WaitUntilDone("decompress save");

                // Reports a final 1 after decompression; Receive_Sequence has already reported 1
                // when the bytes arrived.
                onProgress?.Invoke(1f);
                onSuccess?.Invoke(save);
            }
        }

        /// <summary>
        /// For each slash-separated path, walks both objects and copies only the leaf from patch
        /// into save. For example, "player/stats/hp" steps through player and then stats in both
        /// objects and sets hp only if both already contain it, so a path missing on either side
        /// changes nothing.
        /// </summary>
        private void ApplyReadOnlyPatch(JObject save, JObject patch, string[] paths)
        {
            foreach (var path in paths)
            {
                var props = path.Split('/');
                var s = patch;
                var d = save;
                for (var i = 0; i < props.Length - 1; i++)
                {
                    var p = props[i];
                    s = s.GetField(p);
                    d = d.GetField(p);
                    if (s == null || d == null)
                    {
                        break;
                    }
                }

                if (s != null && d != null)
                {
                    var field = props[props.Length - 1];
                    var srcValue = s.GetField(field);
                    var dstValue = d.GetField(field);
                    if (srcValue != null && dstValue != null)
                    {
                        d.SetField(field, srcValue);
                    }
                }
            }
        }

        /// <summary>
        /// Posts this side's current state and ratio for the slot as a ReplicateState message.
        /// </summary>
        private void SendState(Slot slot)
        {
            new ReplicateState
            {
                Slot = (byte)slot,
                State = (byte)_slots[(int)slot].State,
                Ratio = _slots[(int)slot].Ratio
            }.Post();
        }

        private void Label(Rect rect, string text)
        {
            // Draws an empty box over the rect inflated by (4, 0), then the text on top of it.
            GUI.Box(rect.Inflate(new Vector2(4f, 0f)), "");
            GUI.Label(rect, text);
        }
    }
}
