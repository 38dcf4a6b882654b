/*
 * Join-lobby callbacks: the public one takes an info object, the internal one a native pointer.
 */
namespace Epic.OnlineServices.Lobby
{
	public delegate void OnJoinLobbyCallback(JoinLobbyCallbackInfo data);

	internal delegate void OnJoinLobbyCallbackInternal(nint messagePtr);
}
