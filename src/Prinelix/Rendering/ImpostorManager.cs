/*
 * Pools impostors and the RenderableProxy objects that dynamic impostors draw from. Static methods
 * forward to the instance set in Awake and return null or do nothing when none exists. Create
 * takes an impostor from the pool for its id, or instantiates the registered prefab, and parents
 * it under the active container. Release resets it and pushes it onto the stack keyed by its
 * ParentPrefabId. The proxy methods follow the same pop-or-instantiate, push-on-release pattern.
 * The manager also turns the billboard density option into BILLBOARD_DENSITY_STEP.
 */
using Renmelia;

namespace Prinelix.Rendering
{
    using System.Collections.Generic;
    using UnityEngine;
    using Sirenix.OdinInspector;
    using Events;

    public class ImpostorManager : SerializedMonoBehaviour
    {
        /// <summary>
        /// Static value set from the options: 1 for HIGH, 2 for MEDIUM, 3 for LOW.
        /// </summary>
        public static int BILLBOARD_DENSITY_STEP = 1;
        public static int MIN_BILLBOARD_DENSITY = 25;

        private const string IMPOSTOR_PREFABS_PATH = "Prefabs/StrandedObjects/Impostors";
        public const string IMPOSTOR_ASSETS_PATH = "Prefabs/Impostor Baking";
        public const string IMPOSTOR_SUFFIX = "_Impostor";
        public const int DYNAMIC_ID = -2; // custom id for dynamic impostors

        private static ImpostorManager _Instance;

        [SerializeField]
        private Transform _pooledProxyContainer;
        [SerializeField]
        private Transform _activeProxyContainer;
        [SerializeField]
        private Transform _pooledContainer;
        [SerializeField]
        private Transform _activeContainer;
        [SerializeField]
        private RenderableProxy _renderableProxyPrefab;

        [Header("Impostors")]
        [SerializeField]
        private Dictionary<int, ImpostorBase> _impostorPrefabs;

        /// <summary>
        /// Stacks of released impostors, keyed by ParentPrefabId and created on the first release
        /// for each id.
        /// </summary>
        private Dictionary<int, Stack<ImpostorBase>> _impostorPools = new Dictionary<int, Stack<ImpostorBase>>();

        // renderable object pools
        private Stack<RenderableProxy> _proxyPool = new Stack<RenderableProxy>();

        private void Awake()
        {
            // The last manager to awaken becomes the target of every static call.
            _Instance = this;
        }

        private void Start()
        {
            EventManager.AddListener<OptionsAppliedEvent>(this.EventManager_OptionsApplied);
        }

        private void OnDestroy()
        {
            EventManager.RemoveListener<OptionsAppliedEvent>(this.EventManager_OptionsApplied);
        }

        /// <summary>
        /// In local coop, a setting of 0 is raised to 1 before mapping. A value outside the three
        /// cases leaves the step unchanged.
        /// </summary>
        private void EventManager_OptionsApplied(OptionsAppliedEvent e)
        {
            var graphiscSetting = (int)Options.GraphicsSettings.BillboardDensity;
            if (MPExtensions.IsLocalCoop(Game.Mode))
            {
                graphiscSetting = Mathf.Max(graphiscSetting, 1);
            }

            switch ((Quality_LOW_HIGH)graphiscSetting)
            {
                case Quality_LOW_HIGH.HIGH: BILLBOARD_DENSITY_STEP = 1; break;
                case Quality_LOW_HIGH.MEDIUM: BILLBOARD_DENSITY_STEP = 2; break;
                case Quality_LOW_HIGH.LOW: BILLBOARD_DENSITY_STEP = 3; break;
            }
        }

        // renderable proxy
        public static RenderableProxy CreateRenderableProxy(Mesh mesh, Renderer renderer)
        {
            return _Instance?.CreateRenderableProxy_(mesh, renderer);
        }

        public static void ReleaseRenderableProxy(RenderableProxy proxy)
        {
            _Instance?.ReleaseRenderableProxy_(proxy);
        }

        /// <summary>
        /// Reused proxies keep the layer they got when they were instantiated, so only fresh ones
        /// set it. Mesh and materials are overwritten on each call.
        /// </summary>
        private RenderableProxy CreateRenderableProxy_(Mesh mesh, Renderer renderer)
        {
            RenderableProxy proxy;
            if (this._proxyPool.Count > 0)
            {
                proxy = _proxyPool.Pop();
            }
            else
            {
                proxy = Instantiate(this._renderableProxyPrefab);
                proxy.gameObject.layer = DynamicImposterManager.Instance.imposterLayer; // proxy is not in distant impostor container so sets own layer here
            }

            proxy.transform.SetParent(this._activeProxyContainer, false);
            proxy.MeshFilter.sharedMesh = mesh;
            proxy.Renderer.sharedMaterials = renderer.sharedMaterials;
            return proxy;
        }

        /// <summary>
        /// Mesh and materials stay assigned until the proxy is next handed out.
        /// </summary>
        private void ReleaseRenderableProxy_(RenderableProxy proxy)
        {
            proxy.transform.SetParent(this._pooledProxyContainer);
            this._proxyPool.Push(proxy);
        }

        // impostor
        public static ImpostorBase Create(int id)
        {
            return _Instance?.Pop(id);
        }

        /// <summary>
        /// For the dynamic id, a density of 0 or local coop returns the shared DummyImpostor
        /// instead of a real impostor. Otherwise the pool is tried first, then the prefab table. An
        /// id found in neither yields null.
        /// </summary>
        private ImpostorBase Pop(int id)
        {
            ImpostorBase prefab = null;
            if (id == DYNAMIC_ID)
            {
                if ((int)Options.GraphicsSettings.BillboardDensity == 0 || MPExtensions.IsLocalCoop(Game.Mode))
                   return DummyImpostor.Instance;
            }

            ImpostorBase instance = null;
            if (this._impostorPools.TryGetValue(id, out var pool) && pool.Count > 0)
            {
                instance = pool.Pop();
            }
            else if (this._impostorPrefabs.TryGetValue(id, out prefab))
            {
                instance = Instantiate(prefab);
            }

            if (instance != null)
            {
                instance.transform.SetParent(this._activeContainer, false);
                return instance;
            }

            return null;
        }

        public static void Release(ImpostorBase impostor)
        {
            _Instance?.Push(impostor);
        }

        /// <summary>
        /// Release runs first, so a dynamic impostor returns its proxies and texture. The transform
        /// and instance id are then reset, so a reused impostor starts clean.
        /// </summary>
        private void Push(ImpostorBase impostor)
        {
            impostor.Release();
            impostor.transform.SetParent(this._pooledContainer, false);
            impostor.transform.position = Vector3.zero;
            impostor.transform.rotation = Quaternion.identity;
            impostor.ParentInstanceId = 0;

            if (this._impostorPools.TryGetValue(impostor.ParentPrefabId, out var pool))
                pool.Push(impostor);
            else
            {
                pool = new Stack<ImpostorBase>();
                pool.Push(impostor);
                this._impostorPools.Add(impostor.ParentPrefabId, pool);
            }
        }
    }
}
