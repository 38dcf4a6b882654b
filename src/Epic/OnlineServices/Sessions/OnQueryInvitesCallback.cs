/*
 * Session invite query callbacks, kept apart from the same-named pair in the Lobby namespace.
 */
namespace Epic.OnlineServices.Sessions
{
	public delegate void OnQueryInvitesCallback(QueryInvitesCallbackInfo data);

	internal delegate void OnQueryInvitesCallbackInternal(nint messagePtr);
}
