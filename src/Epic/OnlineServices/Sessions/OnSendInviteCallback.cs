/*
 * Session send-invite callbacks: the public one gets an info object, the internal one a native
 * pointer.
 */
namespace Epic.OnlineServices.Sessions
{
	public delegate void OnSendInviteCallback(SendInviteCallbackInfo data);

	internal delegate void OnSendInviteCallbackInternal(nint messagePtr);
}
