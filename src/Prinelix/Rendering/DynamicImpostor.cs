/*
 * Renders a group of meshes into a pooled render texture, which is shown on the impostor's own
 * billboard renderer. The texture is re-rendered only when the view has changed enough.
 * SetRenderables copies each source renderer into a RenderableProxy placed on the impostor layer,
 * then Refresh measures their combined bounds and scales the impostor to fit. UpdateImposter is
 * called from outside with camera data. Through NeedsUpdate, FitTexture, Render and
 * RenderImposter, it decides whether to redraw, keep or return the texture to
 * DynamicImposterManager. _lastCameraVector and _forceUpdate carry the decision state from one
 * call to the next.
 */
namespace Prinelix.Rendering
{
    using System.Collections.Generic;
    using UnityEngine;
    using Utilities;

    public class DynamicImpostor : ImpostorBase
    {
        /// <summary>
        /// Squared distance constant, so the value is 250 squared.
        /// </summary>
        public const float SQR_MAX_DISTANCE = 62500.0f;

        [Header("Renderables Debug")]
        private List<RenderableProxy> _renderableProxies = new List<RenderableProxy>();
        private Bounds _bounds;

        // texture
        private ImposterTexture _imposterTexture;
        public float zOffset = 0f;
        public int maxTextureSize = 256;
        /// <summary>
        /// The maxTextureSize used at the last FitTexture call. A mismatch means the size was
        /// changed and the texture must be reallocated.
        /// </summary>
        private int _lastTextureSize = 0;

        private bool _forceUpdate;

        // imposter particulars
        Vector3 _lastCameraVector = Vector3.zero;
        /// <summary>
        /// Full diagonal of the combined bounds. It is used both as the uniform scale of the
        /// billboard and as the size the rendering camera must frame.
        /// </summary>
        private float _maxSize;
        private Camera _renderingCamera;
        public float angleTolerance = 2.5f;
        public float distanceTolerance = 15f;

        // optimization constants
        public static float ANGLE_BIAS = 1f;
        public static float DISTANCE_BIAS = 1f;

        public Bounds Bounds => this._bounds;

        /// <summary>
        /// Registers with the manager, which drives UpdateImposter. The Contains check keeps a
        /// re-enabled or re-registered impostor from being listed twice.
        /// </summary>
        private void Start()
        {
            this._renderingCamera = DynamicImposterManager.Instance.imposterRenderingCamera;
            this._lastCameraVector = Vector3.zero;
            if (!DynamicImposterManager.Instance.Imposters.Contains(this))
                DynamicImposterManager.Instance.Imposters.Add(this);
        }

        private void OnDestroy()
        {
            this.Release();
            DynamicImposterManager.Instance.Imposters.Remove(this);
        }

        /// <summary>
        /// Proxies and texture go back to their pools before the base release runs.
        /// </summary>
        public override void Release()
        {
            this.ReleaseProxies();
            this.ReleaseTexture();
            base.Release();
        }

        public override void Refresh()
        {
            base.Refresh();
            this.ExtractRenderersAndBounds();
        }

        /// <summary>
        /// New proxies are appended to any existing ones; only Release clears the list. Refresh
        /// then recomputes the bounds from the whole list.
        /// </summary>
        public override void SetRenderables(IEnumerable<Renderer> renderers)
        {
            foreach (var renderer in renderers)
                this.CreateRenderableProxy(renderer);
            this.Refresh();
        }

        /// <summary>
        /// A renderer without a MeshFilter or mesh is logged and skipped, so the impostor simply
        /// omits it from the image.
        /// </summary>
        private void CreateRenderableProxy(Renderer renderer)
        {
            var mesh = renderer.GetComponent<MeshFilter>()?.sharedMesh;
            if (mesh == null)
            {
                Debug.LogError("No mesh.");
                return;
            }

            // The proxy reuses the source mesh and shared materials. It is placed on the impostor
            // layer, at this impostor's position and rotation, so only the impostor rendering
            // camera sees it.
            var proxy = ImpostorManager.CreateRenderableProxy(mesh, renderer);
            proxy.Renderer.gameObject.layer = DynamicImposterManager.Instance.imposterLayer;
            proxy.transform.position = this.transform.position;
            proxy.transform.rotation = this.transform.rotation;
            this._renderableProxies.Add(proxy);
        }

        private void ReleaseProxies()
        {
            foreach (var proxy in this._renderableProxies)
                ImpostorManager.ReleaseRenderableProxy(proxy);

            this._renderableProxies.Clear();
        }

