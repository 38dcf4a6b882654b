/*
 * Friend-invite rejection callbacks: a typed info object publicly and a raw pointer internally.
 */
namespace Epic.OnlineServices.Friends
{
	public delegate void OnRejectInviteCallback(RejectInviteCallbackInfo data);

	internal delegate void OnRejectInviteCallbackInternal(nint messagePtr);
}
