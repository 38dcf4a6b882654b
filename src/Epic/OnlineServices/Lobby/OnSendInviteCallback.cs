/*
 * Lobby send-invite callbacks: the public one takes an info object, the internal one a native
 * pointer.
 */
namespace Epic.OnlineServices.Lobby
{
	public delegate void OnSendInviteCallback(SendInviteCallbackInfo data);

	internal delegate void OnSendInviteCallbackInternal(nint messagePtr);
}
