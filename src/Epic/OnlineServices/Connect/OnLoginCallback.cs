/*
 * Connect login callbacks, kept apart from the like-named pair in the Auth namespace.
 */
namespace Epic.OnlineServices.Connect
{
	public delegate void OnLoginCallback(LoginCallbackInfo data);

	internal delegate void OnLoginCallbackInternal(nint messagePtr);
}
