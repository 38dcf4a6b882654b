/*
 * Lobby invite-received callbacks: the public one takes an info object, the internal one a native
 * pointer.
 */
namespace Epic.OnlineServices.Lobby
{
	public delegate void OnLobbyInviteReceivedCallback(LobbyInviteReceivedCallbackInfo data);

	internal delegate void OnLobbyInviteReceivedCallbackInternal(nint messagePtr);
}
