// Stand-in for Photon Bolt (Photon.Bolt): BoltNetwork, BoltLauncher, GlobalEventListener and events. This process is the
// only peer: a start raises its callbacks on the next frames of UnityEngine.EngineLoop, events reach local listeners.
using System;
using System.Collections.Generic;
using UdpKit;
using UnityEngine;

namespace Photon.Bolt
{
    internal enum BoltMode
    {
        None,
        Server,
        Client,
        SinglePlayer
    }

    /// <summary>The run: its mode, the callbacks waiting for the next frame, the attached entities.</summary>
    internal static class BoltRuntime
    {
        internal static BoltMode Mode;
        internal static bool Running;
        internal static BoltConfig Config;
        internal static UdpPlatform Platform;
        internal static IPrefabPool PrefabPool;
        internal static readonly List<BoltEntity> Entities = new List<BoltEntity>();
        internal static readonly List<Type> TokenTypes = new List<Type>();
        internal static readonly List<BoltConnection> Connections = new List<BoltConnection>();
        private static readonly Queue<Action> _pending = new Queue<Action>();
        private static ulong _nextNetworkId = 1;
        private static int _nextChannelId = 1;

        static BoltRuntime()
        {
            EngineLoop.Resetting += Reset;
        }

        /// <summary>EngineLoop.Reset dropped every object: forget the run without raising callbacks.</summary>
        private static void Reset()
        {
            _pending.Clear();
            EngineLoop.Update -= Tick;
            Entities.Clear();
            Connections.Clear();
            TokenTypes.Clear();
            Running = false;
            Mode = BoltMode.None;
            Config = null;
            PrefabPool = null;
            Platform = null;
            _nextNetworkId = 1;
            _nextChannelId = 1;
            Photon.Bolt.Matchmaking.BoltMatchmaking.Clear();
            PrefabDatabase.Reset();
            BoltRuntimeSettings.Reset();
        }

        /// <summary>Runs an action on the next frame.</summary>
        internal static void Later(Action action)
        {
            _pending.Enqueue(action);
            EngineLoop.Update -= Tick;
            EngineLoop.Update += Tick;
        }

        private static void Tick()
        {
            int count = _pending.Count;
            for (int i = 0; i < count && _pending.Count > 0; i++)
            {
                _pending.Dequeue()();
            }
            if (_pending.Count == 0 && !Running)
            {
                EngineLoop.Update -= Tick;
            }
        }

        /// <summary>Calls an action on each enabled GlobalEventListener of the loaded objects; an exception is logged and the others are still called.</summary>
        internal static void Raise(Action<GlobalEventListener> callback)
        {
            foreach (var listener in UnityEngine.Object.FindObjectsOfType<GlobalEventListener>())
            {
                if (listener != null && listener.isActiveAndEnabled)
                {
                    try
                    {
                        callback(listener);
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                }
            }
        }

        internal static void Start(BoltMode mode, BoltConfig config)
        {
            if (Running || Mode != BoltMode.None)
            {
                throw new InvalidOperationException("Bolt is already running, shut it down first");
            }
            Mode = mode;
            Config = config ?? BoltRuntimeSettings.instance.GetConfigCopy();
            PrefabPool = new DefaultPrefabPool();
            Later(() =>
            {
                if (Mode != mode) return;
                Running = true;
                Raise(l => l.BoltStartBegin());
                Later(() =>
                {
                    if (Mode != mode || !Running) return;
                    Raise(l => l.BoltStartDone());
                    if (mode == BoltMode.Client)
                    {
                        Photon.Bolt.Matchmaking.BoltMatchmaking.RaiseSessionList();
                    }
                });
            });
        }

        internal static void Shutdown()
        {
            if (Mode == BoltMode.None) return;
            // An immediate shutdown has stopped the run before its listeners hear of it.
            bool wasRunning = Running;
            Running = false;
            if (wasRunning)
            {
                Raise(l => l.BoltShutdownBegin(done => done?.Invoke(), UdpConnectionDisconnectReason.Disconnected));
            }
            // The entities belong to the run: they are detached and their objects go back to the prefab pool.
            var pool = PrefabPool ?? new DefaultPrefabPool();
            foreach (var entity in Entities.ToArray())
            {
                if (entity != null && entity.IsAttached)
                {
                    Detach(entity);
                    pool.Destroy(entity.gameObject);
                }
            }
            Entities.Clear();
            Connections.Clear();
            TokenTypes.Clear();
            Running = false;
            Mode = BoltMode.None;
            PrefabPool = null;
            Platform = null;
            Photon.Bolt.Matchmaking.BoltMatchmaking.Clear();
        }

        internal static UdpChannelName NewChannel(string name) => new UdpChannelName(_nextChannelId++, name);

        internal static void Attach(BoltEntity entity, PrefabId prefabId, IProtocolToken token)
        {
            entity.PrefabId = prefabId;
            entity.AttachToken = token;
            entity.NetworkId = new NetworkId(_nextNetworkId++);
            entity._state ??= new GeneratedState();
            entity.IsAttached = true;
            Entities.Add(entity);
            foreach (var behaviour in entity.GetComponentsInChildren<EntityBehaviour>(true))
            {
                behaviour.entity = entity;
            }
            foreach (var behaviour in entity.GetComponentsInChildren<EntityBehaviour>(true))
            {
                behaviour.Attached();
            }
        }

        internal static void Detach(BoltEntity entity)
        {
            // Only the entity's own behaviours: an object parented to it later (an item held) is not part of it.
            foreach (var behaviour in entity.GetComponentsInChildren<EntityBehaviour>(true))
            {
                if (behaviour.entity == entity) behaviour.Detached();
            }
            entity.IsAttached = false;
            Entities.Remove(entity);
        }
    }

