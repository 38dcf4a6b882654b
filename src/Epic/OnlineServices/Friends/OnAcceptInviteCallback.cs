/*
 * Accept-friend-invite callbacks: an info object publicly and a native pointer internally.
 */
namespace Epic.OnlineServices.Friends
{
	public delegate void OnAcceptInviteCallback(AcceptInviteCallbackInfo data);

	internal delegate void OnAcceptInviteCallbackInternal(nint messagePtr);
}
