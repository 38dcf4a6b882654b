/*
 * Join-session-accepted callbacks: the public one gets an info object, the internal one a native
 * pointer.
 */
namespace Epic.OnlineServices.Sessions
{
	public delegate void OnJoinSessionAcceptedCallback(JoinSessionAcceptedCallbackInfo data);

	internal delegate void OnJoinSessionAcceptedCallbackInternal(nint messagePtr);
}
