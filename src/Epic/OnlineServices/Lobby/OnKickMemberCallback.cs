/*
 * Kick-member callbacks: a typed info object publicly and a native pointer internally.
 */
namespace Epic.OnlineServices.Lobby
{
	public delegate void OnKickMemberCallback(KickMemberCallbackInfo data);

	internal delegate void OnKickMemberCallbackInternal(nint messagePtr);
}
