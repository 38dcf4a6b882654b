/*
 * A scene-level singleton that sets up players after a level loads. The sceneLoaded handler
 * creates local players for the current game state, then snaps each initialized player's camera to
 * its character's rig. Level_SceneLoaded runs a longer coroutine that waits for all players,
 * initializes replicants and sets the clock. In a loaded game, the master spawns the raft, the
 * paddle and the optional reward crates, while clients wait for the paddle data and attach it to
 * the raft once it is found. Players are then placed beside the raft.
 */
using System;
using System.Collections.Generic;
using MEC;
using Prinelix;
using UnityEngine;
using UnityEngine.SceneManagement;
using Prinelix.Crafting;
using Prinelix.Intro;
using Prinelix.Serialization;
using Prinelix.Serialization.Json;
using Prinelix.Utilities;
using NSpecify;
using Photon.Bolt;
using Renmelia;

public class SceneCallbacks : MonoBehaviour
{
    /// <summary>
    /// The raft spawn point; players line up along x from here, 0.7 apart and 1 unit higher.
    /// </summary>
    public static readonly Vector3 RaftPosition = new Vector3(60, 0.2f, -60);
    [SerializeField] private Tutorial _tutorial;
   
    [SerializeField] private InteractiveObject_LIFERAFT _raftPrefab;
    [SerializeField] private Interactive_PADDLE _paddlePrefab;

    [SerializeField] private Interactive_STORAGE _endgameRewardCrate;
    [SerializeField] private Interactive_STORAGE _endgameRewardCrate2;

    private static SceneCallbacks _instance;
    public static SceneCallbacks Instance { get { return _instance; } }

    private void Awake()
    {
        // A second instance throws instead of replacing the first.
        if (_instance != null)
            throw new Exception("Multiple SceneCallbacks components into the world");

        _instance = this;
        SceneManager.sceneLoaded += SceneManager_SceneLoaded;
    }

    private void OnDestroy()
    {
        // Unsubscribing from the static event keeps it from calling a destroyed component.
        SceneManager.sceneLoaded -= SceneManager_SceneLoaded;
        _instance = null;
    }

    private void SceneManager_SceneLoaded(Scene scene, LoadSceneMode mode)
    {
        // Nothing happens without a live local peer that has not timed out.
        if (PlayerRegistry.LocalPeer.IsNullOrDestroyed() || PlayerRegistry.LocalPeer.IsTimeout)
            return;

        // In multiplayer, the homebase scene only creates players and returns before the camera
        // step.
        if (Game.State == GameState.Multiplayer && scene.buildIndex == (int)SceneIndex.HomebaseV2)
        {
            PlayerRegistry.CreateLocalPlayers();
            return;
        }
        else if (Game.State == GameState.NewGame && scene.buildIndex == (int)SceneIndex.Intro)
        {
            PlayerRegistry.CreateLocalPlayers();
        }
        else if (Game.State == GameState.LoadGame)
        {
            PlayerRegistry.CreateLocalPlayers();
            for (int i = 0; i < PlayerRegistry.AllPlayers.Count; i++)
            {
                var player = PlayerRegistry.AllPlayers[i];
                if (!player.IsInitialized) continue;
                // For example, player id 2 is placed at x 61.4, y 1.2, z -60.
                player.Movement.transform.position = RaftPosition + new Vector3((0 + player.Id * 0.7f), 1f, 0);
            }
        }

        for (int i = 0; i < PlayerRegistry.AllPlayers.Count; i++)
        {
            var player = PlayerRegistry.AllPlayers[i];
            if (!player.IsInitialized) continue;
            player.PlayerCamera.CameraMovement.SetPosition(player.Character.CameraRigTransform);
            player.PlayerCamera.CameraMovement.SetRotation(player.Character.CameraRigTransform);
        }
    }

    public CoroutineHandle Level_SceneLoaded(int scene)
    {
        // Runs the sequence on MEC's Timing and returns its handle to the caller.
        return Timing.RunCoroutine(Level_SceneLoaded_Sequence(scene));
    }

