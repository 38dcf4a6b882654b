/*
 * Loads a mission's environment and goal from its asset bundle, one after the other. For
 * GiantSquid missions the master spawns a networked environment entity, and for every other type
 * each peer instantiates the loaded prefab locally. The goal waits on a multiplayer fence for the
 * boss type. After that, the master spawns the matching networked goal entity and replicates its
 * placement, so every peer parents and positions it and raises LoadedGoal. A load failure stops
 * the sequence and unloads the bundle, and destroying the loader does the same before it clears
 * all subscribers.
 */
using UnityEngine;
using System.Collections;
using Prinelix.Utilities;
using System;
using UnityEngine.Analytics;
using System.Collections.Generic;
using Renmelia;
using MEC;
using Photon.Bolt;

namespace Prinelix
{
    public class MissionAssetLoader : MonoBehaviour
    {
        /// <summary>
        /// The type picks the goal prefab and decides whether the environment is networked. Ship
        /// has no case of its own and falls to the eel goal.
        /// </summary>
        public enum MissionType
        {
            Shark,
            Eel,
            GiantSquid,
            Ship
        }

        private const string ENVIRONMENT_ASSET_NAME = "ENVIRONMENT";

        [SerializeField]
        private string GOAL_ASSET_NAME = "GOAL";

        [SerializeField]
        private string _missionAssetBundleName = null;
        public string MissionAssetBundleName { get { return _missionAssetBundleName; } }

        [SerializeField]
        private Transform _environmentSpawnPosition = null;

        [SerializeField]
        private Transform _goalSpawnPosition = null;

        [SerializeField]
        private MissionType _bossType = MissionType.Shark;

        private GameObject _environment = null;

        private GameObject _goal = null;

        /// <summary>
        /// The handle is kept so UnloadAndDestroyAssets can stop a load that is still running.
        /// </summary>
        private Coroutine _loadSequence;

        public event Action Loaded;
        protected virtual void OnLoaded()
        {
            Loaded.Raise();
        }

        public event Action<IMissionGoal> LoadedGoal;
        protected virtual void OnLoadedGoal(IMissionGoal goal)
        {
            LoadedGoal.Raise(goal);
        }

        public event Action LoadFailed;
        protected virtual void OnLoadFailed()
        {
            LoadFailed.Raise();
        }

        public void Load()
        {
            _loadSequence = StartCoroutine(Load_Sequence());
        }

        private IEnumerator Load_Sequence()
        {
            // The goal load starts only after the environment load yields. If LoadingFailed fires,
            // it stops this coroutine, so Loaded is not raised after a failure.
            yield return Singleton<AssetBundleManager>.Instance.LoadAssetAsync<GameObject>(ENVIRONMENT_ASSET_NAME, _missionAssetBundleName, CreateEnvironment, LoadingFailed);
            yield return Singleton<AssetBundleManager>.Instance.LoadAssetAsync<GameObject>(GOAL_ASSET_NAME, _missionAssetBundleName, CreateGoal, LoadingFailed);
            OnLoaded();
        }

        private void LoadingFailed()
        {
            Debug.LogError($"MissionAssetLoader::LoadingFailed:: [{gameObject.name}] failed to load! Unloading and destroying any loaded assets.");

            // Unloading stops _loadSequence before LoadFailed is raised.
            UnloadAndDestroyAssets();

            OnLoadFailed();
        }

        private void CreateEnvironment(GameObject prefab)
        {
            if (prefab == null)
            {
                // A null prefab leaves _environment unset, and loading goes on to the goal.
                return;
            }

            if(_bossType == MissionType.GiantSquid)
            {
                // The networked entity comes from BoltPrefabs.ENVIRONMENT rather than the loaded
                // prefab. A GiantSquid loader that is not master creates nothing here.
                if(Game.Mode.IsMaster())
                {
                    var token = new Renmelia.MultiplayerTokens.SaveablePrefab(MiniGuid.New());
                    _environment = MultiplayerMng.Instantiate<BuoyMultiplayerSync>(BoltPrefabs.ENVIRONMENT, token).gameObject;
                    // The object is parented without keeping its world position, and its world
                    // position is then set to the spawn point.
                    _environment.transform.SetParent(transform, false);
                    _environment.transform.position = _environmentSpawnPosition.position;                    
                }
            }
            else
            {
                _environment = Instantiate(prefab);
                _environment.transform.SetParent(transform, false);
                _environment.transform.position = _environmentSpawnPosition.position;
            }
        }

