using System;
using System.Linq;
using System.Collections.Generic;

using UnityEngine;

using MEC;

using Renmelia;
using static Renmelia.MultiplayerTokens;

using Photon.Bolt;

using Prinelix.Events;
using Prinelix.Utilities;

namespace Prinelix
{
    public static class PlayerRegistry
    {
        /// <summary>
        /// When this instance is collected, its finalizer calls Unload, so static teardown is tied
        /// to the class being collected.
        /// </summary>
        private static readonly PlayerRegistryFinalizer _finalizer = new();

        /// <summary> List of local and remote peers. Bolt owns all peers online. </summary>
        private static List<Peer> _AllPeers = new();

        /// <summary> Local client's peer reference. </summary>
        private static Peer _LocalPeer;

        /// <summary> Server's peer reference. </summary>
        private static Peer _ServerPeer;

        /// <summary> Local client's player reference. </summary>
        private static Player _LocalPlayer;

        /// <summary> List of all players (both local and remote). </summary>
        private static List<IPlayer> _AllPlayers = new();

        // Class finalizers
        private sealed class PlayerRegistryFinalizer
        {
            ~PlayerRegistryFinalizer()
            {
                Unload();
            }
        }

        // Unload static members
        private static void Unload()
        {
            Debug.Log("PlayerRegistry::Unload:: Success.");
        }


        /// <summary> Clears the lists of cached peers and players. </summary>
        public static void Clear()
        {
            // This resets the lists and references only. Game objects that were registered are not
            // destroyed here.
            _AllPeers.Clear();
            _AllPlayers.Clear();
            _LocalPeer = null;
            _LocalPlayer = null;
            _ServerPeer = null;
        }

        /// <summary> Reference to the list of peers (real or predicted). </summary>
        public static List<Peer> AllPeers => _AllPeers;

        /// <summary> Returns the local client's peer. </summary>
        public static Peer LocalPeer => _LocalPeer;

        /// <summary> Returns server peer. </summary>
        public static Peer ServerPeer => _ServerPeer;

        /// <summary> True if client peer's IsTimeout is false. </summary>
        public static bool IsClientPeerValid => PlayerUtilities.GetPeerFromId(1)?.IsTimeout == false;

        /// <summary> Returns the amount of peers that have not timed out.</summary>
        /// <returns>Int quantity of peers that have not timed out.</returns>
        public static int GetValidPeersCount()
        {
            // Counts only peers that have not timed out, so peers that have timed out but are
            // still linked are left out.
            int count = 0;
            foreach (Peer peer in _AllPeers)
            {
                if (peer.IsTimeout == false)
                {
                    count++;
                }
            }

            return count;
        }

        /// <summary>
        /// Client api entry point to creation of local peers prefab.
        /// </summary>
        /// <remarks>FIRST peer will have low-index assigned to it on the server.</remarks>
        public static void CreateLocalPeers()
        {
            // Guards against creating a second set of peers.
            if (_LocalPeer != null)
            {
                return; // Already created.
            }

            MultiplayerMng.Log($"CreateLocalPeers {Game.Mode} {Game.Mode.GetLocalPlayersCount()}", "default", "yellow");
            MultiplayerMng.IsLocalPrefab = true;
            for (int i = 0; i < Game.Mode.GetLocalPlayersCount(); i++)
            {
                if (Game.Mode.IsMultiplayer())
                {
                    // The return value is not used. The call is made only for what it does on the
                    // multiplayer manager.
                    MultiplayerMng.GetLocalPeerId();
                }

                var peer = MultiplayerMng.Instantiate<Peer>(BoltPrefabs.Peer);
                // Only the first peer created becomes the local peer, matching the low index the
                // server assigns to it.
                if (_LocalPeer == null)
                {
                    _LocalPeer = peer;
                }
            }
            MultiplayerMng.IsLocalPrefab = false;
        }

