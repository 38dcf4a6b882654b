/*
 * Lobby member-update notifications: the public one gets an info object, the internal one a native
 * pointer.
 */
namespace Epic.OnlineServices.Lobby
{
	public delegate void OnLobbyMemberUpdateReceivedCallback(LobbyMemberUpdateReceivedCallbackInfo data);

	internal delegate void OnLobbyMemberUpdateReceivedCallbackInternal(nint messagePtr);
}
