/*
 * Create-device-id callbacks: the public one takes an info object, the internal one a native
 * pointer.
 */
namespace Epic.OnlineServices.Connect
{
	public delegate void OnCreateDeviceIdCallback(CreateDeviceIdCallbackInfo data);

	internal delegate void OnCreateDeviceIdCallbackInternal(nint messagePtr);
}
