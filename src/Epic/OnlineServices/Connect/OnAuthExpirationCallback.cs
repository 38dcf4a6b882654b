/*
 * Connect auth-expiration callbacks: a typed info object publicly and a native pointer internally.
 */
namespace Epic.OnlineServices.Connect
{
	public delegate void OnAuthExpirationCallback(AuthExpirationCallbackInfo data);

	internal delegate void OnAuthExpirationCallbackInternal(nint messagePtr);
}
