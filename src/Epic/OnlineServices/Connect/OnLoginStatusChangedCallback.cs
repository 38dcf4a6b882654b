/*
 * Connect login-status-change callbacks: an info object publicly and a native pointer internally.
 */
namespace Epic.OnlineServices.Connect
{
	public delegate void OnLoginStatusChangedCallback(LoginStatusChangedCallbackInfo data);

	internal delegate void OnLoginStatusChangedCallbackInternal(nint messagePtr);
}
