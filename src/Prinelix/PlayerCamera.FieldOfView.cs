// The game's player camera, its zoom: the field of view that aiming (a drawn bow, a spyglass) narrows and then gives back.
namespace Prinelix
{
    public partial class PlayerCamera
    {
        public void SetFieldOfView(float fieldOfView)
        {
            if (_camera != null)
                _camera.fieldOfView = fieldOfView;
        }

        /// <summary>
        /// Back to the game's default field of view.
        /// </summary>
        public void ResetFieldOfView()
        {
            SetFieldOfView(Cameras.DefaultFOV);
        }
    }
}
