/*
 * Attaches a command buffer to the assigned camera that draws a fullscreen quad with the global
 * reflections shader into the built-in reflections target before the camera's reflections stage.
 * Disabling removes the buffer, releases it and destroys the material.
 */
using UnityEngine;
using UnityEngine.Rendering;

namespace Prinelix
{
    /// <summary>
    /// This command buffer blits all reflections that are not transparent into the forward result.
    /// </summary>
    public class PrinelixGlobalReflections : MonoBehaviour
    {
		/// <summary>
		/// Must be assigned in the inspector; both OnEnable and OnDisable use it.
		/// </summary>
		[SerializeField]
		Camera _camera;

        CommandBuffer _commandBuffer;
        Material _material;

        void OnEnable()
        {
            _material = new Material(Shader.Find("Prinelix Team/Command Buffers/Global Reflections"));

            _commandBuffer = new CommandBuffer();
            _commandBuffer.name = "Prinelix Global Reflections";
            _commandBuffer.SetRenderTarget(BuiltinRenderTextureType.Reflections);
            _commandBuffer.DrawMesh(PostEffects.CommandBufferExtensions.FullscreenQuad, Matrix4x4.identity, _material, 0, 0);

			// The buffer is built once per enable; removal in OnDisable must use the same camera
			// event.
			_camera.AddCommandBuffer(CameraEvent.BeforeReflections, _commandBuffer);
        }

        void OnDisable()
        {
			_camera.RemoveCommandBuffer(CameraEvent.BeforeReflections, _commandBuffer);

            _commandBuffer.Release();

            Utilities.PrinelixTeam.Destroy(_material);
        }
    }
}
