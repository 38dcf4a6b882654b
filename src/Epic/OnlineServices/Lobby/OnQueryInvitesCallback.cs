/*
 * Lobby invite query callbacks, distinct from the same-named pair in the Sessions namespace.
 */
namespace Epic.OnlineServices.Lobby
{
	public delegate void OnQueryInvitesCallback(QueryInvitesCallbackInfo data);

	internal delegate void OnQueryInvitesCallbackInternal(nint messagePtr);
}
