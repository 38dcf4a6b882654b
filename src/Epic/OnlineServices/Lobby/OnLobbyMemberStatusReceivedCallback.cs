/*
 * Lobby member-status notifications: a typed info object publicly and a raw pointer internally.
 */
namespace Epic.OnlineServices.Lobby
{
	public delegate void OnLobbyMemberStatusReceivedCallback(LobbyMemberStatusReceivedCallbackInfo data);

	internal delegate void OnLobbyMemberStatusReceivedCallbackInternal(nint messagePtr);
}
