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

    public enum LightEvent
    {
        BeforeShadowMap = 0, AfterShadowMap = 1, BeforeScreenspaceMask = 2, AfterScreenspaceMask = 3, BeforeShadowMapPass = 4, AfterShadowMapPass = 5
    }

    public enum BuiltinRenderTextureType
    {
        PropertyName = -4, BufferPtr = -3, RenderTexture = -2, BindableTexture = -1, None = 0, CurrentActive = 1, CameraTarget = 2, Depth = 3,
        DepthNormals = 4, ResolvedDepth = 5, PrepassNormalsSpec = 7, PrepassLight = 8, PrepassLightSpec = 9, GBuffer0 = 10, GBuffer1 = 11,
        GBuffer2 = 12, GBuffer3 = 13, Reflections = 14, MotionVectors = 15, GBuffer4 = 16, GBuffer5 = 17, GBuffer6 = 18, GBuffer7 = 19
    }

    public enum ShadowCastingMode { Off = 0, On = 1, TwoSided = 2, ShadowsOnly = 3 }

    public enum AmbientMode { Skybox = 0, Trilight = 1, Flat = 3, Custom = 4 }

    public enum DefaultReflectionMode { Skybox = 0, Custom = 1 }

    public enum ReflectionProbeMode { Baked = 0, Realtime = 1, Custom = 2 }

    public enum ReflectionProbeRefreshMode { OnAwake = 0, EveryFrame = 1, ViaScripting = 2 }

    public enum ReflectionProbeTimeSlicingMode { AllFacesAtOnce = 0, IndividualFaces = 1, NoTimeSlicing = 2 }

    public enum ReflectionProbeClearFlags { Skybox = 1, SolidColor = 2 }

    public enum LightShadowResolution { FromQualitySettings = -1, Low = 0, Medium = 1, High = 2, VeryHigh = 3 }

    public enum CompareFunction { Disabled = 0, Never = 1, Less = 2, Equal = 3, LessEqual = 4, Greater = 5, NotEqual = 6, GreaterEqual = 7, Always = 8 }

    public enum BlendMode { Zero = 0, One = 1, DstColor = 2, SrcColor = 3, OneMinusDstColor = 4, SrcAlpha = 5, OneMinusSrcColor = 6, DstAlpha = 7, OneMinusDstAlpha = 8, SrcAlphaSaturate = 9, OneMinusSrcAlpha = 10 }

    public enum CullMode { Off = 0, Front = 1, Back = 2 }

    public enum RenderQueue { Background = 1000, Geometry = 2000, AlphaTest = 2450, GeometryLast = 2500, Transparent = 3000, Overlay = 4000 }

    public struct RenderTargetIdentifier : IEquatable<RenderTargetIdentifier>
    {
        private readonly BuiltinRenderTextureType m_Type;
        private readonly int m_NameID;
        private readonly Texture m_Texture;

        public RenderTargetIdentifier(BuiltinRenderTextureType type)
        {
            m_Type = type;
            m_NameID = -1;
            m_Texture = null;
        }

        public RenderTargetIdentifier(string name) : this(Shader.PropertyToID(name)) { }

        public RenderTargetIdentifier(int nameID)
        {
            m_Type = BuiltinRenderTextureType.PropertyName;
            m_NameID = nameID;
            m_Texture = null;
        }

        public RenderTargetIdentifier(Texture tex)
        {
            m_Type = tex is RenderTexture ? BuiltinRenderTextureType.RenderTexture : BuiltinRenderTextureType.BindableTexture;
            m_NameID = -1;
            m_Texture = tex;
        }

        public static implicit operator RenderTargetIdentifier(BuiltinRenderTextureType type) => new RenderTargetIdentifier(type);
        public static implicit operator RenderTargetIdentifier(string name) => new RenderTargetIdentifier(name);
        public static implicit operator RenderTargetIdentifier(int nameID) => new RenderTargetIdentifier(nameID);
        public static implicit operator RenderTargetIdentifier(Texture tex) => new RenderTargetIdentifier(tex);

        public bool Equals(RenderTargetIdentifier other) => m_Type == other.m_Type && m_NameID == other.m_NameID && ReferenceEquals(m_Texture, other.m_Texture);
        public override bool Equals(object obj) => obj is RenderTargetIdentifier other && Equals(other);
        public override int GetHashCode() => ((int)m_Type * 397) ^ m_NameID;
        public static bool operator ==(RenderTargetIdentifier a, RenderTargetIdentifier b) => a.Equals(b);
        public static bool operator !=(RenderTargetIdentifier a, RenderTargetIdentifier b) => !a.Equals(b);
        public override string ToString() => $"Type {m_Type} NameID {m_NameID}";
    }

    /// <summary>A list of rendering commands; here it records only how many were added.</summary>
    public class CommandBuffer : IDisposable
    {
        private readonly HashSet<int> m_Temporaries = new HashSet<int>();

        public string name { get; set; } = "";
        public int sizeInBytes => commandCount * 16;
        internal int commandCount { get; private set; }

        private void Add() { commandCount++; }

        public void Clear() { commandCount = 0; m_Temporaries.Clear(); }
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
        public void Blit(RenderTargetIdentifier source, RenderTargetIdentifier dest, Material mat) { Add(); }
        public void Blit(RenderTargetIdentifier source, RenderTargetIdentifier dest, Material mat, int pass) { Add(); }
        public void Blit(Texture source, RenderTargetIdentifier dest) { Add(); }
        public void Blit(Texture source, RenderTargetIdentifier dest, Material mat) { Add(); }
        public void Blit(Texture source, RenderTargetIdentifier dest, Material mat, int pass) { Add(); }

        public void SetRenderTarget(RenderTargetIdentifier rt) { Add(); }
        public void SetRenderTarget(RenderTargetIdentifier color, RenderTargetIdentifier depth) { Add(); }
        public void SetRenderTarget(RenderTargetIdentifier[] colors, RenderTargetIdentifier depth) { Add(); }
        public void ClearRenderTarget(bool clearDepth, bool clearColor, Color backgroundColor, float depth = 1f) { Add(); }

        public void SetGlobalTexture(string name, RenderTargetIdentifier value) { Add(); }
        public void SetGlobalTexture(int nameID, RenderTargetIdentifier value) { Add(); }
        public void SetGlobalFloat(string name, float value) { Shader.SetGlobalFloat(name, value); Add(); }
        public void SetGlobalFloat(int nameID, float value) { Shader.SetGlobalFloat(nameID, value); Add(); }
        public void SetGlobalVector(string name, Vector4 value) { Shader.SetGlobalVector(name, value); Add(); }
        public void SetGlobalVector(int nameID, Vector4 value) { Shader.SetGlobalVector(nameID, value); Add(); }
        public void SetGlobalColor(string name, Color value) { Shader.SetGlobalColor(name, value); Add(); }
        public void SetGlobalColor(int nameID, Color value) { Shader.SetGlobalColor(nameID, value); Add(); }
        public void SetGlobalMatrix(string name, Matrix4x4 value) { Shader.SetGlobalMatrix(name, value); Add(); }
        public void SetGlobalMatrix(int nameID, Matrix4x4 value) { Shader.SetGlobalMatrix(nameID, value); Add(); }
        public void EnableShaderKeyword(string keyword) { Shader.EnableKeyword(keyword); Add(); }
        public void DisableShaderKeyword(string keyword) { Shader.DisableKeyword(keyword); Add(); }
        public void SetViewProjectionMatrices(Matrix4x4 view, Matrix4x4 proj) { Add(); }
        public void SetViewport(Rect pixelRect) { Add(); }

        public void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int submeshIndex = 0, int shaderPass = -1, MaterialPropertyBlock properties = null) { Add(); }
        public void DrawRenderer(Renderer renderer, Material material, int submeshIndex = 0, int shaderPass = -1) { Add(); }
        public void DrawMeshInstanced(Mesh mesh, int submeshIndex, Material material, int shaderPass, Matrix4x4[] matrices, int count = -1, MaterialPropertyBlock properties = null) { Add(); }
        public void DrawProcedural(Matrix4x4 matrix, Material material, int shaderPass, MeshTopology topology, int vertexCount, int instanceCount = 1, MaterialPropertyBlock properties = null) { Add(); }
    }
}

