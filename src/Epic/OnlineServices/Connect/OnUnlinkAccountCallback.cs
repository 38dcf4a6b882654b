/*
 * Unlink-account callbacks: the public one takes an info object, the internal one a native
 * pointer.
 */
namespace Epic.OnlineServices.Connect
{
	public delegate void OnUnlinkAccountCallback(UnlinkAccountCallbackInfo data);

	internal delegate void OnUnlinkAccountCallbackInternal(nint messagePtr);
}
