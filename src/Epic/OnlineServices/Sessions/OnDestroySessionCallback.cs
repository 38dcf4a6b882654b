/*
 * Destroy-session callbacks: the public one takes an info object, the internal one a native
 * pointer.
 */
namespace Epic.OnlineServices.Sessions
{
	public delegate void OnDestroySessionCallback(DestroySessionCallbackInfo data);

	internal delegate void OnDestroySessionCallbackInternal(nint messagePtr);
}
