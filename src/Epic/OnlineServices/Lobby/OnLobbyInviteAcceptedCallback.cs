/*
 * Lobby invite-accepted callbacks: an info object publicly and a native pointer internally.
 */
namespace Epic.OnlineServices.Lobby
{
	public delegate void OnLobbyInviteAcceptedCallback(LobbyInviteAcceptedCallbackInfo data);

	internal delegate void OnLobbyInviteAcceptedCallbackInternal(nint messagePtr);
}