        /// <summary> Add peer reference. </summary>
        /// <param name="peer">Peer that must be added to the list.</param>
        public static void Link(Peer peer)
        {
            _AllPeers.Add(peer);
            // Peers are kept ordered by Id so that index and Id stay in step, with the server, Id
            // 0, first.
            _AllPeers.Sort((a, b) => a.Id.CompareTo(b.Id));

            // Id 0 is the server's peer.
            if (peer.Id == 0)
            {
                _ServerPeer = peer;
            }

            // The player may be linked before or after its peer, so each Link binds both
            // directions when the other side already exists.
            var player = PlayerUtilities.GetPlayerFromId(peer.Id);
            peer.Player = player;
            if (player != null)
            {
                player.Peer = peer;
            }
        }

        /// <summary> Remove peer reference. </summary>
        /// <param name="peer">Peer that must be removed from the list.</param>
        public static void Unlink(Peer peer)
        {
            if (PlayerUtilities.IsLocalPeer(peer))
            {
                _LocalPeer = null;
            }

            if (PlayerUtilities.IsServerPeer(peer))
            {
                _ServerPeer = null;
            }

            _AllPeers.Remove(peer);
        }

        /// <summary> Run a callback only after all peers exist. </summary>
        public static void OnAllPeersPresent(Action action)
        {
            // If the peers are already present, the callback runs at once; otherwise it runs after
            // a coroutine has waited for them.
            if (PlayerUtilities.AllPeersPresent())
            {
                action?.Invoke();
                return;
            }

            Timing.RunCoroutine(OnAllPeersPresent_Seq(action));
        }

        /// <summary> Wait for all peers to be present and run a callback. </summary>
        private static IEnumerator<float> OnAllPeersPresent_Seq(Action action)
        {
            yield return PrinelixTiming.WaitForAllPeers();
            action?.Invoke();
        }

        /// <summary> Run a callback only after a peer exists. </summary>
        public static void OnPeerPresent(int id, Action action)
        {
            // A peer that is already present triggers the callback at once.
            if (PlayerUtilities.GetPeerFromId(id) != null)
            {
                action?.Invoke();
                return;
            }

            Timing.RunCoroutine(OnPeerPresent_Sequence(id, action));
        }

        /// <summary> Wait for peer to be present and run a callback. </summary>
        private static IEnumerator<float> OnPeerPresent_Sequence(int id, Action action)
        {
            yield return PrinelixTiming.WaitForPeer(id);
            action?.Invoke();
        }

        /// <summary> Reference to the local player. </summary>
        public static IPlayer LocalPlayer => _LocalPlayer;

        /// <summary> Refrence to the list of players. </summary>
        public static IList<IPlayer> AllPlayers => _AllPlayers;


        /// <summary>
        /// Client api entry point to creation of local players.
        /// </summary>
        /// <remarks>FIRST player will have low-index assigned to it on the server.</remarks>
        public static void CreateLocalPlayers()
        {
            Debug.Log("PlayerRegistry::CreatePlayers:: Creating players.");

            var screenRects = Game.GetScreenLayoutForPlayers(Game.Mode.GetLocalPlayersCount());

            // The flag marks prefabs spawned inside this block as local. It must be reset
            // afterwards, or later spawns would be treated as local too.
            MultiplayerMng.IsLocalPrefab = true;
            for (int i = 0; i < Game.Mode.GetLocalPlayersCount(); i++)
            {
                // In multiplayer each machine has one local player whose Id comes from the
                // network. Offline, the loop index doubles as the Id.
                int id = Game.Mode.IsMultiplayer() ? MultiplayerMng.GetLocalPeerId() : i;

                MultiplayerMng.Log($"CreateLocalPlayer {id}", "default", "yellow");

                var player = MultiplayerMng.Instantiate<Player>(BoltPrefabs.Player, new ID { Id = id });
                player.Id = id;

                if (i == 0)
                {
                    _LocalPlayer = player;
                }

                // Online, the single local player always uses input slot 0 and the full-screen
                // rect 0. Split-screen maps each Id to its own input slot and viewport.
                var playerInput = Rewired.ReInput.players.GetPlayer(Game.Mode.IsMultiplayer() ? 0 : id);
                playerInput.isPlaying = true;
                player.SetInput(playerInput);

                var playerCamera = PlayerCamera.Create(player);
                playerCamera.Camera.rect = screenRects[Game.Mode.IsMultiplayer() ? 0 : id];
                playerCamera.SetPlayer(player);

                var playerHUD = PlayerUI.Create(player);

                player.SetUI(playerHUD);
                player.PlayerUI.SetPlayer(player);
                player.Initialize();
            }

            MultiplayerMng.IsLocalPrefab = false;

            // The first local player's camera becomes the main camera. This assumes at least one
            // local player was created.
            _LocalPlayer.PlayerCamera.Camera.tag = "MainCamera";
        }

