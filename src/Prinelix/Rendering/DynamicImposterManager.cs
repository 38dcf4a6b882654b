// The game's manager of dynamic impostors: the camera and layer they are rendered with, a pool of their render textures, and their update each frame.
using System.Collections.Generic;
using UnityEngine;

namespace Prinelix.Rendering
{
    /// <summary>
    /// Renders each registered DynamicImpostor from the main camera once a frame as needed. Render
    /// textures are pooled by size. Impostors out of view are kept warm, dropped, or left as they
    /// are, as cachingBehaviour says; preloading renders at most preloadsPerFrame of them a frame.
    /// </summary>
    public class DynamicImposterManager : Singleton<DynamicImposterManager>
    {
        public enum CachingBehaviour
        {
            preloadAndCacheInvisibleImposters,
            cacheInvisibleImposters,
            discardInvisibleImpostors
        }

        public Camera imposterRenderingCamera;
        public int imposterLayer;
        public CachingBehaviour cachingBehaviour = CachingBehaviour.cacheInvisibleImposters;
        public int preloadsPerFrame = 1;

        /// <summary>
        /// The caching camera's view is wider than the main camera's by this many degrees.
        /// </summary>
        public float cachingFieldOfViewMargin = 30f;

        private readonly List<DynamicImpostor> _imposters = new List<DynamicImpostor>();
        private readonly Dictionary<int, Stack<ImposterTexture>> _texturePool = new Dictionary<int, Stack<ImposterTexture>>();
        private Camera _cachingCamera;
        private ImpostorCameraData _cameraData;
        private int _preloadsLeft;

        public List<DynamicImpostor> Imposters => _imposters;

        /// <summary>
        /// True while this frame may still render an impostor that is out of view; each true
        /// answer uses one of the frame's preloads.
        /// </summary>
        public bool GetPreloadLock()
        {
            if (_preloadsLeft <= 0)
                return false;

            _preloadsLeft--;
            return true;
        }

        public ImposterTexture GetRenderTexture(DynamicImpostor owner, int size)
        {
            ImposterTexture imposterTexture;
            if (_texturePool.TryGetValue(size, out Stack<ImposterTexture> pool) && pool.Count > 0)
            {
                imposterTexture = pool.Pop();
            }
            else
            {
                imposterTexture = new ImposterTexture();
                imposterTexture.size = size;
                imposterTexture.texture = new RenderTexture(size, size, 16);
                imposterTexture.w = size;
                imposterTexture.h = size;
                imposterTexture.createdTime = Time.frameCount;
            }

            imposterTexture.owner = owner;
            imposterTexture.lastUsedTime = Time.frameCount;
            return imposterTexture;
        }

        public void ReleaseRenderTexture(ImposterTexture imposterTexture)
        {
            if (imposterTexture == null)
                return;

            imposterTexture.owner = null;
            if (!_texturePool.TryGetValue(imposterTexture.size, out Stack<ImposterTexture> pool))
            {
                pool = new Stack<ImposterTexture>();
                _texturePool.Add(imposterTexture.size, pool);
            }
            pool.Push(imposterTexture);
        }

        private void LateUpdate()
        {
            Camera camera = Camera.main;
            if (camera == null || imposterRenderingCamera == null)
                return;

            if (_cameraData == null || _cameraData.Camera != camera)
            {
                if (_cachingCamera == null)
                {
                    GameObject cachingCameraObject = new GameObject("ImpostorCachingCamera");
                    cachingCameraObject.transform.SetParent(transform, false);
                    _cachingCamera = cachingCameraObject.AddComponent<Camera>();
                    _cachingCamera.enabled = false;
                }
                _cameraData = new ImpostorCameraData(camera, _cachingCamera);
            }

            _cachingCamera.transform.position = camera.transform.position;
            _cachingCamera.transform.rotation = camera.transform.rotation;
            _cachingCamera.fieldOfView = Mathf.Min(179f, camera.fieldOfView + cachingFieldOfViewMargin);
            _cachingCamera.nearClipPlane = camera.nearClipPlane;
            _cachingCamera.farClipPlane = camera.farClipPlane;
            _cachingCamera.aspect = camera.aspect;

            _cameraData.Update();
            _preloadsLeft = preloadsPerFrame;

            for (int i = _imposters.Count - 1; i >= 0; i--)
            {
                DynamicImpostor impostor = _imposters[i];
                if (impostor == null)
                {
                    _imposters.RemoveAt(i);
                    continue;
                }
                impostor.UpdateImposter(_cameraData);
            }
        }
    }
}
