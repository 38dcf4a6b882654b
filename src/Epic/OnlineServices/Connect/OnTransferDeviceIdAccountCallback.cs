/*
 * Transfer-device-id-account callbacks: a typed info object publicly and a raw pointer internally.
 */
namespace Epic.OnlineServices.Connect
{
	public delegate void OnTransferDeviceIdAccountCallback(TransferDeviceIdAccountCallbackInfo data);

	internal delegate void OnTransferDeviceIdAccountCallbackInternal(nint messagePtr);
}
