/*
 * Start-session callbacks: an info object publicly and a native pointer internally.
 */
namespace Epic.OnlineServices.Sessions
{
	public delegate void OnStartSessionCallback(StartSessionCallbackInfo data);

	internal delegate void OnStartSessionCallbackInternal(nint messagePtr);
}
