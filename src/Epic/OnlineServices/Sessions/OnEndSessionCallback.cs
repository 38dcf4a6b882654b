/*
 * End-session callbacks: an info object publicly and a raw pointer internally.
 */
namespace Epic.OnlineServices.Sessions
{
	public delegate void OnEndSessionCallback(EndSessionCallbackInfo data);

	internal delegate void OnEndSessionCallbackInternal(nint messagePtr);
}
