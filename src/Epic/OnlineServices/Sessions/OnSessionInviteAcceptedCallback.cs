/*
 * Session invite-accepted callbacks: a typed info object publicly and a raw pointer internally.
 */
namespace Epic.OnlineServices.Sessions
{
	public delegate void OnSessionInviteAcceptedCallback(SessionInviteAcceptedCallbackInfo data);

	internal delegate void OnSessionInviteAcceptedCallbackInternal(nint messagePtr);
}
