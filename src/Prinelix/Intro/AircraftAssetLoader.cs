/*
 * Fetches an aircraft prefab from an asset bundle, instantiates it under this object and, when
 * saved data is given, restores the new AircraftManager's state. OnCustomMapLoaded and Load both
 * start the same coroutine through LoadAssets. That coroutine waits on AssetBundleManager, which
 * is handed CreateAsset as the success callback and LoadingAssetsFailed as the failure callback.
 * Save and Load round-trip the manager's state under the "EndGameManager" key.
 * UnloadAndDestroyAssets undoes everything, both after a failed load and on destroy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Prinelix.Serialization;
using Prinelix.Serialization.Json;
using Prinelix.Utilities;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Prinelix.Intro
{
    public class AircraftAssetLoader : SaveablePrefab
    {
        [SerializeField]
        private string _assetBundleName;

        [SerializeField]
        private string _assetName;

        /// <summary>
        /// Handle of the running load coroutine, kept so UnloadAndDestroyAssets can stop a load
        /// that is still in progress.
        /// </summary>
        private Coroutine _loadSequence;

        private AircraftManager _aircraftManager;

        /// <summary>
        /// A fresh map has no saved state, so the aircraft is loaded with null data and the restore
        /// steps in the coroutine are skipped.
        /// </summary>
        public override void OnCustomMapLoaded()
        {
            base.OnCustomMapLoaded();
            LoadAssets(null);
        }

        public Coroutine LoadAssets(JObject data)
        {
            _loadSequence = StartCoroutine(LoadAssets_Sequence(data));
            return _loadSequence;
        }

        private void LoadingAssetsFailed()
        {
            Debug.LogError($"EndGameAssetLoader::LoadingAssetsFailed:: [{gameObject.name}] failed to load! Unloading and destroying any loaded assets.");
            UnloadAndDestroyAssets();
        }

        private void CreateAsset(GameObject prefab)
        {
            // A null prefab creates nothing and leaves _aircraftManager unset.
            if (prefab == null)
            {
                return;
            }

            var instance = Instantiate(prefab);
            _aircraftManager = instance.GetComponent<AircraftManager>();
            // Passing false keeps the prefab's local position, rotation and scale, now relative to
            // this loader, instead of its world values.
            _aircraftManager.transform.SetParent(transform, false);
        }

        public void UnloadAndDestroyAssets()
        {
            // The coroutine is stopped first so a pending load cannot create or restore an
            // instance after teardown.
            this.SafeStopCoroutine(_loadSequence);
            _loadSequence = null;

            if (!_aircraftManager.IsNullOrDestroyed())
            {
                BravaNia.Destroy(_aircraftManager.gameObject);
            }

            // The bundle is released by name even when no instance was created.
            AssetBundleManager.Instance?.UnloadAssetBundle(_assetBundleName);
        }

        private void OnDestroy()
        {
            UnloadAndDestroyAssets();
        }

        public override JObject Save()
        {
            var data = base.Save();
            
            data.AddField("Transform", JSerializer.Serialize(transform));
            var endGameManagerData = SavingUtilities.Save(_aircraftManager);
            data.AddField("EndGameManager", endGameManagerData);

            return data;
        }

        public override void Load(JObject data)
        {
            base.Load(data);
            
            transform.localPosition = Vector3.zero;
            CompleteTransformSerialization();

            var endGameManagerData = data.GetField("EndGameManager");

            // The aircraft is only loaded here when saved manager data exists and is not a JSON
            // null; otherwise Load creates no instance.
            if (endGameManagerData != null && endGameManagerData.IsNull() == false)
            {
                LoadAssets(endGameManagerData);
            }
        }

        private IEnumerator LoadAssets_Sequence(JObject data = null)
        {
            // The restore steps below run after this wait and use _aircraftManager, which only
            // CreateAsset assigns.
            yield return AssetBundleManager.Instance.LoadAssetAsync<GameObject>(_assetName, _assetBundleName, CreateAsset, LoadingAssetsFailed);

            if (data == null)
            {
                yield break;
            }

            // Two skipped frames give the new instance's Start time to run; AircraftManager builds
            // its stations in Start, and its Load only restores stations that already exist.
            yield return null;
            yield return null;
            
            // A private SimpleLoader is installed as the current LevelLoader so that actions
            // queued during AircraftManager.Load land in its lists and not in the previous
            // loader's; the previous loader is put back at the end.
            var previous = LevelLoader.CurrentLoader;
            var loader = new SimpleLoader();
            LevelLoader.CurrentLoader = loader;
            LevelLoader.CurrentLoader.IsLoading = true;
            _aircraftManager.Load(data);
            
            // The queued actions run in a fixed order: deferred first, then post, then physical.
            for (int i = 0; i < loader.DeferredLoading.Count; i++)
            {
                LoadingActionUtilities.ExecuteDeferredAction(loader.DeferredLoading[i]);
            }

            for (int i = 0; i < loader.PostLoading.Count; i++)
            {
                LoadingActionUtilities.ExecuteDeferredAction(loader.PostLoading[i]);
            }

            for (int i = 0; i < loader.PhysicalLoading.Count; i++)
            {
                LoadingActionUtilities.ExecuteDeferredAction(loader.PhysicalLoading[i]);
            }

            LevelLoader.CurrentLoader = previous;
        }
    }
}