        /// <summary>
        /// The bounds start empty. The first proxy replaces them rather than being encapsulated, so
        /// the origin is not pulled into the box. Example: proxy bounds with extents (1,2,2) give
        /// magnitude 3, so _maxSize is 6, the impostor moves to the box centre and gets scale
        /// (6,6,6).
        /// </summary>
        private void ExtractRenderersAndBounds()
        {
            this._bounds = new Bounds();

            foreach (var proxy in this._renderableProxies)
            {
                if (this._bounds.extents == Vector3.zero)
                    this._bounds = proxy.Renderer.bounds;
                else
                    this._bounds.Encapsulate(proxy.Renderer.bounds);
            }

            this._maxSize = this._bounds.extents.magnitude * 2;
            this.transform.position = this._bounds.center;

            // Detaching first makes localScale equal world scale. Re-parenting with the default
            // keeps that world scale, so the parent's scale cannot shrink or stretch the
            // billboard.
            var parent = this.transform.parent;
            this.transform.SetParent(null);
            this.transform.localScale = new Vector3(this._maxSize, this._maxSize, this._maxSize);
            this.transform.SetParent(parent);
        }

        public void ForceUpdate()
        {
            this._forceUpdate = true;
        }

        /// <summary>
        /// The entry condition reduces to active alone: with active false it becomes force
        /// &amp;&amp; !force. A forced update therefore waits until the billboard renderer is
        /// enabled. Visible impostors redraw when the view moved beyond tolerance, when forced, or
        /// when the texture is missing. Invisible ones inside the cache region redraw only under
        /// the preload behaviour and only when GetPreloadLock grants it. Otherwise the texture is
        /// returned when the impostor is outside the cache, in discard mode, or stale.
        /// </summary>
        public void UpdateImposter(IImpostorCameraData cameraData)
        {
            // Reads the first LOD renderer, so the impostor Lod must hold at least one renderer.
            var active = this.isActiveAndEnabled && this.Lod.Renderers[0].enabled;
            if ((this._forceUpdate || active) && !(this._forceUpdate && !active))
            {
                var cameraVector = this._bounds.center - cameraData.Camera.transform.position;

                var needsUpdate = this.NeedsUpdate(cameraData) || this._forceUpdate;
                if (cameraData.IsVisible(this._bounds))
                {
                    if (needsUpdate || this.IsTextureInvalid())
                    {
                        this.FitTexture();
                        this.Render(cameraData.Camera);
                        this._lastCameraVector = cameraVector;
                        this._forceUpdate = false;
                    }
                }
                else
                {
                    var isInCache = cameraData.IsVisibleInCache(this._bounds);
                    if (isInCache && DynamicImposterManager.Instance.cachingBehaviour == DynamicImposterManager.CachingBehaviour.preloadAndCacheInvisibleImposters)
                    {
                        if ((needsUpdate || this.IsTextureInvalid()) && DynamicImposterManager.Instance.GetPreloadLock())
                        {
                            this.FitTexture();
                            this.Render(cameraData.Camera);
                            this._lastCameraVector = cameraVector;
                            this._forceUpdate = false;
                        }
                    }
                    else if (!isInCache || DynamicImposterManager.Instance.cachingBehaviour == DynamicImposterManager.CachingBehaviour.discardInvisibleImpostors || needsUpdate)
                        this.ReleaseTexture();
                }
            }
        }

        /// <summary>
        /// Example: an angleTolerance of 2.5 with bias 1 allows 2.5 degrees of drift. A
        /// distanceTolerance of 15 allows 15 percent of the last distance, so at a last distance of
        /// 100 a change of more than 15 units triggers a redraw.
        /// </summary>
        private bool NeedsUpdate(IImpostorCameraData cameraData)
        {
            var cameraVector = this._bounds.center - cameraData.Camera.transform.position;
            var angleDif = Vector3.Angle(cameraVector, this._lastCameraVector);
            var distanceDif = Mathf.Abs(cameraVector.magnitude - this._lastCameraVector.magnitude);

            var angleToleranceValue = this.angleTolerance * ANGLE_BIAS;
            var distanceToleranceValue = this._lastCameraVector.magnitude * ((this.distanceTolerance * DISTANCE_BIAS) / 100);
            return angleToleranceValue < angleDif || distanceToleranceValue < distanceDif;
        }

