/*
 * Logout callbacks: the public one takes an info object, the internal one a native pointer.
 */
namespace Epic.OnlineServices.Auth
{
	public delegate void OnLogoutCallback(LogoutCallbackInfo data);

	internal delegate void OnLogoutCallbackInternal(nint messagePtr);
}
