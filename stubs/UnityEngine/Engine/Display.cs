// Stand-in for UnityEngine screen and device state (Screen, Resolution, Cursor, SystemInfo), immediate drawing (Graphics, GUI, Gizmos: no-ops) and GeometryUtility (real plane test).
using System;
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }

        public override string ToString() => $"{width} x {height} @ {refreshRate}Hz";
    }

    public enum FullScreenMode { ExclusiveFullScreen = 0, FullScreenWindow = 1, MaximizedWindow = 2, Windowed = 3 }

    /// <summary>A 1920x1080 display at 60 Hz; SetResolution changes the size that Screen reports.</summary>
    public static class Screen
    {
        private static int s_Width = 1920, s_Height = 1080;
        private static FullScreenMode s_Mode = FullScreenMode.FullScreenWindow;

        static Screen()
        {
            EngineLoop.Resetting += () => { s_Width = 1920; s_Height = 1080; s_Mode = FullScreenMode.FullScreenWindow; };
        }

        public static int width => s_Width;
        public static int height => s_Height;

        public static bool fullScreen
        {
            get => s_Mode != FullScreenMode.Windowed;
            set => s_Mode = value ? FullScreenMode.FullScreenWindow : FullScreenMode.Windowed;
        }

        public static Resolution currentResolution => new Resolution { width = 1920, height = 1080, refreshRate = 60 };

        public static Resolution[] resolutions => new[]
        {
            new Resolution { width = 1280, height = 720, refreshRate = 60 },
            new Resolution { width = 1600, height = 900, refreshRate = 60 },
            new Resolution { width = 1920, height = 1080, refreshRate = 60 }
        };

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            s_Width = Math.Max(1, width);
            s_Height = Math.Max(1, height);
            s_Mode = fullscreen ? FullScreenMode.FullScreenWindow : FullScreenMode.Windowed;
        }
    }

    public enum CursorLockMode { None = 0, Locked = 1, Confined = 2 }

    public static class Cursor
    {
        static Cursor()
        {
            EngineLoop.Resetting += () => { lockState = CursorLockMode.None; visible = true; };
        }

        public static CursorLockMode lockState { get; set; } = CursorLockMode.None;
        public static bool visible { get; set; } = true;
    }

    /// <summary>Fixed, plausible device values; CPU count, memory and OS come from the running machine.</summary>
    public static class SystemInfo
    {
        private static string s_DeviceId;

        public static string deviceUniqueIdentifier
        {
            get
            {
                if (s_DeviceId == null)
                {
                    using (var sha = System.Security.Cryptography.SHA1.Create())
                    {
                        byte[] hash = sha.ComputeHash(System.Text.Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName));
                        s_DeviceId = BitConverter.ToString(hash).Replace("-", "").ToLowerInvariant();
                    }
                }
                return s_DeviceId;
            }
        }

        public static string operatingSystem => Environment.OSVersion.VersionString;
        public static int processorCount => Environment.ProcessorCount;
        public static string processorType => System.Runtime.InteropServices.RuntimeInformation.ProcessArchitecture.ToString() + " processor";
        /// <summary>
        /// Fixed at 16384 in this stub, unlike Unity, which reports the machine's memory in
        /// megabytes.
        /// </summary>
        public static int systemMemorySize => 16384;
        /// <summary>
        /// The graphics device name, vendor, version, memory and shader level are fixed here,
        /// unlike Unity, which reports the GPU in use.
        /// </summary>
        public static string graphicsDeviceName => "Null Graphics Device";
        public static string graphicsDeviceVendor => "None";
        public static int graphicsDeviceVendorID => 0;
        public static string graphicsDeviceVersion => "Null 1.0";
        public static int graphicsMemorySize => 4096;
        public static int graphicsShaderLevel => 50;
        public static bool supportsInstancing => true;
    }

    public static class Graphics
    {
        /// <summary>
        /// Blit and the DrawMesh calls have empty bodies, so nothing is rendered or written to
        /// dest, unlike Unity.
        /// </summary>
        public static void Blit(Texture source, RenderTexture dest, Material mat, int pass = -1) { }

        public static void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int layer, Camera camera = null, int submeshIndex = 0, MaterialPropertyBlock properties = null, bool castShadows = true, bool receiveShadows = true, bool useLightProbes = true) { }
        public static void DrawMeshInstanced(Mesh mesh, int submeshIndex, Material material, List<Matrix4x4> matrices, MaterialPropertyBlock properties = null, ShadowCastingMode castShadows = ShadowCastingMode.On, bool receiveShadows = true, int layer = 0, Camera camera = null, LightProbeUsage lightProbeUsage = LightProbeUsage.BlendProbes) { }
    }

    public static class GeometryUtility
    {
        /// <summary>Whether the box is inside or crosses every plane (normals point inside).</summary>
        public static bool TestPlanesAABB(Plane[] planes, Bounds bounds)
        {
            Vector3 c = bounds.center, e = bounds.extents;
            foreach (Plane p in planes)
            {
                Vector3 n = p.normal;
                float r = e.x * Mathf.Abs(n.x) + e.y * Mathf.Abs(n.y) + e.z * Mathf.Abs(n.z);
                if (Vector3.Dot(n, c) + p.distance + r < 0f) return false;
            }
            return true;
        }
    }

    public static class GUI
    {
        static GUI()
        {
            StaticState.Track(typeof(GUI));
        }

        public static Color color { get; set; } = Color.white;

        public static void Label(Rect position, string text) { }
        public static void Box(Rect position, string text) { }
        /// <summary>
        /// Always false in this stub, unlike Unity, which returns true when the button is clicked;
        /// Label and Box draw nothing.
        /// </summary>
        public static bool Button(Rect position, string text) => false;
    }

    public static class GUIUtility
    {
        private static string s_Clipboard = "";

        static GUIUtility()
        {
            EngineLoop.Resetting += () => s_Clipboard = "";
        }

        /// <summary>A process-local clipboard (there is no system clipboard here).</summary>
        public static string systemCopyBuffer
        {
            get => s_Clipboard;
            set => s_Clipboard = value ?? "";
        }
    }

    public static class Gizmos
    {
        static Gizmos()
        {
            StaticState.Track(typeof(Gizmos));
        }

        public static Color color { get; set; } = Color.white;

        /// <summary>
        /// The gizmo calls do nothing here, unlike Unity, which draws them in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawCube(Vector3 center, Vector3 size) { }
    }
}
