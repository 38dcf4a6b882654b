// Stand-in for UnityEngine.Rendering (CommandBuffer, CameraEvent, RenderTargetIdentifier and the enums) and UnityEngine.ComputeBuffer: commands are counted, nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine.Rendering
{
    public enum CameraEvent
    {
        BeforeDepthTexture = 0, AfterDepthTexture = 1, BeforeDepthNormalsTexture = 2, AfterDepthNormalsTexture = 3, BeforeGBuffer = 4,
        AfterGBuffer = 5, BeforeLighting = 6, AfterLighting = 7, BeforeFinalPass = 8, AfterFinalPass = 9, BeforeForwardOpaque = 10,
        AfterForwardOpaque = 11, BeforeImageEffectsOpaque = 12, AfterImageEffectsOpaque = 13, BeforeSkybox = 14, AfterSkybox = 15,
        BeforeForwardAlpha = 16, AfterForwardAlpha = 17, BeforeImageEffects = 18, AfterImageEffects = 19, AfterEverything = 20,
        BeforeReflections = 21, AfterReflections = 22, BeforeHaloAndLensFlares = 23, AfterHaloAndLensFlares = 24
    }

    public enum BuiltinRenderTextureType
    {
        PropertyName = -4, BufferPtr = -3, RenderTexture = -2, BindableTexture = -1, None = 0, CurrentActive = 1, CameraTarget = 2, Depth = 3,
        DepthNormals = 4, ResolvedDepth = 5, PrepassNormalsSpec = 7, PrepassLight = 8, PrepassLightSpec = 9, GBuffer0 = 10, GBuffer1 = 11,
        GBuffer2 = 12, GBuffer3 = 13, Reflections = 14, MotionVectors = 15, GBuffer4 = 16, GBuffer5 = 17, GBuffer6 = 18, GBuffer7 = 19
    }

    public enum ShadowCastingMode { Off = 0, On = 1, TwoSided = 2, ShadowsOnly = 3 }

    public enum AmbientMode { Skybox = 0, Trilight = 1, Flat = 3, Custom = 4 }

    public struct RenderTargetIdentifier : IEquatable<RenderTargetIdentifier>
    {
        private readonly BuiltinRenderTextureType m_Type;
        private readonly int m_NameID;
        private readonly Texture m_Texture;

        internal RenderTargetIdentifier(BuiltinRenderTextureType type)
        {
            m_Type = type;
            m_NameID = -1;
            m_Texture = null;
        }

        internal RenderTargetIdentifier(int nameID)
        {
            m_Type = BuiltinRenderTextureType.PropertyName;
            m_NameID = nameID;
            m_Texture = null;
        }

        public static implicit operator RenderTargetIdentifier(BuiltinRenderTextureType type) => new RenderTargetIdentifier(type);
        public static implicit operator RenderTargetIdentifier(int nameID) => new RenderTargetIdentifier(nameID);

        public bool Equals(RenderTargetIdentifier other) => m_Type == other.m_Type && m_NameID == other.m_NameID && ReferenceEquals(m_Texture, other.m_Texture);
        public override bool Equals(object obj) => obj is RenderTargetIdentifier other && Equals(other);
        public override int GetHashCode() => ((int)m_Type * 397) ^ m_NameID;
        public override string ToString() => $"Type {m_Type} NameID {m_NameID}";
    }

    /// <summary>A list of rendering commands; here it records only how many were added.</summary>
    public class CommandBuffer : IDisposable
    {
        private readonly HashSet<int> m_Temporaries = new HashSet<int>();

        public string name { get; set; } = "";
        internal int commandCount { get; private set; }

        private void Add() { commandCount++; }

        internal void Clear() { commandCount = 0; m_Temporaries.Clear(); }
        public void Release() { Clear(); }
        public void Dispose() { Release(); }

        public void BeginSample(string name) { Add(); }
        public void EndSample(string name) { Add(); }

        public void GetTemporaryRT(int nameID, int width, int height, int depthBuffer = 0, FilterMode filter = FilterMode.Point, RenderTextureFormat format = RenderTextureFormat.Default, RenderTextureReadWrite readWrite = RenderTextureReadWrite.Default, int antiAliasing = 1, bool enableRandomWrite = false)
        {
            m_Temporaries.Add(nameID);
            Add();
        }

        public void ReleaseTemporaryRT(int nameID) { m_Temporaries.Remove(nameID); Add(); }

        public void Blit(RenderTargetIdentifier source, RenderTargetIdentifier dest) { Add(); }

        public void SetRenderTarget(RenderTargetIdentifier rt) { Add(); }
        public void ClearRenderTarget(bool clearDepth, bool clearColor, Color backgroundColor, float depth = 1f) { Add(); }

        public void SetGlobalTexture(string name, RenderTargetIdentifier value) { Add(); }

        public void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int submeshIndex = 0, int shaderPass = -1, MaterialPropertyBlock properties = null) { Add(); }
        public void DrawMeshInstanced(Mesh mesh, int submeshIndex, Material material, int shaderPass, Matrix4x4[] matrices, int count = -1, MaterialPropertyBlock properties = null) { Add(); }
    }
}

namespace UnityEngine
{

    public enum ComputeBufferType { Default = 0, Raw = 1, Append = 2, Counter = 4, Constant = 8, Structured = 16, IndirectArguments = 256 }

    /// <summary>GPU buffer stand-in: the data is kept in a byte array.</summary>
    public sealed class ComputeBuffer : IDisposable
    {
        private byte[] m_Data;

        internal int count { get; }
        internal int stride { get; }

        public ComputeBuffer(int count, int stride) : this(count, stride, ComputeBufferType.Default) { }

        internal ComputeBuffer(int count, int stride, ComputeBufferType type)
        {
            this.count = count;
            this.stride = stride;
            m_Data = new byte[Math.Max(0, count * stride)];
        }

        private static int ByteSize(Array data) => data.Length * System.Runtime.InteropServices.Marshal.SizeOf(data.GetType().GetElementType());

        public void SetData(Array data)
        {
            if (m_Data == null || data == null || data.Length == 0) return;
            var handle = System.Runtime.InteropServices.GCHandle.Alloc(data, System.Runtime.InteropServices.GCHandleType.Pinned);
            try { System.Runtime.InteropServices.Marshal.Copy(handle.AddrOfPinnedObject(), m_Data, 0, Math.Min(ByteSize(data), m_Data.Length)); }
            finally { handle.Free(); }
        }

        internal void Release() { m_Data = null; }
        public void Dispose() { Release(); }
    }
}
