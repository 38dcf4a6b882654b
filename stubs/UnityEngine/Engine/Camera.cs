// Stand-in for UnityEngine.Camera: holds its settings, draws nothing, and projects points with a real pinhole (or orthographic) model.
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

    [System.Flags]
    public enum DepthTextureMode { None = 0, Depth = 1, DepthNormals = 2, MotionVectors = 4 }

    public enum RenderingPath { UsePlayerSettings = -1, VertexLit = 0, Forward = 1, DeferredLighting = 2, DeferredShading = 3 }

    public enum OpaqueSortMode { Default = 0, FrontToBack = 1, NoDistanceSort = 2 }

    public class Camera : Behaviour, ISerializationCallbackReceiver
    {
        public delegate void CameraCallback(Camera cam);

        public static CameraCallback onPreCull;
        public static CameraCallback onPreRender;
        public static CameraCallback onPostRender;

        private static readonly List<Camera> s_All = new List<Camera>();
        private static Camera s_Current;

        private Matrix4x4 m_Projection;
        private bool m_CustomProjection;
        private Matrix4x4 m_WorldToCamera;
        private bool m_CustomWorldToCamera;
        private float[] m_LayerCullDistances = new float[32];
        private Dictionary<CameraEvent, List<CommandBuffer>> m_Buffers = new Dictionary<CameraEvent, List<CommandBuffer>>();

        void ISerializationCallbackReceiver.OnBeforeSerialize() { }

        // Instantiate copies a built-in component's fields one to one; this gives the copy its own state instead of the original's.
        void ISerializationCallbackReceiver.OnAfterDeserialize()
        {
            var own = new Dictionary<CameraEvent, List<CommandBuffer>>();
            foreach (var kv in m_Buffers) own[kv.Key] = new List<CommandBuffer>(kv.Value);
            m_Buffers = own;
        }

        static Camera()
        {
            EngineLoop.Resetting += () =>
            {
                s_All.Clear();
                s_Current = null;
                onPreCull = null;
                onPreRender = null;
                onPostRender = null;
            };
        }

        public Camera()
        {
            s_All.Add(this);
        }

        private static List<Camera> Live()
        {
            s_All.RemoveAll(c => c == null);
            var live = new List<Camera>();
            foreach (Camera c in s_All)
            {
                if (c.enabled && c.gameObject != null && c.gameObject.IsLive) live.Add(c);
            }
            return live;
        }

        /// <summary>The first enabled camera tagged "MainCamera".</summary>
        public static Camera main
        {
            get
            {
                foreach (Camera c in Live())
                    if (c.CompareTag("MainCamera")) return c;
                return null;
            }
        }

        public static Camera current => s_Current;
        public static Camera[] allCameras => Live().ToArray();
        public static int allCamerasCount => Live().Count;

        public static int GetAllCameras(Camera[] cameras)
        {
            List<Camera> live = Live();
            int n = System.Math.Min(cameras.Length, live.Count);
            for (int i = 0; i < n; i++) cameras[i] = live[i];
            return n;
        }

        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public int eventMask { get; set; } = -1;
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
        public RenderTexture targetTexture { get; set; }
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
        public DepthTextureMode depthTextureMode { get; set; }
        public RenderingPath renderingPath { get; set; } = RenderingPath.UsePlayerSettings;
        public RenderingPath actualRenderingPath => renderingPath == RenderingPath.UsePlayerSettings ? RenderingPath.Forward : renderingPath;
        public bool allowHDR { get; set; } = true;
        public bool allowMSAA { get; set; } = true;
        public bool useOcclusionCulling { get; set; } = true;
        public bool layerCullSpherical { get; set; }
        public OpaqueSortMode opaqueSortMode { get; set; }
        public int targetDisplay { get; set; }
        public bool stereoEnabled => false;

        public float[] layerCullDistances
        {
            get => (float[])m_LayerCullDistances.Clone();
            set => m_LayerCullDistances = value != null ? (float[])value.Clone() : new float[32];
        }

        public Rect pixelRect
        {
            get
            {
                float w = targetTexture != null ? targetTexture.width : Screen.width;
                float h = targetTexture != null ? targetTexture.height : Screen.height;
                Rect r = rect;
                return new Rect(r.x * w, r.y * h, r.width * w, r.height * h);
            }
            set
            {
                float w = targetTexture != null ? targetTexture.width : Screen.width;
                float h = targetTexture != null ? targetTexture.height : Screen.height;
                rect = new Rect(value.x / w, value.y / h, value.width / w, value.height / h);
            }
        }

        public int pixelWidth => Mathf.Max(1, (int)pixelRect.width);
        public int pixelHeight => Mathf.Max(1, (int)pixelRect.height);
        public int scaledPixelWidth => pixelWidth;
        public int scaledPixelHeight => pixelHeight;

        private float m_Aspect = -1f;

        public float aspect
        {
            get => m_Aspect > 0f ? m_Aspect : (float)pixelWidth / pixelHeight;
            set => m_Aspect = value;
        }

        public void ResetAspect() { m_Aspect = -1f; }

        public Vector3 velocity => Vector3.zero;

        // ---- matrices ----
        public Matrix4x4 projectionMatrix
        {
            get => m_CustomProjection ? m_Projection : BuildProjection();
            set { m_Projection = value; m_CustomProjection = true; }
        }

        public Matrix4x4 nonJitteredProjectionMatrix
        {
            get => projectionMatrix;
            set => projectionMatrix = value;
        }

        public void ResetProjectionMatrix() { m_CustomProjection = false; }

        public Matrix4x4 worldToCameraMatrix
        {
            get
            {
                if (m_CustomWorldToCamera) return m_WorldToCamera;
                Matrix4x4 world = Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one);
                return Matrix4x4.Scale(new Vector3(1f, 1f, -1f)) * world.inverse;
            }
            set { m_WorldToCamera = value; m_CustomWorldToCamera = true; }
        }

        public void ResetWorldToCameraMatrix() { m_CustomWorldToCamera = false; }

        public Matrix4x4 cameraToWorldMatrix => worldToCameraMatrix.inverse;

        public Matrix4x4 previousViewProjectionMatrix => projectionMatrix * worldToCameraMatrix;

        private Matrix4x4 BuildProjection()
        {
            Matrix4x4 m = new Matrix4x4();
            float n = nearClipPlane, f = farClipPlane;
            if (orthographic)
            {
                float h = orthographicSize, w = h * aspect;
                m.m00 = 1f / w;
                m.m11 = 1f / h;
                m.m22 = -2f / (f - n);
                m.m23 = -(f + n) / (f - n);
                m.m33 = 1f;
            }
            else
            {
                float t = 1f / Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
                m.m00 = t / aspect;
                m.m11 = t;
                m.m22 = -(f + n) / (f - n);
                m.m23 = -2f * f * n / (f - n);
                m.m32 = -1f;
            }
            return m;
        }

        // ---- projection of points ----
        private float HalfHeightAt(float z) => orthographic ? orthographicSize : z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);

        private Vector3 ToLocal(Vector3 world) => Quaternion.Inverse(transform.rotation) * (world - transform.position);
        private Vector3 ToWorld(Vector3 local) => transform.position + transform.rotation * local;

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = ToLocal(position);
            float z = local.z;
            float hh = HalfHeightAt(orthographic ? 1f : z);
            if (!orthographic && Mathf.Abs(z) < 1e-6f) hh = 1e-6f;
            float hw = hh * aspect;
            return new Vector3(local.x / hw * 0.5f + 0.5f, local.y / hh * 0.5f + 0.5f, z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float z = position.z;
            float hh = HalfHeightAt(z);
            float hw = hh * aspect;
            Vector3 local = new Vector3((position.x - 0.5f) * 2f * hw, (position.y - 0.5f) * 2f * hh, z);
            return ToWorld(local);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            return ViewportToScreenPoint(v);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return ViewportToWorldPoint(ScreenToViewportPoint(position));
        }

        public Vector3 ViewportToScreenPoint(Vector3 position)
        {
            Rect r = pixelRect;
            return new Vector3(r.x + position.x * r.width, r.y + position.y * r.height, position.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            Rect r = pixelRect;
            return new Vector3((position.x - r.x) / r.width, (position.y - r.y) / r.height, position.z);
        }

        public Ray ViewportPointToRay(Vector3 position)
        {
            if (orthographic)
            {
                Vector3 origin = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
                return new Ray(origin, transform.forward);
            }
            Vector3 p = ViewportToWorldPoint(new Vector3(position.x, position.y, 1f));
            Vector3 dir = (p - transform.position).normalized;
            return new Ray(transform.position + dir * nearClipPlane / Mathf.Max(1e-6f, Vector3.Dot(dir, transform.forward)), dir);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            return ViewportPointToRay(ScreenToViewportPoint(position));
        }

        // ---- command buffers and rendering (held, not drawn) ----
        public void AddCommandBuffer(CameraEvent evt, CommandBuffer buffer)
        {
            List<CommandBuffer> list;
            if (!m_Buffers.TryGetValue(evt, out list)) m_Buffers[evt] = list = new List<CommandBuffer>();
            list.Add(buffer);
        }

        public void RemoveCommandBuffer(CameraEvent evt, CommandBuffer buffer)
        {
            List<CommandBuffer> list;
            if (m_Buffers.TryGetValue(evt, out list)) list.Remove(buffer);
        }

        public void RemoveCommandBuffers(CameraEvent evt) { m_Buffers.Remove(evt); }
        public void RemoveAllCommandBuffers() { m_Buffers.Clear(); }

        public CommandBuffer[] GetCommandBuffers(CameraEvent evt)
        {
            List<CommandBuffer> list;
            return m_Buffers.TryGetValue(evt, out list) ? list.ToArray() : new CommandBuffer[0];
        }

        public int commandBufferCount
        {
            get
            {
                int n = 0;
                foreach (List<CommandBuffer> list in m_Buffers.Values) n += list.Count;
                return n;
            }
        }

        /// <summary>Runs the render callbacks (pre-cull, pre-render, post-render) and draws nothing.</summary>
        public void Render()
        {
            Camera previous = s_Current;
            s_Current = this;
            try
            {
                if (onPreCull != null) onPreCull(this);
                if (gameObject != null) gameObject.SendMessage("OnPreCull", SendMessageOptions.DontRequireReceiver);
                if (onPreRender != null) onPreRender(this);
                if (gameObject != null) gameObject.SendMessage("OnPreRender", SendMessageOptions.DontRequireReceiver);
                if (onPostRender != null) onPostRender(this);
            }
            finally
            {
                s_Current = previous;
            }
        }

        public void RenderWithShader(Shader shader, string replacementTag) { Render(); }
        public void SetReplacementShader(Shader shader, string replacementTag) { }
        public void ResetReplacementShader() { }

        public void CopyFrom(Camera other)
        {
            if (other == null) return;
            fieldOfView = other.fieldOfView;
            nearClipPlane = other.nearClipPlane;
            farClipPlane = other.farClipPlane;
            depth = other.depth;
            cullingMask = other.cullingMask;
            clearFlags = other.clearFlags;
            backgroundColor = other.backgroundColor;
            orthographic = other.orthographic;
            orthographicSize = other.orthographicSize;
            rect = other.rect;
            depthTextureMode = other.depthTextureMode;
            renderingPath = other.renderingPath;
            allowHDR = other.allowHDR;
            allowMSAA = other.allowMSAA;
            m_LayerCullDistances = (float[])other.m_LayerCullDistances.Clone();
            layerCullSpherical = other.layerCullSpherical;
            transform.position = other.transform.position;
            transform.rotation = other.transform.rotation;
        }

        public void CalculateFrustumCorners(Rect viewport, float z, MonoOrStereoscopicEye eye, Vector3[] outCorners)
        {
            float hh = HalfHeightAt(z), hw = hh * aspect;
            float x0 = (viewport.x - 0.5f) * 2f * hw, x1 = (viewport.x + viewport.width - 0.5f) * 2f * hw;
            float y0 = (viewport.y - 0.5f) * 2f * hh, y1 = (viewport.y + viewport.height - 0.5f) * 2f * hh;
            outCorners[0] = new Vector3(x0, y0, z);
            outCorners[1] = new Vector3(x0, y1, z);
            outCorners[2] = new Vector3(x1, y1, z);
            outCorners[3] = new Vector3(x1, y0, z);
        }

        public enum MonoOrStereoscopicEye { Left = 0, Right = 1, Mono = 2 }
    }
}