    public IEnumerator<float> Level_SceneLoaded_Sequence(int scene)
    {
        if (Game.State == GameState.Multiplayer && scene == (int)SceneIndex.HomebaseV2)
        {
            // Both branches wait for every player before initializing replicants.
            yield return PrinelixTiming.WaitForAllPlayers();
            PlayerRegistry.InitializeReplicants();
            yield break;
        }

        if (Game.State == GameState.NewGame && scene == (int)SceneIndex.Intro)
        {
            // The intro clock is set to 20 and paused before the wait.
            GameTime.Instance.MilitaryTime_NoEvents = 20;
            GameTime.Instance.Paused = true;
            yield return PrinelixTiming.WaitForAllPlayers();
            PlayerRegistry.InitializeReplicants();
            for (int i = 0; i < PlayerRegistry.AllPlayers.Count; i++)
            {
                PlayerRegistry.AllPlayers[i].Movement.transform.position =  new Vector3(0, 10, 0);
            }
        }
        else if (Game.State == GameState.LoadGame)
        {
            GameTime.Instance.MilitaryTime_NoEvents = 9;
            yield return PrinelixTiming.WaitForAllPlayers();
            PlayerRegistry.InitializeReplicants();

            if (MPExtensions.IsMaster(Game.Mode))
            {
                // Only the master spawns the raft and paddle, using the fixed ids
                // MiniGuid.LIFERAFT and MiniGuid.PADDLE_RAFT, which the client branch looks up.
                InteractiveObject_LIFERAFT raft = MultiplayerMng.Instantiate<InteractiveObject_LIFERAFT>(_raftPrefab.PrefabId, RaftPosition, Quaternion.identity, MiniGuid.LIFERAFT);
                Interactive_PADDLE paddle = MultiplayerMng.Instantiate<Interactive_PADDLE>(_paddlePrefab.PrefabId, MiniGuid.PADDLE_RAFT);
                raft.PaddleHook.Attach(paddle);

                //endgame rewards
                if (PlayerUtilities.GetServerStartingCrate() == EGameStartingCrate.On)
                {
                    // The reward crates go above the raft spawn point, at heights 2 and 4, each
                    // with a new id.
                    MultiplayerMng.Instantiate<Interactive_STORAGE>(_endgameRewardCrate.PrefabId, new Vector3(60f, 2f, -60f), Quaternion.identity, MiniGuid.New());
                    MultiplayerMng.Instantiate<Interactive_STORAGE>(_endgameRewardCrate2.PrefabId, new Vector3(60f, 4f, -60f), Quaternion.identity, MiniGuid.New());
                }
            }
            else
            {
                // When zone sync delivers the PADDLE_RAFT data, a coroutine looks for the raft by
                // its fixed id. Once the raft is found, the delivered paddle instance is attached
                // to its hook.
                MultiplayerZoneSync.Instance.LinkData(MultiplayerZoneSync.Usage.PaddleRaft, MiniGuid.PADDLE_RAFT,
                    command => Timing.RunCoroutine(MultiplayerMng.FindObject_Sequence<InteractiveObject_LIFERAFT>(DisconnectDetail.Timeout_Liferaft, MiniGuid.LIFERAFT,
                        raft => raft.PaddleHook.Attach((Interactive_PADDLE)command.Instance), null, 0.5f)));
            }

            for (int i = 0; i < PlayerRegistry.AllPlayers.Count; i++)
            {
                // Here the loop index i, not the player id as in the sceneLoaded handler, sets
                // each offset.
                PlayerRegistry.AllPlayers[i].Movement.transform.position = RaftPosition + new Vector3((0f + i * 0.7f), 1f, 0);
            }
        }
        else if (scene == (int)SceneIndex.MapEditor && Game.State == GameState.Tutorial)
        {
            GameTime.Instance.MilitaryTime_NoEvents = 11;
            GameTime.Instance.Paused = true;
            // In the map editor tutorial the clock is set to 11 and paused, and the terrain's
            // pixel error is raised to 25.
            Terrain.activeTerrain.heightmapPixelError = 25f;
        }

        // Unlike the sceneLoaded handler, this loop does not skip players that are not
        // initialized.
        for (int i = 0; i < PlayerRegistry.AllPlayers.Count; i++)
        {
            var player = PlayerRegistry.AllPlayers[i];
            player.PlayerCamera.CameraMovement.SetPosition(player.Character.CameraRigTransform);
            player.PlayerCamera.CameraMovement.SetRotation(player.Character.CameraRigTransform);
        }
    }
}
