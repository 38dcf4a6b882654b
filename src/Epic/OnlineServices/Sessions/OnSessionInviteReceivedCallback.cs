/*
 * Session invite-received callbacks: the public one takes an info object, the internal one a
 * native pointer.
 */
namespace Epic.OnlineServices.Sessions
{
	public delegate void OnSessionInviteReceivedCallback(SessionInviteReceivedCallbackInfo data);

	internal delegate void OnSessionInviteReceivedCallbackInternal(nint messagePtr);
}