namespace UnityEngine
{
    public enum MeshTopology { Triangles = 0, Quads = 2, Lines = 3, LineStrip = 4, Points = 5 }

    public enum ComputeBufferType { Default = 0, Raw = 1, Append = 2, Counter = 4, Constant = 8, Structured = 16, IndirectArguments = 256 }

    /// <summary>GPU buffer stand-in: the data is kept in a byte array.</summary>
    public sealed class ComputeBuffer : IDisposable
    {
        private byte[] m_Data;

        public int count { get; }
        public int stride { get; }

        public ComputeBuffer(int count, int stride) : this(count, stride, ComputeBufferType.Default) { }

        public ComputeBuffer(int count, int stride, ComputeBufferType type)
        {
            this.count = count;
            this.stride = stride;
            m_Data = new byte[Math.Max(0, count * stride)];
        }

        public bool IsValid() => m_Data != null;

        private static int ByteSize(Array data) => data.Length * System.Runtime.InteropServices.Marshal.SizeOf(data.GetType().GetElementType());

        public void SetData(Array data)
        {
            if (m_Data == null || data == null || data.Length == 0) return;
            var handle = System.Runtime.InteropServices.GCHandle.Alloc(data, System.Runtime.InteropServices.GCHandleType.Pinned);
            try { System.Runtime.InteropServices.Marshal.Copy(handle.AddrOfPinnedObject(), m_Data, 0, Math.Min(ByteSize(data), m_Data.Length)); }
            finally { handle.Free(); }
        }

        public void GetData(Array data)
        {
            if (m_Data == null || data == null || data.Length == 0) return;
            var handle = System.Runtime.InteropServices.GCHandle.Alloc(data, System.Runtime.InteropServices.GCHandleType.Pinned);
            try { System.Runtime.InteropServices.Marshal.Copy(m_Data, 0, handle.AddrOfPinnedObject(), Math.Min(ByteSize(data), m_Data.Length)); }
            finally { handle.Free(); }
        }

        public void Release() { m_Data = null; }
        public void Dispose() { Release(); }
    }
}
