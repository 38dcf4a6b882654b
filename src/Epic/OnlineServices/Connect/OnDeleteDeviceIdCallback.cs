/*
 * Delete-device-id callbacks: a typed info object publicly and a raw pointer internally.
 */
namespace Epic.OnlineServices.Connect
{
	public delegate void OnDeleteDeviceIdCallback(DeleteDeviceIdCallbackInfo data);

	internal delegate void OnDeleteDeviceIdCallbackInternal(nint messagePtr);
}
