/*
 * Lobby update notifications: the public one takes an info object, the internal one a native
 * pointer.
 */
namespace Epic.OnlineServices.Lobby
{
	public delegate void OnLobbyUpdateReceivedCallback(LobbyUpdateReceivedCallbackInfo data);

	internal delegate void OnLobbyUpdateReceivedCallbackInternal(nint messagePtr);
}
