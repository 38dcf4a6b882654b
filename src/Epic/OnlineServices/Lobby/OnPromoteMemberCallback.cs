/*
 * Promote-member callbacks: an info object publicly and a native pointer internally.
 */
namespace Epic.OnlineServices.Lobby
{
	public delegate void OnPromoteMemberCallback(PromoteMemberCallbackInfo data);

	internal delegate void OnPromoteMemberCallbackInternal(nint messagePtr);
}