        /// <summary> Destroys local player objects (player, camera, hud). </summary>
        /// Run this after server disconnects the player to prevent flashes in lighting (camresp).
        public static void DestroyLocalPlayers()
        {
            // The loop iterates a copy, because destroying entities can unlink players from
            // AllPlayers mid-loop.
            foreach (var player in new List<IPlayer>(AllPlayers))
            {
                if (PlayerUtilities.IsLocalPlayer(player))
                {
                    MultiplayerMng.Log($"DestroyLocalPlayer Id:{player.Id}", "default", "yellow");

                    if (!player.PlayerCamera.IsNullOrDestroyed())
                        MultiplayerMng.DestroyMultiplayerEntity(player.PlayerCamera.gameObject, DestroyDelay.NOW);

                    if (!player.PlayerUI.IsNullOrDestroyed())
                        BravaNia.Destroy(player.PlayerUI.gameObject);

                    MultiplayerMng.DestroyMultiplayerEntity(((Player)player).gameObject, DestroyDelay.NOW);
                }
            }
        }

        /// <summary> Initializes all IPlayer instace's members that were missing. </summary>
        /// <remarks> Run this once server has connected. </remarks>
        public static void InitializeReplicants()
        {
            foreach (var player in _AllPlayers)
            {
                // Remote players arrive without a camera. Only those not yet initialized are set
                // up, so calling this again is harmless.
                if (player.IsInitialized == false)
                {
                    var playerCamera = PlayerUtilities.GetPlayerCameraFromId(player.Id);

                    player.SetCamera(playerCamera);
                    playerCamera.SetPlayer(player);

                    player.Initialize();
                }
            }
        }

        /// <summary> Adds IPlayer reference and binds player to peer. </summary>
        /// <param name="player">Player instance.</param>
        public static void Link(IPlayer player)
        {
            _AllPlayers.Add(player);
            _AllPlayers.Sort((a, b) => a.Id.CompareTo(b.Id));

            // The peer may still be null here. Link(Peer) completes the binding when it arrives.
            var peer = PlayerUtilities.GetPeerFromId(player.Id);
            player.Peer = peer;

            if (peer != null)
            {
                peer.Player = player;
            }
        }

        public static void Unlink(IPlayer player)
        {
            MultiplayerMng.Log($"Unlink player ID:{player.Id}", "default", "yellow");

            // The unbinding below runs only if the player was actually listed, so a repeated
            // Unlink does nothing.
            if (_AllPlayers.Remove(player))
            {
                if (player.Peer != null)
                {
                    player.Peer.Player = null;
                }
                player.Peer = null;

                if (PlayerUtilities.IsLocalPlayer(player))
                {
                    _LocalPlayer = null;
                }

                if (player.Input != null)
                {
                    // Releases the input player so it stops taking input once the player is gone.
                    player.Input.isPlaying = false;
                }
            }
        }

        /// <summary> Only instantiates a player prefab without any connectivity. </summary>
        /// <returns>Player.</returns>
        public static IPlayer CreatePeerlessPlayer()
        {
            var prefab = Resources.Load<Player>("Prefabs/Player/Player");
            if (prefab == null)
            {
                Debug.LogError("PlayerRegistry::CreatePlayer:: No Player prefab found!");
                return null;
            }

            return UnityEngine.Object.Instantiate(prefab);
        }

