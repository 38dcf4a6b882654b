// Stand-in for UnityEngine.Rendering (CommandBuffer, CameraEvent, RenderTargetIdentifier and the enums) and UnityEngine.ComputeBuffer: nothing is drawn.
using System;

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

        private RenderTargetIdentifier(BuiltinRenderTextureType type, int nameID)
        {
            m_Type = type;
            m_NameID = nameID;
        }

        public static implicit operator RenderTargetIdentifier(BuiltinRenderTextureType type) => new RenderTargetIdentifier(type, -1);
        public static implicit operator RenderTargetIdentifier(int nameID) => new RenderTargetIdentifier(BuiltinRenderTextureType.PropertyName, nameID);

        public bool Equals(RenderTargetIdentifier other) => m_Type == other.m_Type && m_NameID == other.m_NameID;
        public override bool Equals(object obj) => obj is RenderTargetIdentifier other && Equals(other);
        public override int GetHashCode() => ((int)m_Type * 397) ^ m_NameID;
        public override string ToString() => $"Type {m_Type} NameID {m_NameID}";
    }

    /// <summary>A list of rendering commands; nothing renders here, so the commands are dropped.</summary>
    public class CommandBuffer : IDisposable
    {
        public string name { get; set; } = "";

        public void Release() { }
        public void Dispose() { }

        public void BeginSample(string name) { }
        public void EndSample(string name) { }
        public void GetTemporaryRT(int nameID, int width, int height, int depthBuffer = 0, FilterMode filter = FilterMode.Point, RenderTextureFormat format = RenderTextureFormat.Default, RenderTextureReadWrite readWrite = RenderTextureReadWrite.Default, int antiAliasing = 1, bool enableRandomWrite = false) { }
        public void ReleaseTemporaryRT(int nameID) { }
        public void Blit(RenderTargetIdentifier source, RenderTargetIdentifier dest) { }
        public void SetRenderTarget(RenderTargetIdentifier rt) { }
        public void ClearRenderTarget(bool clearDepth, bool clearColor, Color backgroundColor, float depth = 1f) { }
        public void SetGlobalTexture(string name, RenderTargetIdentifier value) { }
        public void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int submeshIndex = 0, int shaderPass = -1, MaterialPropertyBlock properties = null) { }
        public void DrawMeshInstanced(Mesh mesh, int submeshIndex, Material material, int shaderPass, Matrix4x4[] matrices, int count = -1, MaterialPropertyBlock properties = null) { }
    }
}

namespace UnityEngine
{
    /// <summary>A GPU buffer; there is no GPU here, so the data set on it goes nowhere.</summary>
    public sealed class ComputeBuffer : IDisposable
    {
        /// <summary>
        /// Count and stride are ignored here, so a zero-length buffer is accepted, whereas Unity
        /// throws when asked for a compute buffer of zero length.
        /// </summary>
        public ComputeBuffer(int count, int stride) { }

        public void SetData(Array data) { }
        public void Dispose() { }
    }
}