    public static class BoltNetwork
    {
        public static bool IsRunning => BoltRuntime.Running;
        public static bool IsServer => BoltRuntime.Running && (BoltRuntime.Mode == BoltMode.Server || BoltRuntime.Mode == BoltMode.SinglePlayer);
        public static bool IsClient => BoltRuntime.Running && BoltRuntime.Mode == BoltMode.Client;
        public static bool IsSinglePlayer => BoltRuntime.Running && BoltRuntime.Mode == BoltMode.SinglePlayer;

        /// <summary>The server's connection, seen from a client; this process never connects to one.</summary>
        public static BoltConnection Server => null;
        /// <summary>
        /// Connections and Clients return the same list in this stub, and nothing shown here adds
        /// to it; in Bolt, Connections holds every connection and Clients only those of connected
        /// clients.
        /// </summary>
        public static IEnumerable<BoltConnection> Connections => BoltRuntime.Connections;
        public static IEnumerable<BoltConnection> Clients => BoltRuntime.Connections;

        public static void RegisterTokenClass<T>() where T : class, IProtocolToken, new()
        {
            if (!BoltRuntime.TokenTypes.Contains(typeof(T)))
            {
                BoltRuntime.TokenTypes.Add(typeof(T));
            }
        }

        public static UdpChannelName CreateStreamChannel(string name, UdpChannelMode mode, int priority)
        {
            // The mode and priority are ignored in this stub, unlike Bolt, where they set how the
            // channel delivers its data and how its data is ranked; here the channel only gets the
            // next id, counting up from 1 within a run.
            return BoltRuntime.NewChannel(name);
        }

        public static void SetPrefabPool(IPrefabPool pool)
        {
            BoltRuntime.PrefabPool = pool ?? new DefaultPrefabPool();
        }

        /// <summary>Instantiates the prefab through the prefab pool and attaches it, owned by this process.</summary>
        public static BoltEntity Instantiate(PrefabId prefabId, IProtocolToken token)
        {
            if (!BoltRuntime.Running)
            {
                throw new InvalidOperationException("Bolt is not running");
            }
            var pool = BoltRuntime.PrefabPool ?? new DefaultPrefabPool();
            if (pool.LoadPrefab(prefabId) == null)
            {
                throw new InvalidOperationException($"No prefab for {prefabId} ({BoltPrefabs.NameOf(prefabId)}) in the PrefabDatabase");
            }
            GameObject go = pool.Instantiate(prefabId, Vector3.zero, Quaternion.identity);
            var entity = go.GetComponent<BoltEntity>() ?? go.AddComponent<BoltEntity>();
            BoltRuntime.Attach(entity, prefabId, token);
            return entity;
        }

