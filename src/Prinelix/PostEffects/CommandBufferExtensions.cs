// The game's command buffer helpers for post effects: a full-screen quad, a blit that draws it, and drawing an instanced mesh renderer into a buffer.
using Prinelix.Rendering;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.PostProcessing;

namespace Prinelix.PostEffects
{
    /// <summary>
    /// FullscreenQuad covers clip space (-1..1) with uv 0..1; BlitFullscreenQuad draws it with a
    /// sheet's material and pass, reading source as _MainTex and writing destination.
    /// </summary>
    public static class CommandBufferExtensions
    {
        private static Mesh _fullscreenQuad;

        public static Mesh FullscreenQuad
        {
            get
            {
                if (_fullscreenQuad != null)
                    return _fullscreenQuad;

                _fullscreenQuad = new Mesh();
                _fullscreenQuad.name = "Fullscreen Quad";
                _fullscreenQuad.vertices = new[]
                {
                    new Vector3(-1f, -1f, 0f),
                    new Vector3(-1f, 1f, 0f),
                    new Vector3(1f, 1f, 0f),
                    new Vector3(1f, -1f, 0f)
                };
                _fullscreenQuad.uv = new[]
                {
                    new Vector2(0f, 0f),
                    new Vector2(0f, 1f),
                    new Vector2(1f, 1f),
                    new Vector2(1f, 0f)
                };
                _fullscreenQuad.triangles = new[] { 0, 1, 2, 0, 2, 3 };
                return _fullscreenQuad;
            }
        }

        public static void BlitFullscreenQuad(this CommandBuffer commandBuffer, RenderTargetIdentifier source, RenderTargetIdentifier destination, PropertySheet propertySheet, int pass, bool clear = false)
        {
            commandBuffer.SetGlobalTexture("_MainTex", source);
            commandBuffer.SetRenderTarget(destination);
            if (clear)
                commandBuffer.ClearRenderTarget(true, true, Color.clear);
            commandBuffer.DrawMesh(FullscreenQuad, Matrix4x4.identity, propertySheet.material, 0, pass, propertySheet.properties);
        }

        /// <summary>
        /// Draws every instance of the renderer's submesh with that material, as the highlighter
        /// does for a built-in renderer.
        /// </summary>
        public static void DrawRenderer(this CommandBuffer commandBuffer, InstancedMeshRenderer renderer, Material material, int submeshIndex)
        {
            renderer.RenderToBufferInstanced(commandBuffer, submeshIndex, material);
        }
    }
}