        public void Render(Camera camera)
        {
            // The billboard is turned so its forward axis points from the camera to the impostor.
            // It then faces the viewer at the same angle the texture is rendered from.
            this.Lod.Renderers.FirstOrDefault_NonAlloc().transform.rotation = Quaternion.LookRotation(this.transform.position - camera.transform.position, Vector3.up);
            this.RenderImposter(camera);
        }

        /// <summary>
        /// Does nothing until FitTexture has supplied a texture.
        /// </summary>
        private void RenderImposter(Camera camera)
        {
            if (this._imposterTexture == null)
                return;

            if (this._renderingCamera == null)
                this._renderingCamera = DynamicImposterManager.Instance.imposterRenderingCamera;

            // The rendering camera takes the viewer's position and looks at the bounds centre, so
            // the texture shows the object from the viewer's angle.
            this._renderingCamera.transform.position = camera.transform.position;
            this._renderingCamera.transform.LookAt(this._bounds.center);

            // Only the impostor layer is drawn, which limits the image to the proxies.
            this._renderingCamera.cullingMask = 1 << DynamicImposterManager.Instance.imposterLayer;

            var cameraVectorMagnitude = (camera.transform.position - this._bounds.center).magnitude;

            this._renderingCamera.orthographic = false;
            var distanceToImpostor = (camera.transform.position - this.transform.position).magnitude;
            // The field of view is the angle that an object of size _maxSize subtends at this
            // distance. Example: size 6 at distance 30 gives 2*atan(0.1), about 11.4 degrees.
            var fov = 2 * Mathf.Atan(this._maxSize / (2 * distanceToImpostor)) * Mathf.Rad2Deg;
            this._renderingCamera.fieldOfView = fov;
            // Near and far planes bracket the object by _maxSize on each side of its centre
            // distance.
            this._renderingCamera.nearClipPlane = cameraVectorMagnitude - this._maxSize;
            this._renderingCamera.farClipPlane = cameraVectorMagnitude + this._maxSize;

            this._renderingCamera.targetTexture = this._imposterTexture.texture;

            // Proxies are enabled only around this Render call, so no other camera draws them.
            foreach (var proxy in this._renderableProxies)
                proxy.Renderer.enabled = true;
            this._renderingCamera.Render();
            foreach (var proxy in this._renderableProxies)
                proxy.Renderer.enabled = false;

            // Clearing the target stops later renders of this shared camera from writing into this
            // impostor's texture.
            this._renderingCamera.targetTexture = null;
        }

        /// <summary>
        /// Reallocates when the texture is missing or when maxTextureSize differs from the size
        /// used last time.
        /// </summary>
        private void FitTexture()
        {
            if (this.IsTextureInvalid() || this._lastTextureSize != this.maxTextureSize)
                this.AdjustTextureSize(this.maxTextureSize);
            this._lastTextureSize = this.maxTextureSize;
        }

        /// <summary>
        /// A still-valid texture of a different size is handed back to the manager before a new one
        /// is requested. The new texture and the _ZOffset value are then written into each LOD
        /// renderer's material. Accessing renderer.material gives each renderer its own material
        /// instance.
        /// </summary>
        private void AdjustTextureSize(int size)
        {
            if (!this.IsTextureInvalid() && this._imposterTexture.size == size)
                return;

            if (this._imposterTexture != null)
            {
                if (!this.IsTextureInvalid())
                    DynamicImposterManager.Instance.ReleaseRenderTexture(this._imposterTexture);
                this._imposterTexture = null;
            }

            this._imposterTexture = DynamicImposterManager.Instance.GetRenderTexture(this, size);
            for (var i = 0; i < this.Lod.Renderers.Length; i++)
            {
                var renderer = this.Lod.Renderers[i];
                renderer.material.mainTexture = this._imposterTexture.texture;
                renderer.material.SetFloat("_ZOffset", this.zOffset);
            }
        }

        /// <summary>
        /// Returns the texture to the manager at most once, because the field is cleared
        /// afterwards.
        /// </summary>
        private void ReleaseTexture()
        {
            if (this.IsTextureInvalid())
                return;

            DynamicImposterManager.Instance.ReleaseRenderTexture(this._imposterTexture);
            this._imposterTexture = null;
        }

        /// <summary>
        /// Also true when the wrapper exists but its Unity texture has been destroyed.
        /// </summary>
        private bool IsTextureInvalid()
        {
            return this._imposterTexture == null || this._imposterTexture.texture == null;
        }
    }
}