        /// <summary>Detaches the entity and gives its GameObject back to the prefab pool.</summary>
        public static void Destroy(GameObject gameObject)
        {
            if (gameObject == null) return;
            var entity = gameObject.GetComponent<BoltEntity>();
            if (entity == null || !entity.IsAttached)
            {
                throw new InvalidOperationException($"{gameObject} is not an attached Bolt entity");
            }
            BoltRuntime.Detach(entity);
            (BoltRuntime.PrefabPool ?? new DefaultPrefabPool()).Destroy(gameObject);
        }

        public static BoltEntity FindEntity(NetworkId id)
        {
            foreach (var entity in BoltRuntime.Entities)
            {
                if (entity != null && entity.NetworkId == id) return entity;
            }
            return null;
        }

        /// <summary>No client can ask to connect to this process, so there is nothing to accept.</summary>
        public static void Accept(UdpEndPoint endpoint, IProtocolToken acceptToken = null)
        {
        }

        /// <summary>
        /// Does nothing in this stub; in Bolt it turns down the pending connection request from
        /// that endpoint and sends the token back with the refusal.
        /// </summary>
        public static void Refuse(UdpEndPoint endpoint, IProtocolToken refuseToken = null)
        {
        }

        public static void ShutdownImmediate() => BoltRuntime.Shutdown();
    }

    public static class BoltLauncher
    {
        public static void SetUdpPlatform(UdpPlatform platform)
        {
            BoltRuntime.Platform = platform;
        }

        public static void StartServer(BoltConfig config = null, string scene = null) => BoltRuntime.Start(BoltMode.Server, config);

        public static void StartClient(BoltConfig config = null) => BoltRuntime.Start(BoltMode.Client, config);

        public static void StartSinglePlayer(BoltConfig config = null) => BoltRuntime.Start(BoltMode.SinglePlayer, config);
    }

    /// <summary>A script that receives Bolt's callbacks; every enabled one in the loaded scenes is called.</summary>
    public abstract partial class GlobalEventListener : MonoBehaviour
    {
        public virtual bool PersistBetweenStartupAndShutdown() => false;

        public virtual void BoltStartBegin() { }
        public virtual void BoltStartDone() { }
        public virtual void BoltStartFailed(UdpConnectionDisconnectReason disconnectReason) { }
        public virtual void BoltShutdownBegin(AddCallback registerDoneCallback, UdpConnectionDisconnectReason disconnectReason) { }

        public virtual void SessionListUpdated(Map<Guid, UdpSession> sessionList) { }
        public virtual void SessionCreatedOrUpdated(UdpSession session) { }
        public virtual void SessionCreationFailed(UdpSession session, UdpSessionError errorReason) { }
        public virtual void SessionConnected(UdpSession session, IProtocolToken token) { }
        public virtual void SessionConnectFailed(UdpSession session, IProtocolToken token, UdpSessionError errorReason) { }

        public virtual void ConnectRequest(UdpEndPoint endpoint, IProtocolToken token) { }
        public virtual void ConnectFailed(UdpEndPoint endpoint, IProtocolToken token) { }
        public virtual void ConnectRefused(UdpEndPoint endpoint, IProtocolToken token) { }
        public virtual void Connected(BoltConnection connection) { }
        public virtual void Disconnected(BoltConnection connection) { }

        public virtual void StreamDataStarted(BoltConnection connection, UdpChannelName channel, ulong streamID) { }
        public virtual void StreamDataProgress(BoltConnection connection, UdpChannelName channel, ulong streamID, float progress) { }
        public virtual void StreamDataAborted(BoltConnection connection, UdpChannelName channel, ulong streamID) { }
        public virtual void StreamDataReceived(BoltConnection connection, UdpStreamData data) { }
    }

    /// <summary>Base of the events Bolt generates from the game's assets.</summary>
    public abstract class Event
    {
        /// <summary>True when this process raised the event.</summary>
        public bool FromSelf { get; private set; } = true;

        /// <summary>The connection the event came from; null when this process raised it.</summary>
        public BoltConnection RaisedBy { get; private set; }

        /// <summary>Sends the event: the listeners of this process receive it on the next frame.</summary>
        public void Send()
        {
            if (!BoltRuntime.Running)
            {
                Debug.LogWarning($"Bolt is not running, {GetType().Name} is dropped");
                return;
            }
            BoltRuntime.Later(() =>
            {
                if (BoltRuntime.Running)
                {
                    BoltRuntime.Raise(Dispatch);
                }
            });
        }

