/*
 * Keeps two multiplayer zone tasks on one scene singleton. The first is a waiting table keyed by
 * reference id. A caller registers a Command with LinkData. Once the matching SaveablePrefab
 * exists, found at registration or later passed to LinkInstance, the Command's Load callback runs
 * and the entry is removed. The second streams zone JSON between peers. SendZone serialises off
 * the main thread and streams an index byte and then the payload to each connection. On the
 * receiving side the Bolt stream callbacks track progress, read the first stream as the index and
 * the next as data, then deserialise and raise ZoneDownloadedEvent.
 */
using System;
using System.Collections.Generic;
using MEC;
using Prinelix;
using Prinelix.Serialization.Json;
using Prinelix.Events;
using Photon.Bolt;
using UnityEngine;

namespace Renmelia
{
    public class MultiplayerZoneSync : GlobalEventListener
    {
        /// <summary>
        /// Value type, so every change must be written back into _commands; editing a copy in place
        /// leaves the stored entry unchanged.
        /// </summary>
        public struct Command
        {
            public MultiplayerZoneSync.Usage Usage;
            public JObject Data;
            public Zone Zone;
            public SaveablePrefab Instance;
            public System.Action<Command> Load;

            /// <summary>
            /// Completion depends only on the instance being known; Data and Zone may stay null.
            /// </summary>
            public bool IsCompleted()
            {
                return Instance != null;
            }
        }

        private enum DownloadState
        {
            Idle,
            Download,
            Abort,
            Completed,
        }

        public enum Usage
        {
            Unknown,
            Palm,
            Fruit,
            Module,
            PaddleRaft,
            Spear,
            Holder,
            Storage,
            LootContainerSpawner,
            ZoneGeneration,
            ZoneLoading,
            Attachment,
        }

        public static MultiplayerZoneSync Instance { get; private set; }
        /// <summary>
        /// Keeps the first instance as Instance; any later one destroys its whole GameObject, not
        /// only this component.
        /// </summary>
        private void Awake()
        {
            if( Instance != null )
            {
                Destroy(gameObject);
                return;
            }
            Instance = this;
        }

        /// <summary>
        /// Clears Instance only when it points here, so the duplicate destroyed in Awake cannot
        /// null the singleton that was kept.
        /// </summary>
        private void OnDestroy()
        {
            if( Instance == this )
            {
                Instance = null;
            }
        }

        /// <summary>
        /// Pending commands by reference id; entries leave either through Load after the instance
        /// is found or through LinkReset.
        /// </summary>
        private Dictionary<MiniGuid, Command> _commands = new Dictionary<MiniGuid, Command>();
        public bool TryGetCommand(MiniGuid referenceId, out Command command)
        {
            return _commands.TryGetValue(referenceId, out command);
        }

        /// <summary>
        /// Registering again for the same id replaces usage, data, zone and callback. If FindObject
        /// already returns the instance, Load runs before this method returns; otherwise the
        /// command waits for LinkInstance.
        /// </summary>
        public void LinkData(Usage usage, MiniGuid referenceId, System.Action<Command> load, JObject data = null, Zone zone = null)
        {
            Command c;
            // A missing key leaves c as the default struct, and every field is then set below.
            _commands.TryGetValue(referenceId, out c);
            c.Usage = usage;
            c.Data = data;
            c.Zone = zone;
            c.Load = load;
            c.Instance = MultiplayerMng.FindObject<SaveablePrefab>(referenceId, true);

            _commands[referenceId] = c;
            if( c.IsCompleted() )
            {
                Load(c);
            }
        }

        /// <summary>
        /// Instances with no registered command are ignored, so an object that appears before
        /// LinkData is picked up there by FindObject instead.
        /// </summary>
        public void LinkInstance(SaveablePrefab instance)
        {
            MiniGuid referenceId = instance.ReferenceId;

            Command c;
            if( _commands.TryGetValue(referenceId, out c) == false )
            {
                return;
            }

            c.Instance = instance;
            _commands[referenceId] = c;

            if( c.IsCompleted() )
            {
                Load(c);
            }
        }

        /// <summary>
        /// True when nothing is pending, including before anything was ever registered.
        /// </summary>
        public bool IsLinked()
        {
            return _commands.Count == 0;
        }

        public void LinkReset()
        {
            _commands.Clear();
        }

        /// <summary>
        /// The callback runs before removal, so if it throws, the entry stays in _commands and
        /// still counts against IsLinked.
        /// </summary>
        private void Load(Command command)
        {
            command.Load(command);
            _commands.Remove(command.Instance.ReferenceId);
        }

        public static float CLIENT_LINK_TIME = 40f;
        /// <summary>
        /// Logs each command still waiting for its instance, together with which of data, instance
        /// and zone are present.
        /// </summary>
        public void DumpNotCompleted()
        {
            foreach(var kv in _commands)
            {
                Command c = kv.Value;
                if( c.IsCompleted() == false )
                {
                    MultiplayerMng.LogError($"{c.Usage} {kv.Key.ToString()} data {c.Data != null} instance {c.Instance != null} zone {c.Zone != null}");
                }
            }
        }

        /// <summary>
        /// Receive state; only Download keeps the index and start time when another zone stream
        /// starts.
        /// </summary>
        private DownloadState _zoneDownloadState;

        private float _zoneDownloadStartTime;
        private float _zoneDownloadElapsed;
        private float _zoneDownloadRatio;

        /// <summary>
        /// -1 means no index is known yet; on the receiver, the first zone stream of a transfer
        /// fills _zoneDownloadIndex from its single byte.
        /// </summary>
        private int _zoneUploadIndex = -1;
        private int _zoneDownloadIndex = -1;

