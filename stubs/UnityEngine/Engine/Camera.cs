// Stand-in for UnityEngine.Camera: holds its settings, draws nothing, and projects points with a real pinhole (or orthographic) model.
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
    [System.Flags]
    public enum DepthTextureMode { None = 0, Depth = 1, DepthNormals = 2, MotionVectors = 4 }

    public class Camera : Behaviour, ISerializationCallbackReceiver
    {
        public delegate void CameraCallback(Camera cam);

        public static CameraCallback onPreCull;
        public static CameraCallback onPreRender;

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

        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public int cullingMask { get; set; } = -1;
        public RenderTexture targetTexture { get; set; }
        public bool orthographic { get; set; }
        internal float orthographicSize { get; set; } = 5f;
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
        public DepthTextureMode depthTextureMode { get; set; }
        public bool layerCullSpherical { get; set; }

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

        private float m_Aspect = -1f;

        public float aspect
        {
            get => m_Aspect > 0f ? m_Aspect : (float)pixelWidth / pixelHeight;
            set => m_Aspect = value;
        }

        // ---- matrices ----
        public Matrix4x4 projectionMatrix
        {
            get => m_CustomProjection ? m_Projection : BuildProjection();
            set { m_Projection = value; m_CustomProjection = true; }
        }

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

        /// <summary>Runs the render callbacks (pre-cull, pre-render) and draws nothing.</summary>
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
            }
            finally
            {
                s_Current = previous;
            }
        }
    }
}