        internal abstract void Dispatch(GlobalEventListener listener);
    }
}

namespace Photon.Bolt.Matchmaking
{
    public static class BoltMatchmaking
    {
        private static Map<Guid, UdpSession> _sessions = new Map<Guid, UdpSession>();

        /// <summary>The session this process hosts; null when it hosts none.</summary>
        public static UdpSession CurrentSession { get; private set; }

        /// <summary>The metadata of the current session: the region set on the Photon platform.</summary>
        public static Dictionary<string, object> CurrentMetadata =>
            CurrentSession == null
                ? null
                : new Dictionary<string, object> { { "Region", (BoltRuntime.Platform as UdpKit.Platform.PhotonPlatform)?.Config?.Region?.Code ?? "best" } };

        /// <summary>Makes the session that this server hosts; the listeners hear of it on the next frame.</summary>
        public static void CreateSession(string sessionID, IProtocolToken token = null, string sceneToLoad = null, IProtocolToken sceneToken = null)
        {
            if (!BoltNetwork.IsServer || BoltNetwork.IsSinglePlayer)
            {
                BoltRuntime.Later(() => BoltRuntime.Raise(l => l.SessionCreationFailed(null, UdpSessionError.Error)));
                return;
            }
            var session = new UdpSession(Guid.NewGuid(), sessionID, UdpSessionSource.Photon);
            SetToken(session, token);
            CurrentSession = session;
            _sessions = _sessions.Add(session.Id, session);
            Publish(session);
        }

        /// <summary>Replaces the token of the hosted session.</summary>
        public static void UpdateSession(IProtocolToken token, string hostName = null)
        {
            var session = CurrentSession;
            if (session == null) return;
            if (hostName != null) session.HostName = hostName;
            SetToken(session, token);
            Publish(session);
        }

        /// <summary>This process cannot join a session: only the one it hosts exists, so the join fails on the next frame.</summary>
        public static void JoinSession(UdpSession session, IProtocolToken token = null)
        {
            BoltRuntime.Later(() =>
            {
                BoltRuntime.Raise(l => l.SessionConnectFailed(session, token, UdpSessionError.NotFound));
                BoltRuntime.Raise(l => l.ConnectFailed(UdpEndPoint.Any, token));
            });
        }

        public static void JoinSession(string sessionID, IProtocolToken token = null)
        {
            UdpSession found = null;
            foreach (var pair in _sessions)
            {
                if (pair.Value.HostName == sessionID) found = pair.Value;
            }
            JoinSession(found, token);
        }

        internal static void RaiseSessionList()
        {
            var sessions = _sessions;
            BoltRuntime.Raise(l => l.SessionListUpdated(sessions));
        }

        internal static void Clear()
        {
            CurrentSession = null;
            _sessions = new Map<Guid, UdpSession>();
        }

        private static void SetToken(UdpSession session, IProtocolToken token)
        {
            session.HostObject = token;
            if (token == null)
            {
                session.HostData = null;
                return;
            }
            var packet = UdpPacket.ForWriting();
            token.Write(packet);
            session.HostData = packet.ToArray();
        }

        private static void Publish(UdpSession session)
        {
            BoltRuntime.Later(() =>
            {
                if (CurrentSession != session) return;
                BoltRuntime.Raise(l => l.SessionCreatedOrUpdated(session));
                RaiseSessionList();
            });
        }
    }
}

namespace Photon.Bolt.Utils
{
    public static class BoltUtils
    {
        /// <summary>Reads the host's token back from the session's bytes, as a new object of its type.</summary>
        public static IProtocolToken GetProtocolToken(this UdpSession session)
        {
            if (session?.HostObject == null || session.HostData == null) return null;
            var token = (IProtocolToken)Activator.CreateInstance(session.HostObject.GetType());
            token.Read(new UdpPacket(session.HostData));
            return token;
        }

        public static bool TryGetValue<T>(this Dictionary<string, object> dictionary, string key, out T value)
        {
            if (dictionary != null && dictionary.TryGetValue(key, out var found) && found is T typed)
            {
                value = typed;
                return true;
            }
            value = default;
            return false;
        }
    }
}

namespace Photon.LoadBalancing.EntityTransformationBuffer
{
}