        public static void CheckAndHandleGameOver()
        {
            // The game continues while any live player is standing or being revived. An empty or
            // fully destroyed list counts as everyone down and ends the game.
            if (AllPlayers.Any(p =>
                !p.IsNullOrDestroyed()
                && (!p.Statistics.KnockedOut || p.Statistics.IsReviving)))
                return;

            GameOver();
        }

        private static float _postGameOverTime = 0;
        public static void GameOver()
        {
            // Several death paths can report game over in the same moment. Unscaled time keeps
            // this one-second guard working while the game is paused or slowed.
            if (Time.unscaledTime - _postGameOverTime < 1f)
            {
                return;
            }
            _postGameOverTime = Time.unscaledTime;

            MultiplayerMng.UpdateSessionToken_IsBusy(true);

            EventManager.RaiseEvent(new TrackEvent(TrackType.Player_Death, TrackEventType.Play_Instantly));

            var playersDeathEventData = new List<PlayerDeathEventData>();

            // In multiplayer each machine reports only its own local player, while split-screen
            // reports every player.
            if (Game.Mode.IsMultiplayer())
            {
                var playerDeathEventData = new PlayerDeathEventData();
                playerDeathEventData.StatusEffects = LocalPlayer.Statistics.GetNegativeStatusEffects();
                playersDeathEventData.Add(playerDeathEventData);
            }
            else
            {
                for (int i = 0; i < AllPlayers.Count; i++)
                {
                    var player = AllPlayers[i];

                    var playerDeathEventData = new PlayerDeathEventData();
                    playerDeathEventData.StatusEffects = player.Statistics.GetNegativeStatusEffects();
                    playersDeathEventData.Add(playerDeathEventData);
                }
            }

            EventManager.RaiseEvent(new Prinelix.Events.GameOverEvent(playersDeathEventData));
        }

        public static Serialization.Json.JObject Save()
        {
            var playersJson = new Serialization.Json.JObject();

            // Entries that serialize to null are kept as null, so the saved index of each player
            // matches its list position. Load assumes the indices line up.
            for (int i = 0; i < _AllPlayers.Count; i++)
            {
                var playerJson = Serialization.SavingUtilities.Save(_AllPlayers[i]);
                playersJson.Add(playerJson);
            }
            return playersJson;
        }

        public static void Load(Serialization.Json.JObject data)
        {
            // There is nothing to load into until players are linked, so this must run after
            // CreateLocalPlayers and the replicants are linked.
            if (_AllPlayers == null || _AllPlayers.Count == 0)
            {
                Debug.LogError($"PlayerRegistry::Load:: No players exist!");
                return;
            }

            if (data == null || data.IsNull())
            {
                return;
            }

            // The count is captured once, so removals from the list during loading are not seen by
            // the loop bounds.
            for (int i = 0, count = AllPlayers.Count; i < count; i++)
            {
                var player = _AllPlayers[i];
                // Save entries are matched to players by list position, and both lists are kept
                // sorted by Id. A player past the end of the save gets no data.
                var playerData = i < data.Children.Count ? data.Children[i] : null;

                if (playerData == null || playerData.IsNull())
                {
                    // Player 0 anchors everyone else, so a save without it cannot be applied.
                    // Players without data are placed next to player 0 instead.
                    if (player.Id == 0)
                    {
                        throw new Exception("Master player not found in save file");
                    }
                    player.SetTransformCloseTo(PlayerUtilities.GetPlayerFromId(0));
                    continue;
                }

                Serialization.SavingUtilities.Load(player, playerData);
            }

            // Keep the second player's data without its movement for the client copy
            if (Game.Mode.IsServer() && AllPlayers.Count == 1 && data.Children.Count == 2 && data.Children[1] != null && !data.Children[1].IsNull())
            {
                LevelLoader.Instance.ServerClientCopy = new Serialization.Json.JObject()
                    .Set("Persistent/PlayerRegistry/#1", data.Children[1])
                    .Clear("Persistent/PlayerRegistry/#1/Movement");
            }
        }
    }
}
