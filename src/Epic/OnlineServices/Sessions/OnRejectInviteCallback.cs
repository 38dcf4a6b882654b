/*
 * Session invite rejection callbacks: an info object publicly and a native pointer internally.
 */
namespace Epic.OnlineServices.Sessions
{
	public delegate void OnRejectInviteCallback(RejectInviteCallbackInfo data);

	internal delegate void OnRejectInviteCallbackInternal(nint messagePtr);
}
