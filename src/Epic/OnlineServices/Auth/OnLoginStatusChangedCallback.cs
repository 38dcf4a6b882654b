/*
 * Auth login-status-change callbacks, typed for public use and pointer-based internally.
 */
namespace Epic.OnlineServices.Auth
{
	public delegate void OnLoginStatusChangedCallback(LoginStatusChangedCallbackInfo data);

	internal delegate void OnLoginStatusChangedCallbackInternal(nint messagePtr);
}
