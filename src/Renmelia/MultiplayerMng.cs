/*
 * Runs the networking side of a Photon Bolt game as one persistent component. It starts Bolt in
 * single-player, server or client form, creates or joins a matchmaking session, and checks each
 * incoming join request against a block list and a hold timer. Start and session results come back
 * through Bolt callbacks, which fire the one pending success or error callback stored by the last
 * ConnectTo or ConnectToSession call. Incoming message events are queued and run strictly in id
 * order from FixedUpdate. FixedUpdate also drains delayed entity destroys and, on a hosting
 * server, refreshes the session token's occupied flag. Static helpers find saved objects by
 * reference id, create networked or local prefabs by name, and keep the session token's stats and
 * flags current, mostly through the single instance set in Awake.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using Prinelix;
using Prinelix.AccountServices;
using Prinelix.Events;
using Prinelix.Serialization;
using Prinelix.Serialization.Json;
using Prinelix.UI;
using Prinelix.Utilities;
using MEC;
using Photon.Bolt;
using Photon.Bolt.Matchmaking;
using Photon.Bolt.Utils;
using UdpKit;
using UdpKit.Platform;
using UdpKit.Platform.Photon;
using UnityEngine;

using Debug = UnityEngine.Debug;
using Rect = UnityEngine.Rect;
using Time = UnityEngine.Time;

namespace Renmelia
{
    public class MultiplayerMng : GlobalEventListener
    {
        public static bool SHOW_UI = false;

        /// <summary>
        /// Single-byte marker a client sends to the server from Connected;
        /// CheckForAvailableEndpoint looks for it as the first byte of data received on any
        /// connection.
        /// </summary>
        private const byte SUCCESSFUL_CONNECTION = 1;
        /// <summary>
        /// Seconds CheckForAvailableEndpoint waits for that marker before it disconnects every
        /// client.
        /// </summary>
        private const float SUCCESSFUL_CONNECTION_TIMEOUT = 5f;

        /// <summary>
        /// Seconds after a client's last recorded request during which IsClientOnWaitTime reports
        /// it as waiting, so ConnectRequest refuses it without showing the prompt.
        /// DestroyMultiplayerEntity also divides by this value to turn a DestroyDelay into seconds.
        /// </summary>
        private const float WAIT_TIME_CONNECTION_REQUEST = 30f;
        /// <summary>
        /// Once a held client's request count goes above this value, UpdateClientOnHold moves that
        /// client onto the block list.
        /// </summary>
        private const int MAX_INGAME_CONNECTION_REQUESTS = 3;

        public enum AuthenticationService
        {
            AUTH_SERVICE_UNKNOWN = -1,
            AUTH_SERVICE_GAMESPARKS = 0,
            AUTH_SERVICE_XBOX_XSTS = 1,
        };

        /// <summary>
        /// Session name used when ConnectToSession gets no id, both for creating a session and for
        /// finding one. It includes the local OS user name, so a client finds a server under this
        /// default only when both machines give the same user name.
        /// </summary>
        public static string DEFAULT_SESSION_ID = $"BlueGold_{Environment.UserName}";

        /// <summary>
        /// The single live component, set in Awake and cleared in OnDestroy; most static members
        /// read it without a null check.
        /// </summary>
        private static MultiplayerMng _instance = null;

        /// <summary>
        /// Parent transform handed to MultiplayerPrefabPool in BoltStartDone. It is also the first
        /// container FindObject searches, and the only one where inactive objects may be included.
        /// </summary>
        [SerializeField] private Transform _receivedEntities = null;

        /// <summary>
        /// Shown to the host when a client asks to join during a game; ConnectRequest gives it the
        /// endpoint and join token so the host's answer can be applied later.
        /// </summary>
        [SerializeField] private PermissionPromptPresenter _permisionPrompt = null;

        private MultiplayerPrefabPool _prefabPool;

        /// <summary>
        /// Passed with every PlayerDisconnectedEvent raised in Disconnected; ConnectTo replaces it
        /// with a fresh instance on each start.
        /// </summary>
        public static DisconnectPayLoad DisconnectPayload = new DisconnectPayLoad();

        // Logger control
        private static HashSet<string> _enabledLogTags = new HashSet<string>()
        {
            "default",
            "messages",
            "attach/detach",
            "create/destroy",
            "zone_sync",
            "world_sync",
        };

        /// <summary>
        /// Sent with JoinSession in SessionListUpdated; Awake fills it with the device id and OS
        /// user name, which the server reads as Id and Name in ConnectRequest.
        /// </summary>
        public static MultiplayerTokens.Join JoinToken;

        //used to reject users while in game
        private static List<string> _blockedClientList = new List<string>();
        /// <summary>
        /// Clients that asked to join during a game, keyed by client id, with their request count
        /// and last request time.
        /// </summary>
        private static Dictionary<string, ClientOnHold> _clientsOnHold = new Dictionary<string, ClientOnHold>();

        /// <summary>
        /// Id of the last client accepted outside a game; Disconnected clears it, and the
        /// parameterless BlockCurrentClientId adds it to the block list.
        /// </summary>
        private static string _connectedClientId = null;

        /// <summary>
        /// Reentry guard for Shutdown.
        /// </summary>
        private static bool _shuttingDown = false;

        /// <summary>
        /// Pairs a container transform with whether FindObject may look at inactive objects under
        /// it.
        /// </summary>
        private struct SearchContainer
        {
            public Transform Container;
            public bool IncludeInactive;

            public SearchContainer(Transform container, bool includeInactive = false)
            {
                Container = container;
                IncludeInactive = includeInactive;
            }
        }

        /// <summary>
        /// Write-only, and it does nothing until BoltStartDone has created the pool.
        /// </summary>
        public static bool IsLocalPrefab
        {
            set
            {
                if (_instance != null && _instance._prefabPool != null)
                {
                    _instance._prefabPool.IsLocal = value;
                }
            }
        }

        /// <summary>
        /// Needs a live instance, unlike ReceivedEntities, which returns null when there is none.
        /// </summary>
        public static bool ReceivedEntitiesActive
        {
            get
            {
                return _instance._receivedEntities.gameObject.activeInHierarchy;
            }
            set
            {
                _instance._receivedEntities.gameObject.SetActive(value);
            }
        }

        public static Transform ReceivedEntities
        {
            get
            {
                return _instance?._receivedEntities;
            }
        }

        public static MultiplayerPrefabPool PrefabPool
        {
            get
            {
                return _instance._prefabPool;
            }
        }

        /// <summary>
        /// Set in Connected: from Game.State on the server, or from the Accept token on a client.
        /// </summary>
        public static GameState ServerGameState { get; set; }

        public static MultiplayerMng Instance
        {
            get
            {
                return _instance;
            }
        }

        // ****************************************************************************
        // ****************************************************************************
        // CONNECT AND DISCONNECT
        // ****************************************************************************
        // ****************************************************************************

        private Dictionary<Type, Listener> _listeners = new Dictionary<Type, Listener>();
        /// <summary>
        /// _listeners holds one combined delegate per event type. This map keys each wrapper made
        /// by AddListener by the caller's typed delegate, so RemoveListener can find the exact
        /// wrapper to subtract.
        /// </summary>
        private Dictionary<Delegate, Listener> _internalListeners =
            new Dictionary<Delegate, Listener>();

        private Dictionary<string, PrefabId> _prefabs = new Dictionary<string, PrefabId>();

        /// <summary>
        /// Received messages waiting to run; UpdateMessages takes them out only in _messageInId
        /// order.
        /// </summary>
        private List<MultiplayerMessage> _messages = new List<MultiplayerMessage>();
        /// <summary>
        /// Both counters are ushort, so incrementing past 65535 wraps to 0.
        /// </summary>
        private ushort _messageOutId = 0;
        private ushort _messageInId = 0;

        /// <summary>
        /// Unscaled time of the last Connected call; the message handlers use it to drop early
        /// messages during the first half second.
        /// </summary>
        private float _connectTime = 0f;

        /// <summary>
        /// Reliable stream channels created in BoltStartBegin; their static getters need a live
        /// instance.
        /// </summary>
        private UdpChannelName _zoneStreamChannel;
        private UdpChannelName _worldStreamChannel;

        public static UdpChannelName ZoneStreamChannel { get { return _instance._zoneStreamChannel; } }
        public static UdpChannelName WorldStreamChannel { get { return _instance._worldStreamChannel; } }

        private static UdpKit.Platform.PhotonPlatformConfig _defaultPhotonPlatformConfig;

        /// <summary>
        /// Built on first use, and rebuilt whenever the cached object is null or destroyed. The
        /// region is the Regions value 0, and both room timeouts are 20 seconds.
        /// </summary>
        public static UdpKit.Platform.PhotonPlatformConfig DefaultPhotonPlatformConfig
        {
            get
            {
                if (BravaNia.IsNullOrDestroyed(_defaultPhotonPlatformConfig))
                {
                    _defaultPhotonPlatformConfig = new UdpKit.Platform.PhotonPlatformConfig()
                    {
                        AppId = "YOUR_PHOTON_APP_ID",
                        Region = UdpKit.Platform.Photon.PhotonRegion.GetRegion(default(UdpKit.Platform.Photon.PhotonRegion.Regions)),
                        RoomCreateTimeout = 20f,
                        RoomJoinTimeout = 20f
                    };
                }

                return _defaultPhotonPlatformConfig;
            }
        }

        /// <summary>
        /// Reports success at once by calling onSuccess when one is given.
        /// </summary>
        public static void AuthenticateUser(Action onSuccess = null, Action onError = null, float timeout = 10)
        {
            if (onSuccess != null)
            {
                onSuccess();
            }
        }

        /// <summary>
        /// Returns the ping of the first entry in BoltNetwork.Connections, or 0 when there is no
        /// connection.
        /// </summary>
        public static float GetRoundTrip()
        {
            foreach (BoltConnection c in BoltNetwork.Connections)
            {
                return c.PingAliased;
            }

            return 0;
        }

        /// <summary>
        /// Same path as ConnectToCloud with region index 0 and no error callback.
        /// </summary>
        public static void ConnectToLocal(Action onSuccess = null)
        {
            ConnectToCloud(cloudRegionIndex: 0, onSuccess);
        }

        /// <summary>
        /// If Bolt is still running, it is shut down at once and the start is retried 3 seconds
        /// later through PrinelixTiming.WaitAnd, because ConnectTo throws while Bolt runs.
        /// cloudRegionIndex is cast straight to the region enum, so it must be a value of that
        /// enum.
        /// </summary>
        public static void ConnectToCloud(int cloudRegionIndex = 0, Action onSuccess = null, Action<string> onError = null)
        {
            Log($"Connect {Game.Mode} Region {(CloudRegion)cloudRegionIndex}", "default", "yellow");

            if (BoltNetwork.IsRunning)
            {
                LogError("Bolt still running - shutting down");
                BoltNetwork.ShutdownImmediate();
                PrinelixTiming.WaitAnd(3f, () => ConnectTo(cloudRegionIndex, onSuccess, onError));
            }
            else
            {
                ConnectTo(cloudRegionIndex, onSuccess, onError);
            }
        }

        /// <summary>
        /// Stores the callbacks that BoltStartDone or BoltStartFailed fire later, then starts Bolt
        /// in the form Game.Mode picks. Modes not listed in the switch start nothing, so their
        /// callbacks stay pending until the next start overwrites them.
        /// </summary>
        private static void ConnectTo(int cloudRegionIndex = 0, Action onSuccess = null, Action<string> onError = null)
        {
            if (BoltNetwork.IsRunning)
            {
                throw new Exception(
                    $"Bolt: Unable to start game mode {Game.Mode.ToString()} IsRunning {BoltNetwork.IsRunning} IsServer {BoltNetwork.IsServer} IsClient {BoltNetwork.IsClient} IsSinglePlayer {BoltNetwork.IsSinglePlayer}");
            }

            Log($"Connect {Game.Mode.ToString()} Region {(CloudRegion)cloudRegionIndex}", "default", "yellow");

            // A fresh payload keeps details from an earlier session out of this session's
            // disconnect events.
            DisconnectPayload = new DisconnectPayLoad();

            // Re-arms Disconnected, which ignores calls while this flag is still set from the last
            // shutdown or host-side disconnect.
            _instance._shutdownDisconnectInProgress = false;

            _instance._onSuccess = onSuccess;
            _instance._onError = onError;

            //Setup the region
            UdpKit.Platform.PhotonPlatformConfig cfg = DefaultPhotonPlatformConfig.Copy();
            cfg.Region = UdpKit.Platform.Photon.PhotonRegion.GetRegion((UdpKit.Platform.Photon.PhotonRegion.Regions)cloudRegionIndex);

            BoltLauncher.SetUdpPlatform(new UdpKit.Platform.PhotonPlatform(cfg));

            BoltConfig cfgCopy = BoltRuntimeSettings.instance.GetConfigCopy();
            // Scenes are not loaded by Bolt. Manual accept mode sends every incoming request to
            // ConnectRequest, which must call Accept or Refuse.
            cfgCopy.disableAutoSceneLoading = true;
            cfgCopy.serverConnectionAcceptMode = BoltConnectionAcceptMode.Manual;

            switch (Game.Mode)
            {
                // Single-player and both coop modes start Bolt in single-player form.
                case GameMode.SinglePlayer:
                case GameMode.TutSinglePlayer:
                case GameMode.CoopWithCreativeMode:
                case GameMode.CoopClassic:
                    BoltLauncher.StartSinglePlayer(cfgCopy);
                    break;
                case GameMode.MultiplayerServer:
                    BoltLauncher.StartServer(cfgCopy);
                    break;
                case GameMode.MultiplayerClient:
                    BoltLauncher.StartClient(cfgCopy);
                    break;
            }
        }

        //called by SK
        public override void BoltStartBegin()
        {
            // Bolt takes over time scale only in multiplayer modes.
            BoltRuntimeSettings.instance.overrideTimeScale = MPExtensions.IsMultiplayer(Game.Mode);

            //QoS and ordering are not in use on streams, at least for now
            _zoneStreamChannel = BoltNetwork.CreateStreamChannel("zone", UdpChannelMode.Reliable, 1);
            _worldStreamChannel = BoltNetwork.CreateStreamChannel("world", UdpChannelMode.Reliable, 1);


            // Must bind tokens in Begin
            MultiplayerTokens.Register();
        }

        //called by SK
        public override void BoltStartDone()
        {
            Log("BoltStartDone", "default", "yellow");
            
            // The pool is rebuilt on every start and parents received entities under
            // _receivedEntities.
            _prefabPool = new MultiplayerPrefabPool(_receivedEntities);
            BoltNetwork.SetPrefabPool(_prefabPool);

            // Non-multiplayer modes have no session step, so local peers are made here;
            // multiplayer modes make them once the session is created or joined.
            if (!Game.Mode.IsMultiplayer())
            {
                PlayerRegistry.CreateLocalPeers();
            }

            // Fires the success callback stored by ConnectTo.
            PostSuccess();
        }

        //called by SK
        public override void BoltStartFailed(UdpConnectionDisconnectReason disconnectReason)
        {
            LogError("BoltStartFailed " + disconnectReason.ToString());
            PostError(disconnectReason.ToString());
        }

        /// <summary>
        /// Outside multiplayer it reports success at once and does nothing else. A server creates
        /// the session now. A client only records the name and joins later, in SessionListUpdated,
        /// once a listed session's token carries that name. Success comes from
        /// SessionCreatedOrUpdated or SessionConnected, and failure from SessionCreationFailed or
        /// SessionConnectFailed. A token passed in is used as is, so its Name, not sessionId, is
        /// what clients match.
        /// </summary>
        public static void ConnectToSession(string sessionId = null, MultiplayerTokens.Session token = null, Action onSuccess = null, Action<string> onError = null)
        {
            if (!Game.Mode.IsMultiplayer())
            {
                onSuccess?.Invoke();
                return;
            }

            sessionId = string.IsNullOrEmpty(sessionId) ? DEFAULT_SESSION_ID : sessionId;
            // The built token is private, advertises UGC, and carries the current cloud region
            // index, which is 0 when Bolt has no region metadata.
            token = token ?? new MultiplayerTokens.Session()
            {
                SessionId = sessionId,
                RegionIndex = GetCloudRegionIndex(),
                Name = sessionId,
                IsPrivate = true,
                HasUgc = true,
            };

            _instance._onSuccess = onSuccess;
            _instance._onError = onError;

            if (Game.Mode.IsServer())
            {
                // The token goes up with the session, and clients match its Name.
                BoltMatchmaking.CreateSession(sessionId, token);
            }
            else
            {
                _instance._sessionToJoin = sessionId;
            }
        }

        //called by SK
        public override void SessionCreatedOrUpdated(UdpSession session)
        {
            Log("Server connected to " + session.HostName, "default", "yellow");

            // Peers exist by the time the success callback runs.
            PlayerRegistry.CreateLocalPeers();

            PostSuccess();
        }

        //called by SK
        public override void SessionCreationFailed(UdpSession session, UdpSessionError errorReason)
        {
            LogError("SessionCreationFailed");

            PostError(errorReason.ToString());
        }

        /// <summary>
        /// Checks the recorded session name on each update. The name is cleared on the first match,
        /// so JoinSession runs once per ConnectToSession call. Sessions without a token are
        /// skipped.
        /// </summary>
        public override void SessionListUpdated(Map<Guid, UdpSession> sessionList)
        {
            Log($"SessionListUpdated {sessionList?.Count ?? 0}");

            if (!string.IsNullOrEmpty(_sessionToJoin))
            {
                foreach (KeyValuePair<Guid, UdpSession> s in sessionList)
                {
                    MultiplayerTokens.Session token = s.Value.GetToken();

                    if (token != null && _sessionToJoin.Equals(token.Name))
                    {
                        // Joins by the recorded name, using the join token set in Awake.
                        BoltMatchmaking.JoinSession(_sessionToJoin, JoinToken);
                        _sessionToJoin = null;
                        break;
                    }
                }
            }
        }

        //called by SK
        public override void SessionConnected(UdpSession session, IProtocolToken token)
        {
            Log("SessionConnected", "default", "yellow");

            PlayerRegistry.CreateLocalPeers();

            PostSuccess();
        }

        //called by SK
        public override void SessionConnectFailed(UdpSession session, IProtocolToken token, UdpSessionError errorReason)
        {
            LogError("SessionConnectFailed");

            PostError(errorReason.ToString());
        }

        //Called when the Host commits Join
        public static void BlockCurrentClientId()
        {
            // Adds the client last accepted outside a game to the block list. It does nothing when
            // no client is recorded, and each id is listed only once.
            if (!String.IsNullOrEmpty(_connectedClientId))
            {
                if (!_blockedClientList.Contains(_connectedClientId))
                {
                    _blockedClientList.Add(_connectedClientId);
                }
            }
        }

        /// <summary>
        /// Blocks a given id; empty ids and ids already listed are ignored. The list is static, so
        /// it stays in force across sessions until ClearBlockedClientList.
        /// </summary>
        public static void BlockCurrentClientId(string requestClientId)
        {
            if (!String.IsNullOrEmpty(requestClientId))
            {
                if (!_blockedClientList.Contains(requestClientId))
                {
                    _blockedClientList.Add(requestClientId);
                }
            }
        }

        public static void ClearBlockedClientList()
        {
            _blockedClientList.Clear();
        }

        /// <summary>
        /// Only the server watches; the client's part is the marker it sends in Connected.
        /// </summary>
        public static void ListenForSuccesfulClientConnection()
        {
            if (BoltNetwork.IsServer)
            {
                Prinelix.PrinelixTiming.RunCoroutine(CheckForAvailableEndpoint());
            }
        }

        /// <summary>
        /// Checks every frame, for at most SUCCESSFUL_CONNECTION_TIMEOUT seconds, whether any
        /// connection has delivered data whose first byte is the marker. Example: started at 10.0 s
        /// with no marker by 15.1 s, the loop breaks with shouldEndConnection set and every client
        /// is disconnected. A marker arriving at 12 s ends the wait and only logs.
        /// </summary>
        private static IEnumerator<float> CheckForAvailableEndpoint()
        {
            bool isWaitingForConfirmation = true;
            bool hasValidEndpoint = false;
            bool shouldEndConnection = false;

            float startTime = Time.time;

            while (isWaitingForConfirmation)
            {
                if (Time.time - startTime > SUCCESSFUL_CONNECTION_TIMEOUT)
                {
                    shouldEndConnection = true;
                    break;
                }

                foreach (BoltConnection c in BoltNetwork.Connections)
                {
                    byte[] received = null;
                    c.ReceiveData(out received);

                    // Only the first byte is compared.
                    if (received != null && received[0] == SUCCESSFUL_CONNECTION)
                    {
                        isWaitingForConfirmation = false;
                        hasValidEndpoint = true;
                        break;
                    }
                }
                yield return Timing.WaitForOneFrame;
            }
            //check verification

            if (!hasValidEndpoint && shouldEndConnection)
            {
                LogError("client invalid for connection, disconnecting clients");

                foreach (BoltConnection c in BoltNetwork.Clients)
                {
                    c.Disconnect();
                }
            }
            else
            {
                Log("client succesfully verified");
            }


            yield break;
        }

        private bool _shutdownDisconnectInProgress;

        //called by SK
        public override void ConnectRequest(UdpEndPoint endpoint, IProtocolToken joinToken)
        {
            Log("ConnectRequest " + joinToken.ToStringSafe());

            // Only a server decides; a client ignores requests. During a game, the host prompt is
            // shown when the session is joinable and the client is neither blocked nor on wait
            // time. The prompt answers later; every other request is refused, and an open prompt
            // is hidden. Outside a game, a client is accepted at once, with the current game state
            // in the Accept token, unless the session is missing or not joinable or the client is
            // blocked.
            if (Game.Mode.IsServer())
            {
                MultiplayerTokens.Session armsToken = BoltMatchmaking.CurrentSession.GetToken();
                // Requires the request's token to be a MultiplayerTokens.Join; the casts throw for
                // any other type.
                string clientId = ((MultiplayerTokens.Join)joinToken).Id;
                string clientName = ((MultiplayerTokens.Join)joinToken).Name;

                if (Game.State.IsGame())
                {
                    if (armsToken == null ||
                        !armsToken.IsJoinable() ||
                        _blockedClientList.Contains(clientId) ||
                        IsClientOnWaitTime(clientId))
                    {
                        if (_permisionPrompt.gameObject.activeSelf)
                        {
                            _permisionPrompt.Hide();
                        }

                        BoltNetwork.Refuse(endpoint);
                    }
                    else
                    {
                        _permisionPrompt.endpoint = endpoint;
                        _permisionPrompt.joinToken = joinToken;
                        _permisionPrompt.Show(clientName, clientId);
                    }
                }
                else
                {
                    //blocked clients get refused- non blocked clients get accepted
                    if (armsToken == null ||
                        !armsToken.IsJoinable() ||
                        _blockedClientList.Contains(clientId))
                    {
                        BoltNetwork.Refuse(endpoint);
                    }
                    else
                    {
                        // Remembered so the parameterless BlockCurrentClientId can block this
                        // client later.
                        _connectedClientId = clientId;

                        BoltNetwork.Accept(endpoint, new MultiplayerTokens.Accept() { ServerGameState = Game.State });
                    }
                }
            }
        }

        /// <summary>
        /// Counts in-game join requests per client. For a known id, the count goes up and the time
        /// is refreshed; once the count passes MAX_INGAME_CONNECTION_REQUESTS (3), the client is
        /// blocked and dropped from the hold list. An unknown id gets a new entry, and empty ids
        /// are ignored.
        /// </summary>
        public static void UpdateClientOnHold(string requestClientId)
        {
            if (String.IsNullOrEmpty(requestClientId))
            {
                return;
            }

            ClientOnHold onHoldClient;
            //if client exists at wait time- update rqeuest info, if client has too many request block it,
            //if it doesnt exist crate a new on hold client with initial info

            if (_clientsOnHold.TryGetValue(requestClientId, out onHoldClient))
            {
                onHoldClient.Requests = onHoldClient.Requests + 1;
                onHoldClient.LastRequestTime = Time.unscaledTime;
                // The changed value is stored back so the dictionary holds the new count and time.
                _clientsOnHold[requestClientId] = onHoldClient;

                if (onHoldClient.Requests > MAX_INGAME_CONNECTION_REQUESTS)
                {
                    BlockCurrentClientId(requestClientId);
                    RemoveClientOnHold(requestClientId);
                }
            }
            else
            {
                ClientOnHold newHoldClient = new ClientOnHold(requestClientId);
                _clientsOnHold.Add(requestClientId, newHoldClient);
            }
        }

        public static void RemoveClientOnHold(string requestClientId)
        {
            if (String.IsNullOrEmpty(requestClientId))
            {
                return;
            }

            if (_clientsOnHold.ContainsKey(requestClientId))
            {
                _clientsOnHold.Remove(requestClientId);
            }
        }

        /// <summary>
        /// True only while fewer than WAIT_TIME_CONNECTION_REQUEST seconds of unscaled time have
        /// passed since the client's last recorded request. Example: a last request at 100 s gives
        /// true at 129 s and false at 130 s. Unknown or empty ids give false.
        /// </summary>
        public static bool IsClientOnWaitTime(string requestClientId)
        {
            ///checks if the client is on wait time by seein their last request time
            ///
            if (String.IsNullOrEmpty(requestClientId))
            {
                return false;
            }

            ClientOnHold onHoldClient;
            if (_clientsOnHold.TryGetValue(requestClientId, out onHoldClient))
            {
                if (Time.unscaledTime - onHoldClient.LastRequestTime < WAIT_TIME_CONNECTION_REQUEST)
                {
                    return true;
                }
            }

            return false;
        }

        //called by SK
        public override void Connected(BoltConnection connection)
        {
            Log("Connected", "default", "yellow");

            // Message ids start from zero on each new connection, and anything still queued from
            // an earlier link is dropped.
            _messageInId = 0;
            _messageOutId = 0;
            _messages.Clear();
            _connectTime = Time.unscaledTime;

            // A client must receive an Accept token; without one it drops the link before
            // ServerGameState is touched.
            var token = connection.AcceptToken as MultiplayerTokens.Accept;
            if (BoltNetwork.IsClient && token == null)
            {
                LogError("Disconnected due to bad token");
                connection.Disconnect();
                return;
            }

            ServerGameState = (BoltNetwork.IsServer)
                ? (GameState)Game.State
                : token.ServerGameState;

            Log($"ServerGameState {ServerGameState}");

            // Sends the marker that the server's CheckForAvailableEndpoint waits for.
            if (!BoltNetwork.IsServer)
            {
                BoltNetwork.Server.SendData(new byte[] { SUCCESSFUL_CONNECTION });
            }

            // The event id is the other side's peer id: 1 on the server, where a client joined,
            // and 0 on a client, where the host is.
            EventManager.RaiseEvent(new PlayerConnectedEvent((BoltNetwork.IsServer)
                ? 1
                : 0));

            if (BoltNetwork.IsServer)
            {
                UpdateSessionToken_IsOccupied(true);
            }
        }

        //called by SK
        public override void Disconnected(BoltConnection connection)
        {
            // Ignored while a shutdown or host-side disconnect is already in progress; ConnectTo
            // clears the flag.
            if (_shutdownDisconnectInProgress)
            {
                return;
            }

            Log("Disconnected", "default", "yellow");

            _messageInId = 0;
            _messageOutId = 0;
            _messages.Clear();
            _connectTime = 0f;
            _connectedClientId = null;

            // The id is 1 only on a server with a real connection, meaning its client left. It is
            // 0 on a client, or on the server when BoltShutdownBegin passes null. Example: a host
            // shutting down calls Disconnected(null), gets 0, sets the flag, and later
            // per-connection calls are then ignored.
            int clientId = (BoltNetwork.IsServer && connection != null) ? 1 : 0;

            _shutdownDisconnectInProgress = clientId == 0 || (BoltNetwork.IsClient && clientId == 1);

            // Every other disconnect is handled by Peer
            EventManager.RaiseEvent(new PlayerDisconnectedEvent(clientId, DisconnectPayload));

            // When a client leaves a running or paused game, UpdateToken reworks the token;
            // otherwise the session is only marked unoccupied.
            if (BoltNetwork.IsServer && clientId == 1)
            {
                //disconnection in game
                if (Game.State == GameState.GAME || Game.State == GameState.PAUSED)
                {
                    UpdateToken();
                }
                else
                {
                    UpdateSessionToken_IsOccupied(false);
                }
            }
        }

        // ****************************************************************************
        // ****************************************************************************
        // SESSION
        // ****************************************************************************
        // ****************************************************************************

        private void UpdateToken()
        {
            // Marks the session unoccupied. It sets busy when the local player stands in a mission
            // zone other than the end-game zone; in any other zone, a busy flag is cleared. The
            // token is then published. Any failure, such as a missing session or player, is only
            // logged.
            try
            {
                MultiplayerTokens.Session session = BoltMatchmaking.CurrentSession.GetToken();

                session.IsOccupied = false;

                Zone zone = StrandedWorld.GetZone(PlayerRegistry.LocalPlayer.transform.position);

                if (zone.Biome == Zone.BiomeType.MISSION && !zone.Equals(Singleton<StrandedWorld>.Instance.FindEndGameZone()))
                {
                    session.IsBusy = true;
                }
                else if ((GetSessionToken()).IsBusy)
                {
                    session.IsBusy = false;
                }

                BoltMatchmaking.UpdateSession(session);
            }
            catch (Exception exc)
            {
                LogError("Error updating session token " + exc.Message);
            }
        }

        //called by SK
        public override void BoltShutdownBegin(AddCallback registerDoneCallback, UdpConnectionDisconnectReason disconnectReason)
        {
            Log($"BoltShutdownBegin {disconnectReason} isRunning {BoltNetwork.IsRunning}");

            // Treats a shutdown while Bolt runs as a host-side disconnect: Disconnected(null)
            // raises PlayerDisconnectedEvent for peer 0 and sets the guard flag.
            if (!BoltNetwork.IsRunning)
            {
                return;
            }

            Disconnected(null);
        }

        public static void Shutdown()
        {
            //Avoid shutting down twice (prevents a crash in case the user goes to main menu while turning off - happens if he manually remove the controller)
            if (BoltNetwork.IsRunning && !_shuttingDown)
            {
                _shuttingDown = true;

                // Players are cleared before Bolt stops. Errors from the shutdown are swallowed,
                // so the guard is always reset.
                PlayerRegistry.Clear();

                try
                {
                    BoltNetwork.ShutdownImmediate();
                }
                catch (Exception)
                {
                }

                _shuttingDown = false;
            }
        }

        //called by SK
        public override bool PersistBetweenStartupAndShutdown()
        {
            return true;
        }

        /// <summary>
        /// One pending pair of callbacks for the current start or session step; whichever of
        /// PostSuccess or PostError runs first clears both.
        /// </summary>
        private System.Action _onSuccess;
        private System.Action<string> _onError;
        private string _sessionToJoin;

        /// <summary>
        /// Both fields are cleared before the call, so the callback may start a new connect step
        /// and store new callbacks without them being wiped.
        /// </summary>
        private void PostSuccess()
        {
            System.Action onSuccess = _onSuccess;
            _onSuccess = null;
            _onError = null;
            if (onSuccess != null)
                onSuccess();
        }

        private void PostError(string reason)
        {
            System.Action<string> onError = _onError;
            _onSuccess = null;
            _onError = null;
            if (onError != null)
                onError(reason);
        }

        /// <summary>
        /// Polls FindObject every retryPeriod seconds of real time until the object appears or
        /// Peer.DEFAULT_TIMEOUT passes. On success, onSuccess receives the object; on timeout,
        /// onTimeout runs and the local peer disconnects with the given detail. Example: with
        /// retryPeriod 0.5, an object that appears 1.2 s in is found on the poll at about 1.5 s.
        /// Must run as an MEC coroutine.
        /// </summary>
        public static IEnumerator<float> FindObject_Sequence<T>(DisconnectDetail disconnectDetail, MiniGuid referenceId, Action<T> onSuccess, Action onTimeout = null, float retryPeriod = 0.5f) where T : ISaveableReference
        {
            T entity = default(T);

            float startTime = Time.unscaledTime;

            while (BravaNia.IsNullOrDestroyed(entity))
            {
                if (Time.unscaledTime > startTime + Peer.DEFAULT_TIMEOUT)
                {
                    break;
                }
                else
                {
                    entity = MultiplayerMng.FindObject<T>(referenceId);

                    if (BravaNia.IsNullOrDestroyed(entity))
                    {
                        yield return Timing.WaitForSeconds(retryPeriod);
                    }
                }
            }

            if (!BravaNia.IsNullOrDestroyed(entity))
            {
                onSuccess?.Invoke(entity);
            }
            else
            {
                onTimeout?.Invoke();
                PlayerRegistry.LocalPeer.ReplicatedDisconnect(disconnectDetail, null, false);
            }
        }

        // ****************************************************************************
        // ****************************************************************************
        // UTILITIES
        // ****************************************************************************
        // ****************************************************************************

        public static int GetLocalPeerId()
        {
            // The host is peer 0 and a client is peer 1.
            return (Game.Mode.IsServer()) ? 0 : 1;
        }

        /// <summary>
        /// 1 when the client side owns the entity, 0 when the host owns it. A server that owns it
        /// gives 0, a server that does not gives 1, a client that owns it gives 1, and a client
        /// that does not gives 0.
        /// </summary>
        public static int GetEntityId(BoltEntity entity)
        {
            return (BoltNetwork.IsServer != entity.IsOwner) ? 1 : 0;
        }

        /// <summary>
        /// Reads the Region entry of the current matchmaking metadata and returns it upper-cased.
        /// It returns NONE when Bolt is stopped, when the entry is missing or empty, or when
        /// reading throws.
        /// </summary>
        public static string GetCloudRegion()
        {
            string region = "NONE";

            if (!BoltNetwork.IsRunning)
            {
                return region;
            }

            try
            {
                Dictionary<string, object> metadata = BoltMatchmaking.CurrentMetadata;
                if (metadata != null)
                    BoltUtils.TryGetValue(metadata, "Region", out region);
            }
            catch (Exception)
            {
            }

            return (string.IsNullOrEmpty(region)) ? "NONE" : region.ToUpper();
        }

        //gets the index for the current region on the bolt cloud region list
        public static int GetCloudRegionIndex()
        {
            // Compares the lower-cased region with each id in photonCloudRegionsId; no match,
            // including NONE, gives 0. Example: metadata region eu becomes EU, then eu again, and
            // the index of eu in that list is returned.
            int region = 0;
            string currentRegion = GetCloudRegion();
            for (int i = 0; i < BoltRuntimeSettings.photonCloudRegions.Length; i++)
            {
                if (BoltRuntimeSettings.photonCloudRegionsId[i].Equals(currentRegion.ToLower()))
                {
                    region = i;
                    break;
                }
            }

            return region;
        }

        /// <summary>
        /// Yields containers in search order. First come received entities, with inactive objects
        /// allowed. Then come zones still loading, except the dynamic save container, then every
        /// other zone, and last the dynamic container. Yields nothing when there is no instance.
        /// </summary>
        private static IEnumerator<SearchContainer> AllSearchContainers()
        {
            if (BravaNia.IsNullOrDestroyed(_instance))
            {
                yield break;
            }

            yield return new SearchContainer(_instance._receivedEntities, true);

            if (BravaNia.IsValid(LevelLoader.Instance))
            {
                //search loading zones
                foreach (Zone z in LevelLoader.Instance.LoadingZones)
                {
                    if (Singleton<StrandedWorld>.Instance.SaveDynamicContainer != z.SaveContainer)
                        yield return new SearchContainer(z.SaveContainer);
                }
            }

            //search sleeping zones
            foreach (Zone z in Singleton<StrandedWorld>.Instance.Zones)
            {
                if (!BravaNia.IsValid(LevelLoader.Instance) || !LevelLoader.Instance.LoadingZones.Contains(z))
                    yield return new SearchContainer(z.SaveContainer);
            }

            //search the world
            yield return new SearchContainer(Singleton<StrandedWorld>.Instance.SaveDynamicContainer);
        }

        /// <summary>
        /// Returns the first match in that order. It returns default when the id is default, no
        /// instance exists, nothing matches, or the search throws (which is logged).
        /// includeInactive takes effect only in the received-entities container.
        /// </summary>
        public static T FindObject<T>(MiniGuid referenceId, bool includeInactive = false) where T : ISaveableReference

        {
            try
            {
                if (referenceId.IsDefault() || BravaNia.IsNullOrDestroyed(_instance))
                {
                    return default(T);
                }

                //search
                IEnumerator<SearchContainer> e = AllSearchContainers();
                while (e.MoveNext())
                {
                    T entity = ZoneUtilities.FindObject<T>(e.Current.Container, referenceId, includeInactive && e.Current.IncludeInactive);
                    if (entity != null)
                    {
                        return entity;
                    }
                }
            }
            catch (Exception e)
            {
                LogError($"Error while finding entity {referenceId} includeInactive {includeInactive}: {e.Message}\n{e.StackTrace}");
            }

            return default(T);
        }

        /// <summary>
        /// Looks up a Bolt entity by network id and returns its T component; returns default when
        /// no entity exists or the lookup throws.
        /// </summary>
        public static T FindObject<T>(ulong networkId) where T : ISaveableReference

        {
            try
            {
                var entity = BoltNetwork.FindEntity(new NetworkId(networkId));
                if (null == entity)
                {
                    return default(T);
                }

                return entity.GetComponent<T>();
            }
            catch (Exception e)
            {
                LogError($"Error while finding entity {networkId}: {e.Message}\n{e.StackTrace}");

                return default(T);
            }
        }

        //called by SK
        public void RegisterPrefabs()
        {
            //prepare all Prefabs
            FieldInfo[] fields = typeof(BoltPrefabs).GetFields(BindingFlags.Public | BindingFlags.Static);
            // Each public static field of BoltPrefabs is read as a PrefabId keyed by the field's
            // name; these keys are what GetBoltPrefabName results must match.
            for (int i = 0; i < fields.Length; i++)
            {
                _prefabs[fields[i].Name] = (PrefabId)fields[i].GetValue(null);
            }

            Log($"Multiplayer prefabs {fields.Length}");

            Prefabs.LinkMPPrefabs();
        }

        //called by PrefabPool
        public static string GetBoltPrefabName(string prefabPath)
        {
            // Example: Prefabs/Palm Tree-Small becomes Palm Tree-Small, then Palm, Tree and Small,
            // then Palm_Tree_Small. Only the directory part is dropped, so a file extension would
            // be kept.
            return Path.GetFileName(prefabPath).Split(new char[] { ' ', '-' }).RemoveEmpty().Join("_");
        }

        /// <summary>
        /// Always outputs the derived name; returns true only when an instance exists and that name
        /// is registered.
        /// </summary>
        public static bool TryGetPrefabName(string prefabPath, out string multiplayerPrefabName)
        {
            multiplayerPrefabName = GetBoltPrefabName(prefabPath);
            return (_instance?._prefabs.TryGetValue(multiplayerPrefabName, out _)).GetValueOrDefault();
        }

        /// <summary>
        /// Creates a networked entity through Bolt and returns its T component, which is null when
        /// the prefab has none.
        /// </summary>
        public static T Instantiate<T>(PrefabId multiplayerPrefab,
            IProtocolToken token = null)
            where T : MonoBehaviour
        {
            BoltEntity ent = BoltNetwork.Instantiate(multiplayerPrefab, token);
            return ent.GetComponent<T>();
        }

        // callable from World.RestoreSync, OnContainerLoaded_RestorePlayerTransforms and ZoneGameClient
        public static T Instantiate<T>(string prefabPath, MiniGuid referenceId) where T : SaveablePrefab

        {
            // Empty paths give default. A registered Bolt name makes a networked entity that
            // carries referenceId in its token; otherwise the asset is loaded from Resources and
            // created locally.
            if (string.IsNullOrEmpty(prefabPath))
            {
                return default(T);
            }

            //Check if we can use the multiplayer bolt prefab pool
            PrefabId multiplayerPrefab;
            string boltPrefabName = GetBoltPrefabName(prefabPath);
            // Uses _instance without a check, so an instance must exist.
            T newEntity = _instance._prefabs.TryGetValue(boltPrefabName, out multiplayerPrefab)
                ? MultiplayerMng.Instantiate<T>(multiplayerPrefab, new MultiplayerTokens.SaveablePrefab(referenceId))
                : GameObject.Instantiate(Resources.Load<T>(prefabPath));

            // Set on both paths after creation, so local prefabs get the id too.
            newEntity.ReferenceId = referenceId;

            return newEntity;
        }

        public static T Instantiate<T>(uint prefabId, MiniGuid referenceId, Transform parent = null) where T : SaveablePrefab

        {
            T t = default(T);

            string boltPrefabName;
            // Uses the mapping in Prefabs from numeric id to Bolt name. Without an instance or a
            // mapping, it falls back to a local prefab created under parent.
            if (!BravaNia.IsNullOrDestroyed(_instance) && Prefabs.TryGetMultiplayerPrefabName(prefabId, out boltPrefabName))
            {
                Log($"Instantiate Bolt Pref for {prefabId} -> {_instance._prefabs[boltPrefabName].Value}", "create/destroy", "yellow");
                t = Instantiate<T>(_instance._prefabs[boltPrefabName], new MultiplayerTokens.SaveablePrefab(referenceId));
                // Networked entities are parented after creation; the local path receives parent
                // at creation.
                t.gameObject.transform.parent = parent;
            }
            else
            {
                t = (T)Prefabs.CreatePrefabFromId(prefabId, parent);
            }

            t.ReferenceId = referenceId;

            return t;
        }

        public static T Instantiate<T>(uint prefabId, Vector3 position, Quaternion rotation, MiniGuid referenceId, Transform parent = null) where T : SaveablePrefab

        {
            // Creates the object without a parent, places it in world space, then parents it.
            // Unity's parent setter keeps world position, so the given position and rotation still
            // hold.
            T t = Instantiate<T>((uint)prefabId, referenceId);
            t.transform.position = position;
            t.transform.rotation = rotation;
            t.gameObject.transform.parent = parent;
            return t;
        }

        /// <summary>
        /// A pending destroy: the object plus the unscaled time from which it may be destroyed.
        /// </summary>
        private struct BoltDestroyCommand
        {
            private GameObject _gameObject;
            private float _destroyTime;

            public BoltDestroyCommand(GameObject gameObject, float destroyTime)
            {
                Log($"Schedule {gameObject} for destruction", "create/destroy", "magenta");
                _gameObject = gameObject;
                _destroyTime = destroyTime;
            }

            /// <summary>
            /// Does nothing before the due time unless forced. When due, onDestroy runs first; the
            /// object is then destroyed through Bolt if still valid, with errors logged instead of
            /// thrown.
            /// </summary>
            public void Destroy(float time, System.Action onDestroy = null, bool force = false)
            {
                if (time >= _destroyTime || force)
                {
                    Log($"Destroying " + _gameObject.ToStringSafe(), "create/destroy", "magenta");
                    onDestroy?.Invoke();
                    if (_gameObject.IsValid())
                    {
                        try
                        {
                            BoltNetwork.Destroy(_gameObject);
                        }
                        catch (Exception e)
                        {
                            LogError("Error while delay destroying multiplayer game object: " + e.Message + "\n" + e.StackTrace);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Pending delayed destroys, drained from FixedUpdate and forced in OnDestroy.
        /// </summary>
        private static List<BoltDestroyCommand> _destroyCommands = new List<BoltDestroyCommand>();

        /// <summary>
        /// In multiplayer, any delay other than NOW deactivates the object at once and queues it.
        /// The due time is now plus the delay's integer value divided by
        /// WAIT_TIME_CONNECTION_REQUEST, so a value of 15 means half a second. Outside multiplayer,
        /// or with NOW, the object is destroyed through Bolt immediately. Objects already destroyed
        /// are only logged.
        /// </summary>
        public static void DestroyMultiplayerEntity(GameObject gameObject, DestroyDelay destroyDelay = DestroyDelay.SAFE)
        {
            if (gameObject.IsNullOrDestroyed())
            {
                Log($"Destroying {gameObject} - redundant destroy", "create/destroy", "magenta");
                return;
            }

            if (Game.Mode.IsMultiplayer() && destroyDelay != DestroyDelay.NOW)
            {
                _destroyCommands.Add(new BoltDestroyCommand(gameObject, Time.unscaledTime + ((int)destroyDelay / WAIT_TIME_CONNECTION_REQUEST)));
                gameObject.SetActive(false);
            }
            else
            {
                Log($"Destroying {gameObject} -  no delay", "create/destroy", "magenta");
                try
                {
                    BoltNetwork.Destroy(gameObject);
                }
                catch (Exception e)
                {
                    LogError("Error while destroying multiplayer game object: " + e.Message + "\n" + e.StackTrace);
                }
            }
        }

        /// <summary>
        /// The owner destroys a networked entity through DestroyMultiplayerEntity, while other
        /// peers only hide their copy. Non-network objects are destroyed locally with no delay.
        /// </summary>
        public static void Destroy(SaveablePrefab saveablePrefab, DestroyDelay destroyDelay = DestroyDelay.SAFE)
        {
            if (saveablePrefab.IsNullOrDestroyed())
            {
                return;
            }

            if (saveablePrefab.IsMultiplayerEntity)
            {
                if (saveablePrefab.IsOwner)
                {
                    DestroyMultiplayerEntity(saveablePrefab.gameObject, destroyDelay);
                }
                else
                {
                    saveablePrefab.gameObject.SetActive(false);
                }
            }
            else
            {
                saveablePrefab.gameObject.Destroy();
            }

        }

        private void UpdateDestroyCommands()
        {
            int count = _destroyCommands.Count;
            float time = Time.unscaledTime;
            // Walks backwards so removing entry i from the callback does not shift entries still
            // to be visited. The callback runs synchronously inside Destroy, so the captured i is
            // still the current index.
            for (int i = count - 1; i >= 0; --i)
            {
                var command = _destroyCommands[i];
                command.Destroy(time, () => _destroyCommands.RemoveAt(i));
            }
        }

        /// <summary>
        /// Order of each fixed step: due destroys, then queued messages, then the occupied flag on
        /// a hosting server.
        /// </summary>
        private void FixedUpdate()
        {
            UpdateDestroyCommands();
            UpdateMessages();

            if (BoltNetwork.IsServer && !BoltNetwork.IsSinglePlayer)
            {
                UpdateSessionOccupied();
            }
        }

        private float _sessionOccupiedLastUpdateTime;

        /// <summary>
        /// At most once every 3 seconds, sets the session as occupied exactly when two players are
        /// registered, and updates the token only if the flag changed. Example: a client leaves,
        /// the count drops to 1, and within about 3 s the token shows unoccupied. Nothing happens
        /// when there are no players.
        /// </summary>
        private void UpdateSessionOccupied()
        {
            var players = Prinelix.PlayerRegistry.AllPlayers;
            if (players.Count == 0)
            {
                return;
            }
            if (Mathf.Abs(Time.unscaledTime - _sessionOccupiedLastUpdateTime) > 3f)
            {
                bool isOccupied = players.Count == 2;
                if (isOccupied != GetSessionToken().IsOccupied)
                {
                    UpdateSessionToken_IsOccupied(isOccupied);
                }
                _sessionOccupiedLastUpdateTime = Time.unscaledTime;
            }
        }

        /// <summary>
        /// Wraps the typed listener in an untyped one that casts the event to T, adds it to the
        /// per-type delegate chain, and keeps the wrapper so it can be removed. Adding the same
        /// delegate twice only logs an error. Needs a live instance.
        /// </summary>
        public static void AddListener<T>(Listener<T> listener) where T : Event
        {
            Listener value;
            if (_instance._internalListeners.TryGetValue(listener, out value))
            {
                LogError("Listener for " + typeof(T).Name + " already added");
                return;
            }

            value = e => { listener((T)e); };
            _instance._internalListeners[listener] = value;

            var t = typeof(T);
            Listener oldListener;
            _instance._listeners.TryGetValue(t, out oldListener);
            oldListener += value;

            _instance._listeners[t] = oldListener;
        }

        /// <summary>
        /// Subtracts the stored wrapper from its type's chain; unknown delegates and a missing
        /// instance are ignored. The chain may be left null, which OnGlobalEventReceived_Core
        /// checks for.
        /// </summary>
        public static void RemoveListener<T>(Listener<T> listener) where T : Event
        {
            if (_instance.IsNullOrDestroyed())
            {
                return;
            }

            var t = typeof(T);
            Listener value;
            Listener oldListener;
            if (_instance._internalListeners.TryGetValue(listener, out value) && _instance._listeners.TryGetValue(t, out oldListener))
            {
                oldListener -= value;

                _instance._listeners[t] = oldListener;

                _instance._internalListeners.Remove(listener);
            }
        }

        /// <summary>
        /// Untyped form kept in _listeners, so one dictionary can hold chains for every event type.
        /// </summary>
        private delegate void Listener(Event evnt);
        public delegate void Listener<T>(T evnt) where T : Event;

        /// <summary>
        /// Sends the change as a Bolt global event carrying both states as ints.
        /// </summary>
        public static void SendGameStateChangeGlobalEvent(GameState fromState, GameState toState)
        {
            var evnt = GameStateChangeGlobalEvent.Create();
            evnt.FromState = (int)fromState;
            evnt.ToState = (int)toState;

            SendGlobalEvent_Core(evnt);
        }

        /// <summary>
        /// Passes the event to the listeners registered for GameStateChangeGlobalEvent.
        /// </summary>
        public override void OnEvent(GameStateChangeGlobalEvent evnt)
        {
            OnGlobalEventReceived_Core(evnt);
        }

        /// <summary>
        /// Returns the current id and then advances it, so the first message after Connected gets
        /// 0.
        /// </summary>
        public static ushort GetMessageOutId()
        {
            return _instance._messageOutId++;
        }

        /// <summary>
        /// Uses up one outgoing id without sending a message; the incoming counterpart is
        /// MessageSyncFenceConsume.
        /// </summary>
        public static void MessageSyncFenceAllocate()
        {
            Log($"Allocate {_instance._messageOutId} - Sync Fence", "messages", "yellow");
            _instance._messageOutId += 1;
        }

        /// <summary>
        /// Moves the incoming cursor past one id that has no message to run, so UpdateMessages then
        /// waits for the next id.
        /// </summary>
        public static void MessageSyncFenceConsume()
        {
            Log($"Consume {(_instance._messageInId)} - Sync Fence", "messages", "yellow");
            _instance._messageInId += 1;
        }

        /// <summary>
        /// Own events are skipped. Each message is stamped with its arrival time and the sender's
        /// ping, then queued for UpdateMessages.
        /// </summary>
        public override void OnEvent(MessageGlobalEvent evnt)
        {
            if (evnt.FromSelf)
            {
                return;
            }

            var message = ((MultiplayerTokens.MessageEnvelope)evnt.Envelope).Get<MultiplayerMessage>();
            message.ReceivedTime = Time.unscaledTime;
            message.Ping = (evnt.RaisedBy == null) ? 0f : evnt.RaisedBy.PingAliased;

            // On a client, within half a second of Connected, messages with an id above 50 are
            // dropped as sent before this connection. Example: connected at 20.0 s, id 70 arriving
            // at 20.3 s is dropped, while id 3 at that time, or id 70 at 20.6 s, is queued.
            if (BoltNetwork.IsClient && Mathf.Abs(Time.unscaledTime - _connectTime) < 0.5f && message.Id > 50)
            {
                //this is default messages ID 0-50 since Hosts connect first theyll time their messages prior to the client connecting
                //which causes messages from host to be received prior the client actually connecting. we should find a way to order this times
                Log($"Reject message {message.GetType().Name} with ID {(message.Id)} as it looks as a message posted before the connection was made");
            }
            else
            {
                Log($"Received message {message.GetType().Name} with index {message.Id}");

                _messages.Add(message);
            }
        }

        /// <summary>
        /// Same flow for messages carried by an entity. The transport entity is attached before
        /// queuing, and the message must also be a MultiplayerMessage or the cast throws.
        /// </summary>
        public override void OnEvent(I_MessageGlobalEvent evnt)
        {
            if (evnt.FromSelf)
            {
                return;
            }

            I_MultiplayerMessage message = ((MultiplayerTokens.MessageEnvelope)evnt.Envelope).Get<I_MultiplayerMessage>();
            message.SetTransportEntity(evnt.Instantiated);
            message.ReceivedTime = Time.unscaledTime;
            message.Ping = (evnt.RaisedBy == null) ? 0f : evnt.RaisedBy.PingAliased;

            if (BoltNetwork.IsClient && Mathf.Abs(Time.unscaledTime - _connectTime) < 0.5f && message.Id > 50)
            {
                Log($"Reject message {message.GetType().Name} with ID {(message.Id)} as it looks as a message posted before the connection was made");
            }
            else
            {
                Log($"Received message  {message.GetType().Name} with index {message.Id}");

                _messages.Add((MultiplayerMessage)message);
            }
        }

        /// <summary>
        /// Runs queued messages strictly by id. Each pass finds the message matching _messageInId,
        /// removes it, advances the cursor and runs OnPeer, logging errors so later messages still
        /// run. When the next id is missing, it stops; if the oldest waiting message arrived more
        /// than Peer.DEFAULT_TIMEOUT ago, the local peer disconnects. Example: with cursor 4 and
        /// ids 4 and 6 queued, it runs 4, then waits for 5.
        /// </summary>
        private void UpdateMessages()
        {
            bool continueExecution = _messages.Count > 0;
            while (continueExecution)
            {
                float oldTime;
                int index = GetMessageIndex(_messageInId, out oldTime);
                if (index != -1)
                {
                    MultiplayerMessage message = _messages[index];
                    _messages.RemoveAt(index);
                    ++_messageInId;

                    message.Log("Executing " + message.ToString(), "yellow");

                    try
                    {
                        message.OnPeer();
                    }
                    catch (Exception e)
                    {
                        LogError("Error executing " + message.ToString() + " " + e.Message + "\n" + e.StackTrace);
                    }

                    continueExecution = _messages.Count > 0;
                }
                else
                {
                    continueExecution = false;
                    if (Time.unscaledTime - oldTime > Peer.DEFAULT_TIMEOUT)
                    {
                        PlayerRegistry.LocalPeer.ReplicatedDisconnect(DisconnectDetail.Timeout_Messages, null, true);
                    }
                }
            }

            if (_messages.Count > 0)
            {
                Log($"Queued {(_messages.Count)} with cursor {(_messageInId)}", "messages", "yellow");
            }
        }

        /// <summary>
        /// Returns the index of the message with the given id plus that message's arrival time.
        /// Otherwise it returns -1 with the earliest arrival time among queued messages, or
        /// float.MaxValue when the queue is empty.
        /// </summary>
        private int GetMessageIndex(ushort id, out float oldestMessageTime)
        {
            oldestMessageTime = float.MaxValue;

            int count = _messages.Count;
            for (int i = 0; i < count; ++i)
            {
                MultiplayerMessage message = _messages[i];
                if (message.Id == id)
                {
                    oldestMessageTime = message.ReceivedTime;
                    return i;
                }

                if (message.ReceivedTime < oldestMessageTime)
                {
                    oldestMessageTime = message.ReceivedTime;
                }
            }

            return -1;
        }

        private static void SendGlobalEvent_Core(Event evnt)
        {
            Log($"Send global event {evnt}", "messages", "yellow");
            evnt.Send();
        }

        /// <summary>
        /// Dispatch is by the static type T, so a listener fires only for the exact event type it
        /// was added under.
        /// </summary>
        private void OnGlobalEventReceived_Core<T>(T evnt) where T : Event
        {
            Log($"Received global event {evnt}", "messages", "yellow");

            var t = typeof(T);
            Listener listener;
            if (_listeners.TryGetValue(t, out listener))
            {
                if (listener != null)
                {
                    listener(evnt);
                }
            }
        }


        /// <summary>
        /// Prefixes a time stamp, then wraps each line in its own color tag so multi-line text
        /// keeps its color in rich-text consoles. Example: red text a\nb at 12.5 s gives
        /// &lt;color=red&gt;[12:500] a&lt;/color&gt;\n&lt;color=red&gt;b&lt;/color&gt;.
        /// </summary>
        private static string GetCosmeticText(string value, string color = "yellow")
        {
            const string newLineTag = "\n";

            string[] lines = GetTimeStampCosmeticText(value, color).Split(newLineTag.ToCharArray());

            string cosmeticText = "";
            for (int i = 0; i < lines.Length; ++i)
            {
                string line = lines[i];
                if (i == 0)
                    cosmeticText += "<color=" + color + ">" + line + "</color>";
                else
                    cosmeticText += newLineTag + "<color=" + color + ">" + line + "</color>";
            }

            return cosmeticText;
        }

        /// <summary>
        /// Splits unscaled time into whole seconds and floored milliseconds; for example, 3.25 s
        /// turns value into [3:250] value.
        /// </summary>
        private static string GetTimeStampCosmeticText(string value, string color = "yellow")
        {
            float fullseconds = Time.unscaledTime;
            float seconds = Mathf.Floor(fullseconds);
            double miliseconds = Math.Floor((double)((fullseconds - seconds) * 1000f));
            return String.Format("[{0}:{1:0.###}] {2}", seconds, miliseconds, value);
        }

        public static void Log(string value, string tag = "default", string color = "yellow")
        {
        }

        /// <summary>
        /// Writes the colored, time-stamped text to both the Bolt console and the Unity error log.
        /// </summary>
        public static void LogError(string value, UnityEngine.Object context = null)
        {
            string logValue = GetCosmeticText(value, "red");
            BoltConsole.Write(logValue);
            UnityEngine.Debug.LogError(logValue, context);
        }

        public static void Log2Reports(string value)
        {
        }

        public static void Log2Screen(string value, float duration = 5f)
        {
            Log(value);
        }

        private void DrawLog2Screen(Rect window)
        {
        }

        /// <summary>
        /// Hooked to SaveManager.BeforeWrite in Awake, so each save refreshes the session token's
        /// stats.
        /// </summary>
        private static void UpdateSessionToken_BeforeWriteSave(JObject rootData)
        {
            UpdateSessionToken_Player(rootData);
        }

        /// <summary>
        /// Keeps only the first instance; a later copy destroys its own object and registers
        /// nothing. The join token is set before anything can join, prefabs are registered for name
        /// lookups, and the save hook added here is removed in OnDestroy.
        /// </summary>
        private void Awake()
        {
            if (_instance != null)
            {
                Destroy(gameObject);
                return;
            }

            JoinToken = new MultiplayerTokens.Join() { Id = SystemInfo.deviceUniqueIdentifier, Name = Environment.UserName };

            _instance = this;
            DontDestroyOnLoad(gameObject);

            RegisterPrefabs();

            MultiplayerFence.Register();
            MultiplayerMessageManager.Register();
            SaveManager.BeforeWrite += UpdateSessionToken_BeforeWriteSave;
        }

        /// <summary>
        /// Forces every pending destroy, because the list is static and FixedUpdate will no longer
        /// drain it; the time argument does not matter when forced. Only the owning instance clears
        /// _instance, so a rejected duplicate leaves it intact.
        /// </summary>
        private void OnDestroy()
        {
            Log("Shuting down connection");

            foreach (BoltDestroyCommand c in _destroyCommands)
            {
                c.Destroy(Time.frameCount, null, force: true);
            }
            _destroyCommands.Clear();

            if (_instance == this)
            {
                _instance = null;
            }

            SaveManager.BeforeWrite -= UpdateSessionToken_BeforeWriteSave;
        }

        /// <summary>
        /// Works only on a server with a session token and save data. Copies the floored saved
        /// session duration into TimePlayed and the local user's total stats into the token, with
        /// AnimalsKilled filling EnemiesKilled, then publishes it; errors are logged. Example: a
        /// SessionDuration of 3600.9 gives TimePlayed 3600.
        /// </summary>
        public static void UpdateSessionToken_Player(JObject data)
        {
            if (!BoltNetwork.IsServer ||
                data.IsNullOrDestroyed() ||
                data.IsNull() ||
                BoltMatchmaking.CurrentSession.IsNullOrDestroyed() ||
                BoltMatchmaking.CurrentSession.GetToken().IsNullOrDestroyed())
            {
                return;
            }

            try
            {
                MultiplayerTokens.Session session = BoltMatchmaking.CurrentSession.GetToken();

                // The path is Persistent, then a field named after the GameTime type; a truth test
                // on the result decides whether it is read.
                JObject persistentGameTime = data.GetField("Persistent").GetField(typeof(GameTime).Name);

                if (persistentGameTime)
                {
                    var sessionDuration = persistentGameTime.GetField(nameof(GameTime.SessionDuration));
                    if (sessionDuration != null)
                    {
                        session.TimePlayed = Mathf.FloorToInt(sessionDuration.GetValue<float>());
                    }
                }

                Prinelix.Obfuscated.Users.Stats serverStats = GAccountService.Get().LocalUser.UserStats.TotalStats;

                session.DaysSurvived = serverStats.DaysSurvived;
                session.IslandsHopped = serverStats.IslandsHopped;
                session.IslandsExplored = serverStats.IslandsExplored;
                session.FishFished = serverStats.FishFished;
                session.EnemiesKilled = serverStats.AnimalsKilled;
                session.ItemsCrafted = serverStats.ItemsCrafted;
                session.AnimalsTrapped = serverStats.AnimalsTrapped;

                BoltMatchmaking.UpdateSession(session);
            }
            catch (Exception exc)
            {
                LogError("Error updating session token " + exc.Message);
            }
        }

        /// <summary>
        /// Server-only read-modify-write of the busy flag. It is skipped when there is no session
        /// or token, and errors are logged.
        /// </summary>
        public static void UpdateSessionToken_IsBusy(bool isBusy)
        {
            if (!BoltNetwork.IsServer ||
                BoltMatchmaking.CurrentSession.IsNullOrDestroyed() ||
                BoltMatchmaking.CurrentSession.GetToken().IsNullOrDestroyed())
            {
                return;
            }

            try
            {
                MultiplayerTokens.Session session = BoltMatchmaking.CurrentSession.GetToken();

                session.IsBusy = isBusy;

                BoltMatchmaking.UpdateSession(session);
            }
            catch (Exception exc)
            {
                LogError("Error updating session token " + exc.Message);
            }
        }

        /// <summary>
        /// Same pattern for the occupied flag. It is called on connect, on disconnect outside a
        /// game, and from UpdateSessionOccupied.
        /// </summary>
        public static void UpdateSessionToken_IsOccupied(bool isOccupied)
        {
            if (!BoltNetwork.IsServer ||
                BoltMatchmaking.CurrentSession.IsNullOrDestroyed() ||
                BoltMatchmaking.CurrentSession.GetToken().IsNullOrDestroyed())
            {
                return;
            }

            try
            {
                MultiplayerTokens.Session session = BoltMatchmaking.CurrentSession.GetToken();

                session.IsOccupied = isOccupied;

                BoltMatchmaking.UpdateSession(session);
            }
            catch (Exception exc)
            {
                LogError("Error updating session token " + exc.Message);
            }
        }

        /// <summary>
        /// Has no null checks, so it needs a current session, unlike the UpdateSessionToken_
        /// methods.
        /// </summary>
        public static MultiplayerTokens.Session GetSessionToken()
        {
            return BoltMatchmaking.CurrentSession.GetToken();
        }
    
    }
}
