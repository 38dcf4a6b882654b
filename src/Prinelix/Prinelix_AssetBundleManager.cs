namespace Prinelix
{
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using UnityEngine;
    using UnityEngine.Networking;
    /// <summary>
    /// `AssetBundleManager` is an extended class of the `Singleton` and is responsible for managing the lifecycle of asset bundles.
    /// It handles loading and unloading asset bundles as well as the assets contained within, which are loaded as needed.
    /// </summary>
    public class AssetBundleManager : Singleton<AssetBundleManager>
    {
        // Properties...
        #region Properties...
        /// <summary>
        /// `IsLoading` is a boolean as to whether or not one or more asset bundles are loading.
        /// </summary>
        public static bool IsLoading => Instance?._operations.Count > 0;
        #endregion

        // Implementation...
        #region Implementation...
        /// <summary>
        /// `OnDestroy` is called when this object is destroyed. It unloads all asset bundles before the base
        /// `Singleton` clean-up runs.
        /// </summary>
        protected override void OnDestroy()
        {
            // Pending operations are aborted and bundles unloaded while this instance's state is
            // still intact, before the Singleton base runs its own teardown.
            UnloadAllAssetBundles();
            base.OnDestroy();
        }

        /// <summary>
        /// `Update` is called every frame within the Unity graphics engine and provides a custom implementation for the specified object of the script.
        /// We only use this function here to load/unload asset bundles on the fly.
        /// </summary>
        private void Update()
        {
            // An index loop, because finished operations are removed mid-pass; the index advances
            // only when nothing was removed. Operations update in insertion order, so a bundle
            // load queued before its asset loads is serviced first in each frame.
            var index = 0;
            while (index < _operations.Count)
            {
                var operation = _operations[index];
                operation.DoUpdate();
                if (operation.IsDone == true)
                {
                    // Removed before processing, so the scan in ProcessFinishedOperation and any
                    // UnloadAssetBundle call it makes no longer see this operation.
                    _operations.RemoveAt(index);
                    ProcessFinishedOperation(operation);
                }
                else
                {
                    index++;
                }
            }
        }

        /// <summary>
        /// `ProcessFinishedOperation` is received from the update function and is responsible for processing 
        /// a `LoadOperationBase` from the internal `List` of operations.
        /// </summary>
        private void ProcessFinishedOperation(LoadOperationBase operation)
        {
            // If the bundle entry was removed while loading, the loaded result is dropped here.
            if (operation is LoadAssetBundleOperation loadOperation)
            {
                _bundles.TryGetValue(loadOperation.AssetBundleName, out var bundle);
                if (bundle == null)
                {
                    return;
                }
                // A finished, non-aborted load without a bundle counts as a failure. The entry is
                // dropped, and every asset operation waiting on that name is failed, so it
                // finishes next frame instead of polling for a bundle that never arrives.
                if (loadOperation.AssetBundle == null && loadOperation.Aborted == false)
                {
                    _bundles.Remove(loadOperation.AssetBundleName);
                    foreach (var pending in _operations)
                    {
                        if (pending is LoadAssetFromBundleOperation assetOperation && pending.AssetBundleName == loadOperation.AssetBundleName)
                        {
                            assetOperation.Fail();
                        }
                    }
                    return;
                }
                // Publishing the bundle here lets waiting asset operations start their requests on
                // their next DoUpdate.
                bundle.AssetBundle = loadOperation.AssetBundle;
            }
            // An aborted asset load still holds the reference taken in LoadAsset, so that
            // reference is released here.
            if (operation is LoadAssetFromBundleOperation && operation.Aborted)
            {
                UnloadAssetBundle(operation.AssetBundleName);
            }
        }

        /// <summary>
        /// `LoadAssetBundle` is a function responsible for loading the given asset bundle name from disk.
        /// </summary>
        private void LoadAssetBundle(string assetBundleName)
        {
            // Repeat requests only increment ReferenceCount. The first request adds an entry whose
            // AssetBundle stays null until its load finishes.
            _bundles.TryGetValue(assetBundleName, out var bundle);
            if (bundle != null)
            {
                bundle.ReferenceCount++;
                return;
            }
            _bundles.Add(assetBundleName, new Bundle());
            _operations.Add(new LoadAssetBundleOperation(assetBundleName));
        }

        /// <summary>
        /// `UnloadAssetBundle` is a function responsible for unloading the given asset bundle name.
        /// </summary>
        public void UnloadAssetBundle(string assetBundleName)
        {
            _bundles.TryGetValue(assetBundleName, out var bundle);
            if (bundle == null)
            {
                return;
            }
            // When this release would bring the count to zero, in-flight operations for the
            // bundle, matched case-insensitively, are aborted first.
            if (bundle.ReferenceCount - 1 == 0)
            {
                foreach (var operation in _operations)
                {
                    if (operation.AssetBundleName.Equals(assetBundleName, System.StringComparison.InvariantCultureIgnoreCase) == true)
                    {
                        operation.Abort();
                        if (operation is LoadAssetFromBundleOperation)
                        {
                            // Returns without decrementing. The aborted asset operation then
                            // finishes in Update, and ProcessFinishedOperation calls back here to
                            // complete the release.
                            return;
                        }
                    }
                }
            }
            // At zero the bundle is unloaded and forgotten, and Resources.UnloadUnusedAssets then
            // frees assets nothing references any more.
            if (--bundle.ReferenceCount == 0)
            {
                bundle.Unload();
                _bundles.Remove(assetBundleName);
                Resources.UnloadUnusedAssets();
            }
        }

        /// <summary>
        /// `UnloadAllAssetBundles` is a function responsible for iterating over and unloading all loaded asset bundles.
        /// </summary>
        private void UnloadAllAssetBundles()
        {
            // Stops the LoadAsset_Sequence coroutines, so no completed or failed callback runs
            // after teardown.
            StopAllCoroutines();
            foreach (var operation in _operations)
            {
                // Abort is idempotent, so operations already aborted by UnloadAssetBundle are
                // unaffected. The list itself is not cleared.
                operation.Abort();
            }
            foreach (var bundle in _bundles.Values.Reverse())
            {
                bundle.Unload();
            }
            _bundles.Clear();
            Resources.UnloadUnusedAssets();
            Debug.Log(DEBUG_HEADER + "Unloaded all asset bundles.");
        }

        /// <summary>
        /// `GetAssetBundle` is a function responsible for returning an `AssetBundle` based upon the given `name`.
        /// </summary>
        public AssetBundle GetAssetBundle(string assetBundleName)
        {
            // Returns null both for unknown names and for bundles whose load has not finished.
            _bundles.TryGetValue(assetBundleName, out var bundle);
            return bundle?.AssetBundle;
        }

        /// <summary>
        /// `LoadAsset` is a function responsible for loading a `LoadAssetFromBundleOperationBase` from an asset bundle based on the given parameters.
        /// </summary>
        private LoadAssetFromBundleOperationBase LoadAsset(string assetName, string assetBundleName)
        {
            // Each asset load takes one bundle reference. That reference is released only through
            // UnloadAssetBundle, not when the asset finishes.
            LoadAssetBundle(assetBundleName);
            var operation = new LoadAssetFromBundleOperation(assetName, assetBundleName);
            // Queued after any bundle operation that LoadAssetBundle just added, so Update
            // services the bundle load first.
            _operations.Add(operation);
            return operation;
        }

        /// <summary>
        /// `LoadAssetAsync` is a templated function and returns a `Coroutine`. This function is responsible for
        /// loading an asset from asset bundle asynchronously allowing other functions and assets to load.
        /// </summary>
        public Coroutine LoadAssetAsync<TObject>(string assetName, string assetBundleName, System.Action<TObject> completed, System.Action failed) where TObject : Object
        {
            // Runs on this manager, so StopAllCoroutines in UnloadAllAssetBundles ends it.
            return StartCoroutine(LoadAsset_Sequence(assetName, assetBundleName, completed, failed));
        }
        
        /// <summary>
        /// `LoadAsset_Sequence` is a templated function responsible for managing the loading sequence of an asset from an asset bundle.
        /// </summary>
        public IEnumerator LoadAsset_Sequence<TObject>(string assetName, string assetBundleName, System.Action<TObject> completed, System.Action failed) where TObject : Object
        {
            var startTime = Time.realtimeSinceStartup;
            // The frame number serves only as a log id; several loads started in the same frame
            // share it.
            var id = Time.frameCount;
            var operation = LoadAsset(assetName, assetBundleName);
            // Polled once per frame. A failed bundle load ends the wait through Fail.
            while (!operation.IsDone)
            {
                yield return null;
            }
            // An aborted load invokes neither completed nor failed.
            if (operation.Aborted)
            {
                Debug.Log(DEBUG_HEADER + $"Aborted loading asset [{assetName}] from asset bundle [{operation.AssetBundleName}], Id: {id}");
            }
            else
            {
                var asset = operation.GetAsset<TObject>();
                // A null asset covers a missing name, a type that is not TObject, and a bundle
                // that failed so that no request was made.
                if (asset != null)
                {
                    Debug.Log(DEBUG_HEADER + $"<color=green>Loaded asset</color> [{assetName}] in {Time.realtimeSinceStartup - startTime} seconds, Id: {id}");
                    completed?.Invoke(asset);
                }
                else
                {
                    Debug.LogError(DEBUG_HEADER + $"<color=red>Failed to load asset</color> [{assetName}] from asset bundle [{assetBundleName}]! Id: {id}");
                    failed?.Invoke();
                }
            }
        }
        #endregion

        // Data...
        #region Data...
        private Dictionary<string, Bundle> _bundles = new Dictionary<string, Bundle>();
        private List<LoadOperationBase> _operations = new List<LoadOperationBase>();
        private static readonly string DEBUG_HEADER = "<color=yellow>AssetBundleManager::</color> ";
        #endregion
    }

    /// <summary>
    /// `LoadOperationBase` is an abstract base class for a `LoadAssetBundleOperation` and a `LoadAssetFromBundleOperationBase`.
    /// This class declares the abstract `DoUpdate` called by the `AssetBundleManager` and holds the asset bundle name.
    /// </summary>
    public abstract class LoadOperationBase
    {
        // Properties...
        #region Properties...
        /// <summary>
        /// `Aborted` is a boolean as to whether or not this operation has been aborted.
        /// </summary>
        public bool Aborted { get; private set; }

        /// <summary>
        /// `IsDone` is an abstract boolean as to whether or not this load operation is complete.
        /// This variable is overriden within the inherited classes `LoadAssetBundleOperation` and `LoadAssetFromBundleOperation`.
        /// </summary>
        public abstract bool IsDone { get; }

        /// <summary>
        /// `Loaded` is an abstract boolean as to whether or not the request of this operation has finished. It is overridden in the
        /// inherited classes `LoadAssetBundleOperation` and `LoadAssetFromBundleOperation`.
        /// </summary>
        public abstract bool Loaded { get; }

        /// <summary>
        /// `AssetBundleName` is an automatic getter property for the asset bundle name string.
        /// </summary>
        public string AssetBundleName { get; }
        #endregion

        // Implementation...
        #region Implementation...
        /// <summary>
        /// `Class constructor override` is the constructor override for this class and the base class `LoadOperationBase`.
        /// This constructor accepts the asset bundle name as a string.
        /// </summary>
        protected LoadOperationBase(string assetBundleName)
        {
            AssetBundleName = assetBundleName;
        }

        /// <summary>
        /// `DoUpdate` is an abstract function called every frame from the `AssetBundleManager` to advance this operation.
        /// </summary>
        public abstract void DoUpdate();

        /// <summary>
        /// `Abort` is a non-virtual function responsible for aborting this operation. It marks the operation as aborted once
        /// and then calls the virtual function `OnAborted`.
        /// </summary>
        public void Abort()
        {
            // OnAborted runs at most once, even when UnloadAssetBundle and UnloadAllAssetBundles
            // both abort the same operation.
            if (Aborted == true)
            {
                return;
            }
            Aborted = true;
            OnAborted();
        }

        /// <summary>
        /// `OnAborted` is a virtual function called once when this operation is aborted, allowing inherited classes
        /// to release their resources.
        /// </summary>
        protected virtual void OnAborted()
        {
        }
        #endregion
    }

    /// <summary>
    /// `LoadAssetBundleOperation` is an inherited class of the abstract base class `LoadOperationBase`. `LoadOperationBase` provides us
    /// with the ability to check whether these operations are done and loaded. This class handles the loading process
    /// for asset bundles loaded and ran within the `AssetBundleManager`.
    /// </summary>
    public class LoadAssetBundleOperation : LoadOperationBase
    {
        // Properties...
        #region Properties...
        /// <summary>
        /// <inheritdoc cref="LoadOperationBase.IsDone"/>
        /// </summary>
        public override bool IsDone => (_request != null && _request.isDone == true) || Aborted == true;

        /// <summary>
        /// <inheritdoc cref="LoadOperationBase.Loaded"/>
        /// </summary>
        public override bool Loaded => _request != null && _request.isDone == true;

        /// <summary>
        /// `AssetBundle` is an automatic getter property that references the loaded asset bundle. The asset bundle is set within
        /// `DoUpdate` once the request has finished. This class adheres a similar structure to 
        /// the `LoadAssetFromBundleOperation` as it is inherited from the `LoadOperationBase`. 
        /// </summary>
        public AssetBundle AssetBundle { get; private set; }
        #endregion
        
        // Implementation...
        #region Implementation...
        /// <summary>
        /// `Class constructor` is only constructor for our `LoadAssetBundleOperation` class and the required 
        /// argument is the name of the asset bundle to load from the asset bundles folder.
        /// </summary>
        public LoadAssetBundleOperation(string assetBundleName)
            : base(assetBundleName)
        {
            var url = Path.Combine(FilePath.ASSET_BUNDLES_FOLDER, AssetBundleName);
            _uwr = UnityWebRequestAssetBundle.GetAssetBundle("file://" + url);
            _request = _uwr.SendWebRequest();
        }

        /// <summary>
        /// <inheritdoc cref="LoadOperationBase.DoUpdate"/>
        /// </summary>
        public override void DoUpdate()
        {
            // After an abort the request has been disposed, so it is not touched again.
            if (Aborted == true)
            {
                return;
            }
            if (_request.isDone == false)
            {
                return;
            }
            // Errors are only logged. A null AssetBundle after this is what
            // ProcessFinishedOperation reports as a failed load.
            if (_uwr.isNetworkError == true || _uwr.isHttpError == true)
            {
                Debug.LogError(_uwr.error);
            }
            AssetBundle = DownloadHandlerAssetBundle.GetContent(_uwr);
            // The body runs to this point only once: Update checks IsDone straight after this call
            // and removes the operation in the same pass.
            _uwr.Dispose();
        }
        
        /// <summary>
        /// <inheritdoc cref="LoadOperationBase.OnAborted"/>
        /// </summary>
        protected override void OnAborted()
        {
            _uwr.Abort();
            _uwr.Dispose();
            base.OnAborted();
        }
        #endregion

        // Data...
        #region Data...
        private readonly UnityWebRequest _uwr;
        private readonly UnityWebRequestAsyncOperation _request;
        #endregion
    }

    /// <summary>
    /// `LoadAssetFromBundleOperationBase` is an inherited class of the abstract class `LoadOperationBase`. `LoadOperationBase` provides us
    /// with the ability to check whether these operations are done and loaded. The responsibility of this class is to declare a
    /// function to obtain an asset from an asset bundle that we have previously loaded.
    /// </summary>
    public abstract class LoadAssetFromBundleOperationBase : LoadOperationBase
    {
        // Implementation...
        #region Implementation...
        /// <summary>
        /// <inheritdoc cref="LoadOperationBase(string)"/>
        /// </summary>
        protected LoadAssetFromBundleOperationBase(string assetBundleName)
            : base(assetBundleName)
        {
        }

        /// <summary>
        /// `GetAsset` is a templated function and returns an `Object`. This function is responsible for obtaining an asset from an asset bundle
        /// that we have previously loaded.
        /// </summary>
        public abstract TObject GetAsset<TObject>() where TObject : Object;
        #endregion
    }

    /// <summary>
    /// `LoadAssetFromBundleOperation` is an inherited class of the abstract class `LoadAssetFromBundleOperationBase`.
    /// The responsibility of this class is to load a single named asset from an asset bundle once that bundle is available.
    /// </summary>
    public class LoadAssetFromBundleOperation : LoadAssetFromBundleOperationBase
    {
        // Properties...
        #region Properties...
        /// <summary>
        /// <inheritdoc cref="LoadOperationBase.IsDone"/>
        /// </summary>
        public override bool IsDone => _request?.isDone ?? (Aborted || _failed);

        /// <summary>
        /// <inheritdoc cref="LoadOperationBase.Loaded"/>
        /// </summary>
        public override bool Loaded => _request != null && _request.isDone == true;

        /// <summary>
        /// `AssetName` is an automatic getter property for the name of the asset to load.
        /// </summary>
        public string AssetName { get; }
        #endregion
        
        // Implementation...
        #region Implementation...
        /// <summary>
        /// `Class constructor` is the constructor for this class and is responsible for constructing this class with the given parameters.
        /// This class provides methods of managing asset bundles loaded previously.
        /// </summary>
        public LoadAssetFromBundleOperation(string assetName, string assetBundleName) : base(assetBundleName)
        {
            AssetName = assetName;
        }
        
        /// <summary>
        /// <inheritdoc cref="LoadOperationBase.DoUpdate"/>
        /// </summary>
        public override void DoUpdate()
        {
            // Once the asset request exists, IsDone follows the request and there is nothing left
            // to do here.
            if (_request != null)
            {
                return;
            }
            // Waits until ProcessFinishedOperation publishes the bundle. Until then _request stays
            // null, and IsDone depends only on Aborted or Fail.
            var assetBundle = AssetBundleManager.Instance.GetAssetBundle(AssetBundleName);
            if (assetBundle != null)
            {
                _request = assetBundle.LoadAssetAsync(AssetName);
            }
        }
        
        /// <summary>
        /// <inheritdoc cref="LoadOperationBase.OnAborted"/>
        /// </summary>
        protected override void OnAborted()
        {
            base.OnAborted();
        }

        /// <summary>
        /// `Fail` marks this operation as done without an asset because its asset bundle could not be loaded.
        /// </summary>
        internal void Fail()
        {
            // With no request, IsDone becomes true and GetAsset returns null.
            _failed = true;
        }

        /// <summary>
        /// <inheritdoc cref="LoadAssetFromBundleOperationBase.GetAsset{TObject}"/>
        /// </summary>
        public override TObject GetAsset<TObject>()
        {
            // The `as` cast yields null when the loaded object is not a TObject.
            return _request != null && _request.isDone == true ? _request.asset as TObject : default;
        }
        #endregion

        // Data...
        #region Data...
        private AssetBundleRequest _request;
        private bool _failed;
        #endregion
    }
}
