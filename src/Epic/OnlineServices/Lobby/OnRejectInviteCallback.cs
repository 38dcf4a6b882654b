/*
 * Lobby invite rejection callbacks; the Friends and Sessions namespaces declare pairs with the
 * same names.
 */
namespace Epic.OnlineServices.Lobby
{
	public delegate void OnRejectInviteCallback(RejectInviteCallbackInfo data);

	internal delegate void OnRejectInviteCallbackInternal(nint messagePtr);
}
