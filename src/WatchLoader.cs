/*
 * Loads the watch's 2D UI prefab and 3D model prefab from an asset bundle and hands their view
 * adapters to the watch controller. Start waits until level loading ends and Initialize has been
 * called, moves itself to the world origin with no parent, and finds the character's watch anchor.
 * It then runs Load_Sequence, which requests both prefabs in turn; callbacks instantiate them and
 * parent the 3D one to the anchor. Missing instances or adapters trigger UnloadAndDestroyAssets,
 * which also runs on destroy.
 */
using System.Collections;
using Prinelix;
using Prinelix.UI;
using Prinelix.Utilities;
using UnityEngine;

public class WatchLoader : MonoBehaviour, IIdleUntilInitialized
{
	public string BUNDLE_NAME = "watches/beepi.unity3d";

	[SerializeField] WatchController _watchController;

	private Transform _watchPosition;
	private Coroutine _loadSequence;

	private GameObject _2dView;
	private GameObject _3dView;

	private bool _assetIsLoaded;
	private bool _initialized;

	private void Awake()
	{
	}

	public bool IsInitialized {
		get {
			return _initialized;
		}
	}

	public void Initialize()
	{
		if (_initialized)
		{
			return;
		}

		_initialized = true;
	}

	IEnumerator Start()
	{
		// Initialize only sets this flag, so nothing loads until some caller invokes it.
		while (LevelLoader.IsLoading() || !_initialized)
		{
			yield return null;
		}

		transform.parent = null;
		transform.position = Vector3.zero;
		transform.rotation = Quaternion.Euler(Vector3.zero);

		_watchPosition = _watchController?.Player?.Character?.WatchPosition;

		if (_watchPosition == null)
		{
			Debug.LogError("WatchLoader:: No watch position found!");
			yield break;
		}

		_loadSequence = StartCoroutine(Load_Sequence());
		yield return _loadSequence;

		// A load callback leaves its view null if its prefab is null or if loading failed. This
		// check runs after both requests have finished.
		if (_2dView == null || _3dView == null)
		{
			LoadingFailed();
			yield break;
		}

		var watch2dView = _2dView.GetComponentInChildren<WatchViewAdapterBase>();
		var watch3dView = _3dView.GetComponentInChildren<WatchScreenViewAdapterBase>();

		if (watch2dView == null || watch3dView == null)
		{
			Debug.LogError("WatchLoader:: Failed to find watch components in loaded assets! Unloading and destroying any loaded assets.");
			UnloadAndDestroyAssets();
			yield break;
		}


		_watchController.Initialize(watch2dView, watch3dView);

		_assetIsLoaded = true;
		_loadSequence = null;
	}

	private IEnumerator Load_Sequence()
	{
		yield return AssetBundleManager.Instance.LoadAssetAsync<GameObject>("UI - Watch", BUNDLE_NAME, Create2dView, LoadingFailed);
		yield return AssetBundleManager.Instance.LoadAssetAsync<GameObject>("View - 3D Watch", BUNDLE_NAME, Create3dView, LoadingFailed);
	}

	void Create2dView(GameObject prefab)
	{
		if (prefab == null)
		{
			return;
		}

		_2dView = Instantiate(prefab);
	}

	void Create3dView(GameObject prefab)
	{
		if (prefab == null)
		{
			return;
		}

		_3dView = Instantiate(prefab);
		// The model is parented without keeping its world position, and its local position is then
		// zeroed, so it sits on the watch anchor.
		_3dView.transform.SetParent(_watchPosition.transform, false);
		_3dView.transform.localPosition = Vector3.zero;
	}

	private void LoadingFailed()
	{
		Debug.LogError("WatchLoader::LoadingFailed:: Failed to load watch assets! Unloading and destroying any loaded assets.");
		UnloadAndDestroyAssets();
	}

	private void UnloadAndDestroyAssets()
	{
		if (_loadSequence != null)
		{
			StopCoroutine(_loadSequence);
			_loadSequence = null;
		}

		_2dView.Destroy();
		_3dView.Destroy();

		// _assetIsLoaded is set only after the controller has received both views, so the bundle
		// is unloaded here only for a fully loaded watch.
		if (_assetIsLoaded)
		{
			AssetBundleManager.Instance?.UnloadAssetBundle(BUNDLE_NAME);
			AssetBundleManager.Instance?.UnloadAssetBundle(BUNDLE_NAME);

			_assetIsLoaded = false;
		}
	}

	private void OnDestroy()
	{
		UnloadAndDestroyAssets();
	}
}
