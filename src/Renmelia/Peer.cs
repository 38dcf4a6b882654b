/*
 * Networked per-player object that holds a player's game settings and online name, and runs a
 * keep-alive timeout for the connection. Settings go through Set, which skips unchanged values,
 * notifies observers and posts a ReplicateParam message; receivers apply it with replication off,
 * so values do not bounce back. On attach, the owner fills its fields from local options, while
 * other copies post ReplicateAllParams so that peers resend their values. The owner posts
 * StayAliveMessage every ALIVE_INTERVAL seconds. Every copy refreshes its last-alive time, relays
 * newer ids, and calls ReplicatedDisconnect once the shared timeout passes.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using Photon.Bolt;
using UdpKit;
using MEC;
using Prinelix;
using Prinelix.Utilities;
using Prinelix.Serialization;
using UnityEngine;

namespace Renmelia
{
    public class Peer : MultiplayerBehaviour, IMultiplayerState<IPeerState>
    {
        /// <summary>
        /// Entity id from MultiplayerMng, set in Attached; 0 turns off both the keep-alive send and
        /// the timeout check.
        /// </summary>
        private int _id;
        private EGameGenderMode _gender;
        private EGameGenderMode _gender2;
        private EGameDifficultyMode _gameDifficulty;
        private EGameWorldMode _world;
        private EGamePermadeathMode _permadeath;
        private EGameWildlifeMode _wildlife;
        private EGameStartingCrate _gameStartingCrate;
        private int _worldSeed;
        private int _continuing;

        private string _onlineName;

        public int Id => _id;
        public IPlayer Player { get; set; }

        // observer
        private Action<Params, int> OnParamChange;

        /// <summary>
        /// Replays every current value to the new listener in Params order before subscribing, so
        /// it starts in sync without waiting for a change. A null listener is ignored.
        /// </summary>
        public void AddListner(Action<Params, int> listener)
        {
            if(listener == null)
                return;

            listener(Params.Gender, (int)_gender);
            listener(Params.Gender2, (int)_gender2);
            listener(Params.GameDifficulty, (int)_gameDifficulty);
            listener(Params.World, (int)_world);
            listener(Params.Permadeath, (int)_permadeath);
            listener(Params.Wildlife, (int)_wildlife);
            listener(Params.GameStartingCrate, (int)_gameStartingCrate);
            listener(Params.WorldSeed, _worldSeed);
            listener(Params.Continuing, _continuing);
            OnParamChange += listener;
        }

        public void RemoveListener(Action<Params, int> listener)
        {
            OnParamChange -= listener;
        }

        public enum Params
        {
            Gender,
            Gender2,
            GameDifficulty,
            World,
            Permadeath,
            Wildlife,
            GameStartingCrate,
            WorldSeed,
            Continuing,
        };

        /// <summary>
        /// Param is not marked for replication, so it is written by hand as one byte after
        /// base.Write and read back after base.Read in the same position.
        /// </summary>
        private class ReplicateParam : I_MultiplayerMessage
        {
            [I_Replicate] public Peer Peer;
            public Params Param;
            [Replicate] public int Value;

            public override void Write(UdpPacket packet)
            {
                base.Write(packet);
                packet.WriteByte((byte)Param);
            }

            public override void Read(UdpPacket packet)
            {
                base.Read(packet);
                Param = (Params)packet.ReadByte();
            }

            /// <summary>
            /// Applied with replicate off, so receiving a value never posts it again; observers are
            /// still notified.
            /// </summary>
            public override void OnPeer()
            {
                Peer.Set(Param, Value, true, false, false);
            }

            public override string ToString()
            {
                return base.ToString() + $" Param: {Param}";
            }
        }

        /// <summary>
        /// Enum fields come back as their int value; an unknown Params gives 0.
        /// </summary>
        private int Get(Params param)
        {
            switch(param)
            {
                case Params.Gender:
                    return (int)_gender;
                case Params.Gender2:
                    return (int)_gender2;
                case Params.GameDifficulty:
                    return (int)_gameDifficulty;
                case Params.World:
                    return (int)_world;
                case Params.Permadeath:
                    return (int)_permadeath;
                case Params.Wildlife:
                    return (int)_wildlife;
                case Params.GameStartingCrate:
                    return (int)_gameStartingCrate;
                case Params.WorldSeed:
                    return _worldSeed;
                case Params.Continuing:
                    return _continuing;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// The early return on an equal value stops duplicate notifications and replication, and
        /// ends echo chains between copies. Without bidirectionalReplication, only the entity owner
        /// posts the change; a non-owner's copy changes locally but is not sent. Any int is cast
        /// straight into the enum and stored as is.
        /// </summary>
        private void Set(Params param, int value, bool informObserver, bool replicate, bool bidirectionalReplication)
        {
            if (value == Get(param))
                return;

            switch (param)
            {
                case Params.Gender:
                    _gender = (EGameGenderMode)value;
                    break;
                case Params.Gender2:
                    _gender2 = (EGameGenderMode)value;
                    break;
                case Params.GameDifficulty:
                    _gameDifficulty = (EGameDifficultyMode)value;
                    break;
                case Params.World:
                    _world = (EGameWorldMode)value;
                    break;
                case Params.Permadeath:
                    _permadeath = (EGamePermadeathMode)value;
                    break;
                case Params.Wildlife:
                    _wildlife = (EGameWildlifeMode)value;
                    break;
                case Params.GameStartingCrate:
                    _gameStartingCrate = (EGameStartingCrate)value;
                    break;
                case Params.WorldSeed:
                    _worldSeed = value;
                    break;
                case Params.Continuing:
                    _continuing = value;
                    break;
            }

            if (informObserver)
            {
                OnParamChange?.Invoke(param, value);
            }

            if (Prinelix.Game.Mode.IsMultiplayer() && replicate)
            {
                if( bidirectionalReplication || entity.IsOwner )
                {
                    new ReplicateParam { Peer = this, Param = param, Value = value }.Post();
                }
            }
        }

        public EGameGenderMode Gender
        {
            get => _gender;
            set => Set(Params.Gender, (int)value, informObserver: true, replicate: true, false);
        }

        public EGameGenderMode Gender2
        {
            get => _gender2;
            // Gender2 is the only setting replicated bidirectionally, so a non-owner's change to
            // it is posted too.
            set => Set(Params.Gender2, (int)value, informObserver: true, replicate: true, bidirectionalReplication: true);
        }
        /// <summary>
        /// Ids 0 and 1 read Gender and Gender2. Any other id alternates by parity: 5 gives
        /// (EGameGenderMode)1 and 4 gives 0. A negative odd id gives -1, because the C# remainder
        /// keeps the sign.
        /// </summary>
        public EGameGenderMode GetGenderById(int id)
        {
            switch( id )
            {
                case 0:
                    return Gender;
                case 1:
                    return Gender2;
                default:
                    return (EGameGenderMode)(id % 2);
            }
        }

        public EGameDifficultyMode GameDifficulty
        {
            get => _gameDifficulty;
            set => Set(Params.GameDifficulty, (int)value, true, true, false);
        }

        public EGameWorldMode World
        {
            get => _world;
            set => Set(Params.World, (int)value, true, true, false);
        }

        public EGamePermadeathMode Permadeath
        {
            get => _permadeath;
            set => Set(Params.Permadeath, (int)value, true, true, false);
        }

        public EGameWildlifeMode Wildlife
        {
            get => _wildlife;
            set => Set(Params.Wildlife, (int)value, true, true, false);
        }

        public EGameStartingCrate StartingCrate
        {
            get => _gameStartingCrate;
            set => Set(Params.GameStartingCrate, (int)value, true, true, false);
        }

        public int WorldSeed
        {
            get => _worldSeed;
            set => Set(Params.WorldSeed, value, true, true, false);
        }

        public int Continuing
        {
            get => _continuing;
            set => Set(Params.Continuing, value, true, true, false);
        }

        /// <summary>
        /// Posts only from the owner and only when the text differs; the field is updated on every
        /// copy regardless.
        /// </summary>
        public string OnlineName
        {
            get => _onlineName;
            set
            {
                if (string.Equals(_onlineName, value) == false && entity.IsOwner)
                {
                    new ReplicateOnlineIdentity() { Peer = this, OnlineIdentity = value }.Post();
                }

                _onlineName = value;
            }
        }

        private class ReplicateOnlineIdentity : I_MultiplayerMessage
        {
            [I_Replicate] public Peer Peer;
            [Replicate] public string OnlineIdentity;

            public override void OnPeer()
            {
                // Writes the field directly rather than through the setter, so receiving the name
                // does not post it again.
                Peer._onlineName = OnlineIdentity;
            }
        }

        /// <summary>
        /// Posted by a non-owner copy when it attaches. Each receiving copy answers with all its
        /// current parameter values, and the owner also resends the online name, so the new copy
        /// catches up.
        /// </summary>
        private class ReplicateAllParams : I_MultiplayerMessage
        {
            [I_Replicate] public Peer Peer;

            public override void OnPeer()
            {
                foreach (Params param in Enum.GetValues(typeof(Params)))
                {
                    new ReplicateParam { Peer = Peer, Param = param, Value = Peer.Get(param) }.Post();
                }

                if (Peer.entity.IsOwner)
                {
                    new ReplicateOnlineIdentity { Peer = Peer, OnlineIdentity = Peer._onlineName }.Post();
                }
            }
        }

        public IPeerState MultiplayerState => this.GetMultiplayerState<IPeerState>();

        // Stay Alive
        public static readonly float ALIVE_INTERVAL = 2;
        public static readonly float DEFAULT_TIMEOUT = 8;
        private float _timeout = DEFAULT_TIMEOUT;
        public float Timeout => _timeout;
        /// <summary>
        /// With two or more peers, the larger timeout of the first two registered peers is used;
        /// for example, 8 and 30 gives 30. With fewer peers, this peer's own value is used.
        /// </summary>
        public float GlobalTimeout
        {
            get
            {
                if (PlayerRegistry.AllPeers.Count < 2)
                {
                    return _timeout;
                }

                return Mathf.Max(PlayerRegistry.AllPeers[0]._timeout, PlayerRegistry.AllPeers[1]._timeout);
            }
        }

        /// <summary>
        /// Peer id 0 never times out. Example: last alive at 100 s with a global timeout of 8 turns
        /// true after 108 s of unscaled time; _disconnect makes it true at once.
        /// </summary>
        public bool IsTimeout => _id != 0 && ( Time.unscaledTime - _aliveTime > GlobalTimeout || _disconnect );

        public bool _disconnect;

        /// <summary>
        /// _lastSentTime paces the owner's sends; _aliveTime is when this copy last heard that the
        /// peer is alive; _aliveId is the highest keep-alive id seen, used to drop stale or echoed
        /// ids.
        /// </summary>
        private float _lastSentTime;
        private float _aliveTime;
        private int _aliveId;

        private class StayAliveMessage : MultiplayerMessage
        {
            [Replicate] public byte PeerId;
            [Replicate] public int AliveId;
            /// <summary>
            /// Logging is disabled for this message, which is posted every couple of seconds.
            /// </summary>
            protected override bool IsLogEnabled() { return false; }
            public override void OnPeer()
            {
                PlayerUtilities.GetPeerFromId(PeerId)?.StayAlive(AliveId);
            }
        }

        public static float GetDefaultTimeout()
        {
            return DEFAULT_TIMEOUT;
        }

        public static float GetSessionTimeout()
        {
            // Bolt's connectionTimeout is in milliseconds; for example, 10000 becomes 10 seconds.
            return BoltRuntimeSettings.instance.GetConfigCopy().connectionTimeout / 1000f;
        }

        /// <summary>
        /// Returns MEC's wait value for a coroutine that applies the timeout and then waits one
        /// second, so a caller yielding on it resumes a second after the change was posted. Unlike
        /// SetTimeout, it does not skip an unchanged value.
        /// </summary>
        public float SetTimeout_Async(float timeout)
        {
            return Timing.WaitUntilDone(Timing.RunCoroutine(SetTimout_Sequence(timeout)));
        }

        private IEnumerator<float> SetTimout_Sequence(float timeout)
        {
            {
                ReplicatedSetTimeout(timeout);
            }

            yield return Timing.WaitForSeconds(1);
        }

        public void SetTimeout(float timeout)
        {
            // An unchanged value returns here, so nothing is posted.
            if(_timeout == timeout )
            {
                return;
            }
            ReplicatedSetTimeout(timeout);
        }

        private class ReplicateSetTimeout : MultiplayerMessage
        {
            [Replicate] public byte PeerId;
            [Replicate] public float TimeOut;

            public override void OnPeer()
            {
                // Receivers apply the value through SetTimeout_Core, which does not post again.
                PlayerUtilities.GetPeerFromId(PeerId)?.SetTimeout_Core(TimeOut);
            }
        }

        private void SetTimeout_Core(float timeout)
        {
            _timeout = timeout;

            StayAlive(_aliveId); // timeout 전에 프래임을 넘어가지 않으면 바로 타임아웃을 검색하기 때문에 Alive를 해준다.
        }

        /// <summary>
        /// Posts to the other peers first when in multiplayer, then applies locally; single player
        /// only applies locally.
        /// </summary>
        private void ReplicatedSetTimeout(float timeout)
        {
            if (Game.Mode.IsMultiplayer())
            {
                new ReplicateSetTimeout { PeerId = (byte)Id, TimeOut = timeout }.Post();
            }

            SetTimeout_Core(timeout);
        }

        private void Update()
        {
            UpdateStayAlive();
        }

        /// <summary>
        /// Runs on every copy: only the owner sends, but every copy checks the timeout.
        /// </summary>
        private void UpdateStayAlive()
        {
            if (Game.Mode.IsMultiplayer() == false)
            {
                return;
            }

            if (_id == 0)
            {
                return;
            }

            // owner send
            if (entity.IsOwner)
            {
                // Every ALIVE_INTERVAL (2 s) of unscaled time, the owner posts a new, incremented
                // id.
                if (Time.unscaledTime - _lastSentTime > ALIVE_INTERVAL)
                {
                    _lastSentTime = Time.unscaledTime;
                    new StayAliveMessage { PeerId = (byte)Id, AliveId = ++_aliveId }.Post();
                }
            }

            // timeout check
            if (IsTimeout)
            {
                // ReplicatedDisconnect disables this component on its normal path, which stops
                // Update from repeating the call every frame.
                this.ReplicatedDisconnect(DisconnectDetail.Timeout_StayAlive);
            }
        }

        /// <summary>
        /// Always refreshes _aliveTime, even for an old id. A newer id is recorded and posted
        /// again, so a copy that receives the owner's id n relays it. When n comes back to the
        /// owner, it is not above _aliveId, so only the time is refreshed.
        /// </summary>
        private void StayAlive(int aliveId)
        {
            _aliveTime = Time.unscaledTime;
            if (aliveId <= _aliveId)
            {
                return;
            }

            _aliveId = aliveId;

            new StayAliveMessage { PeerId = (byte)Id, AliveId = aliveId }.Post();
        }

        public override void Attached()
        {
            base.Attached();

            _id = MultiplayerMng.GetEntityId(entity);
            gameObject.name = $"Peer {_id}";

            PlayerRegistry.Link(this);
            // Starts the alive clock; the id passed is not newer than _aliveId, so nothing is
            // posted.
            StayAlive(_aliveId);

            if(entity.IsOwner)
            {
                // Owner values are written to the fields directly, bypassing Set, so no observer
                // call or replication happens here; other copies receive them when they post
                // ReplicateAllParams.
                _gender = Options.CustomSettings.Gender;
                _gender2 = Options.CustomSettings.Gender2;
                _gameDifficulty = Options.CustomSettings.Difficulty;
                _permadeath = Options.CustomSettings.Permadeath;
                _wildlife = Options.CustomSettings.Wildlife;
                _gameStartingCrate = Options.CustomSettings.StartingCrate;
                _worldSeed = StrandedWorld.LOCAL_WORLD_SEED;

                // Goes through the setter, so as owner it posts the name to the other copies.
                OnlineName = System.Environment.UserName;
            }
            else
            {
                // Asks the other copies to send their values to this newly attached one.
                new ReplicateAllParams { Peer = this }.Post();
            }
        }

        public override void Detached()
        {
            base.Detached();

            PlayerRegistry.Unlink(this);
        }

        private void OnDestroy()
        {
            // Detached and OnDestroy both unlink the peer from PlayerRegistry.
            PlayerRegistry.Unlink(this);
        }
    }
}
