using UnityEngine;
using UnityEngine.Rendering;

namespace Prinelix
{
	[RequireComponent(typeof(Camera))]
	public class PrinelixGrabPass : MonoBehaviour
    {
        [SerializeField]
        int _downsampling = 2;

        Camera _camera;
        CommandBuffer _cmd1;
        CommandBuffer _cmd2;

        private void OnEnable()
        {
            _camera = GetComponent<Camera>();

            // Size is read once at enable, so a later resolution change keeps the old size until
            // re-enabled. Integer division: 1920/2 gives 960.
            var width = _camera.pixelWidth / _downsampling;
            var height = _camera.pixelHeight / _downsampling;

            // Add a command buffer that will grab the contents of the object and store it in a render texture
            _cmd1 = new CommandBuffer();
            _cmd1.name = "Prinelix Grab Pass Opaque";
            int scratchBuffer = Shader.PropertyToID("_PrinelixGrabPassOpaque");
            _cmd1.GetTemporaryRT(scratchBuffer, width, height, 0, FilterMode.Bilinear);

            // This grab holds opaque geometry only, since it runs after forward opaque.
            _cmd1.Blit(BuiltinRenderTextureType.CurrentActive, scratchBuffer);
            _cmd1.SetGlobalTexture("Prinelix_Grab_Opaque", scratchBuffer);

            _camera.AddCommandBuffer(CameraEvent.AfterForwardOpaque, _cmd1);

            // Add a command buffer that will grab the contents of the object and store it in a render texture
            _cmd2 = new CommandBuffer();
            _cmd2.name = "Prinelix Grab Pass";
            int scratchBuffer2 = Shader.PropertyToID("_PrinelixGrabPass");
            // The second grab runs before transparents, so it also holds anything drawn between
            // the two events, such as the skybox.
            _cmd2.GetTemporaryRT(scratchBuffer2, width, height, 0, FilterMode.Bilinear);

            _cmd2.Blit(BuiltinRenderTextureType.CurrentActive, scratchBuffer2);
            _cmd2.SetGlobalTexture("Prinelix_Grab", scratchBuffer2);

            _camera.AddCommandBuffer(CameraEvent.BeforeForwardAlpha, _cmd2);
        }

        private void OnDisable()
        {
            // Each buffer must be removed from the same event it was added to, or the camera keeps
            // a released buffer.
            _camera.RemoveCommandBuffer(CameraEvent.AfterForwardOpaque, _cmd1);
            _cmd1.Release();
            _cmd1 = null;

            _camera.RemoveCommandBuffer(CameraEvent.BeforeForwardAlpha, _cmd2);
            _cmd2.Release();
            _cmd2 = null;
        }
    }
}
