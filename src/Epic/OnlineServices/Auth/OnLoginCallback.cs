/*
 * Auth login callbacks: the public one takes an info object and the internal one a native pointer.
 */
namespace Epic.OnlineServices.Auth
{
	public delegate void OnLoginCallback(LoginCallbackInfo data);

	internal delegate void OnLoginCallbackInternal(nint messagePtr);
}