        public static bool SHOW_UI = false;

        /// <summary>
        /// Reports -1 unless a download is in progress, even after the index byte has arrived or
        /// once the transfer has completed.
        /// </summary>
        public int ZoneDowloadIndex => _zoneDownloadState == DownloadState.Download ? _zoneDownloadIndex : -1;

        public void SendZone(byte index, JObject zone)
        {
            Timing.RunCoroutine(SendZone_Sequence(index, zone), Segment.Update, 100);
        }

        /// <summary>
        /// Each connection gets two streams on the zone channel in this order: a one-byte index,
        /// then the whole payload. The receiver relies on that order to tell the two apart.
        /// </summary>
        private IEnumerator<float> SendZone_Sequence(byte index, JObject zone)
        {
            _zoneUploadIndex = index;

            byte[] buffer = null;
            // Serialisation runs on a worker thread and writes buffer through the closure; buffer
            // is read only after WaitUntilDone resumes the coroutine.
            PrinelixTiming.ThreadedAction ta = new PrinelixTiming.ThreadedAction(()=>
            {
                buffer = zone.ToArray(null);
            });
            yield return ta.WaitUntilDone("compress json");

            MultiplayerMng.Log($"Send zone {index} {zone.Children.Count} size: {buffer.Length}", "zone_sync", "green");

            foreach (BoltConnection connection in BoltNetwork.Connections)
            {
                connection.StreamBytes(MultiplayerMng.ZoneStreamChannel, new byte[]{ index });
                connection.StreamBytes(MultiplayerMng.ZoneStreamChannel, buffer);
            }
        }

        /// <summary>
        /// A stream that starts while already in Download is the payload following the index byte,
        /// so the timers and index are kept; any other state begins a fresh transfer.
        /// </summary>
        public override void StreamDataStarted(BoltConnection connection, UdpKit.UdpChannelName channel, ulong streamID)
        {
            if(channel.Equals(MultiplayerMng.ZoneStreamChannel))
            {
                if( _zoneDownloadState != DownloadState.Download )
                {
                    _zoneDownloadState = DownloadState.Download;
                    _zoneDownloadRatio = 0;
                    _zoneDownloadElapsed = 0;
                    _zoneDownloadStartTime = Time.unscaledTime;
                    _zoneDownloadIndex = -1;
                }
            }
        }

        /// <summary>
        /// Progress is recorded only once the index byte is in, so it reflects the payload stream.
        /// </summary>
        public override void StreamDataProgress(BoltConnection connection, UdpKit.UdpChannelName channel, ulong streamID, float progress)
        {
            if (channel.Equals(MultiplayerMng.ZoneStreamChannel))
            {
                if( _zoneDownloadIndex != -1 )
                {
                    _zoneDownloadRatio = progress;
                    _zoneDownloadElapsed = Time.unscaledTime - _zoneDownloadStartTime;
                }
            }
        }

        /// <summary>
        /// After an abort the state is no longer Download, so the next stream start resets
        /// everything.
        /// </summary>
        public override void StreamDataAborted(BoltConnection connection, UdpKit.UdpChannelName channel, ulong streamID)
        {
            if (channel.Equals(MultiplayerMng.ZoneStreamChannel))
            {
                _zoneDownloadElapsed = Time.unscaledTime - _zoneDownloadStartTime;
                _zoneDownloadState = DownloadState.Abort;
            }
        }

        /// <summary>
        /// Trace: index stream [3] arrives while _zoneDownloadIndex is -1, so it becomes 3, and the
        /// next stream goes to PostZone. The index is not cleared here. StreamDataStarted resets it
        /// to -1 for the next transfer because PostZone leaves the state Completed.
        /// </summary>
        public override void StreamDataReceived(BoltConnection connection, UdpKit.UdpStreamData data)
        {
            if (data.Channel.Equals(MultiplayerMng.ZoneStreamChannel))
            {
                if( _zoneDownloadIndex == -1 )
                {
                    _zoneDownloadIndex = data.Data[0];
                }
                else
                {
                    PostZone(data.Data);
                }
            }
        }

        private void PostZone(byte[] data)
        {
            Timing.RunCoroutine(PostZone_Sequence(data), Segment.Update, 100);
        }

        /// <summary>
        /// The state becomes Completed before deserialising, so ZoneDowloadIndex already reads -1
        /// while the JObject is still being built.
        /// </summary>
        private IEnumerator<float> PostZone_Sequence(byte[] data)
        {
            _zoneDownloadElapsed = Time.unscaledTime - _zoneDownloadStartTime;
            _zoneDownloadRatio = 1;
            _zoneDownloadState = DownloadState.Completed;

            // Copied now so that the logged and raised index is the one this payload belonged to.
            int index = _zoneDownloadIndex;
            JObject zone = null;
            PrinelixTiming.ThreadedAction ta = new PrinelixTiming.ThreadedAction(() => {
                zone = data.ToJObject(null);
            });
            yield return ta.WaitUntilDone("decompress json");

            MultiplayerMng.Log($"Received zone {index} {zone.Children.Count} size: {data.Length}", "zone_sync", "green");

            EventManager.RaiseEvent(new ZoneDownloadedEvent(index, zone));
        }

        /// <summary>
        /// Draws an empty box on the rect inflated by (4,0), then the label text on top of it.
        /// </summary>
        private void Label( Rect rect, string text )
        {
            GUI.Box(rect.Inflate(new Vector2(4,0)), "");
            GUI.Label(rect, text);
        }
    }
}