        private void CreateGoal(GameObject prefab)
        {
            // This runs on MEC's Timing rather than this MonoBehaviour, so StopCoroutine in
            // UnloadAndDestroyAssets does not stop it.
            Timing.RunCoroutine(CreateGoal_Sequence(prefab));
        }

        private IEnumerator<float> CreateGoal_Sequence(GameObject prefab)
        {
            // The fence is keyed by boss type, so the goal spawns only after the peers reach the
            // fence for that mission.
            yield return Timing.WaitUntilDone(MultiplayerFence.Sync(_bossType.ToFence()));

            if (prefab == null)
            {
                yield break;
            }

            // Unity's null check catches a loader that was destroyed while the fence was pending.
            if (this == null)
            {
                yield break;
            }

            // Only the master spawns the goal, and the other peers receive it through
            // ReplicatePrepareGoal.
            if (Game.Mode.IsMaster())
            {
                PrefabId goalType;
                var token = new Renmelia.MultiplayerTokens.SaveablePrefab(MiniGuid.New());
                switch (_bossType)
                {
                    case MissionType.Eel:
                        goalType = BoltPrefabs.GOAL_EEL;
                        break;
                    case MissionType.Shark:
                        goalType = BoltPrefabs.GOAL_SHARK;
                        break;
                    case MissionType.GiantSquid:
                        goalType = BoltPrefabs.GOAL_SQUID;
                        break;
                    default:
                        goalType = BoltPrefabs.GOAL_EEL;
                        break;
                }

                var goal = MultiplayerMng.Instantiate<SaveablePrefab>(goalType, token).GetComponent<MissionGoalBase>();

                // When the spawned entity has no MissionGoalBase, nothing is prepared and
                // LoadedGoal is never raised.
                if (goal == null)
                {
                    yield break;
                }

                ReplicatedPrepareGoal(goal);
            }
        }

        private void PrepareGoal(MissionGoalBase goal)
        {
            // This runs on each peer that receives the goal. It parents the goal without keeping
            // its world position, then copies the spawn point's world position and rotation.
            _goal = goal.gameObject;
            _goal.transform.SetParent(transform, false);
            _goal.transform.position = _goalSpawnPosition.position;
            _goal.transform.rotation = _goalSpawnPosition.rotation;

            OnLoadedGoal(goal);
        }

        public void UnloadAndDestroyAssets()
        {
            if (_loadSequence != null)
            {
                StopCoroutine(_loadSequence);
                _loadSequence = null;
            }

            // Only the networked GiantSquid environment is destroyed here. A locally instantiated
            // environment is not touched by this method.
            if(!(_environment).IsNullOrDestroyed() && _bossType == MissionType.GiantSquid)
            {
                MultiplayerMng.DestroyMultiplayerEntity(_environment, DestroyDelay.SAFE);
            }

            // The null-conditional skips unloading when the manager singleton is already gone, for
            // example during teardown.
            Singleton<AssetBundleManager>.Instance?.UnloadAssetBundle(_missionAssetBundleName);
            Singleton<AssetBundleManager>.Instance?.UnloadAssetBundle(_missionAssetBundleName);
        }

        private void OnDestroy()
        {
            UnloadAndDestroyAssets();

            // Subscribers are cleared only after unloading, so a LoadFailed raised during teardown
            // could still reach them.
            Loaded = null;
            LoadedGoal = null;
            LoadFailed = null;
        }

        public void ReplicatedPrepareGoal(MissionGoalBase goal)
        {
            // The server posts the message to its peers and then prepares the goal locally.
            // Outside server mode, only the local preparation runs.
            if (Game.Mode.IsServer())
            {
                new ReplicatePrepareGoal { MissionLoader = this.GetComponent<SaveablePrefab>(), Goal = goal.GetComponent<SaveablePrefab>() }.Post();
            }

            PrepareGoal(goal);
        }

        /// <summary>
        /// The loader and the goal travel as their SaveablePrefab components, and each receiving
        /// peer looks the components up again and calls PrepareGoal.
        /// </summary>
        private class ReplicatePrepareGoal : I_MultiplayerMessage
        {
            [Replicate]
            public SaveablePrefab MissionLoader;

            [I_Replicate]
            public SaveablePrefab Goal;

            public override void OnPeer()
            {
                var loader = MissionLoader.GetComponent<MissionAssetLoader>();
                var goal = Goal.GetComponent<MissionGoalBase>();
                loader.PrepareGoal(goal);
            }
        }
    }
}
