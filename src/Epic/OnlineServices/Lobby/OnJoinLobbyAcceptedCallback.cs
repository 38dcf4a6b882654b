/*
 * Join-lobby-accepted callbacks: the public one gets an info object, the internal one a native
 * pointer.
 */
namespace Epic.OnlineServices.Lobby
{
	public delegate void OnJoinLobbyAcceptedCallback(JoinLobbyAcceptedCallbackInfo data);

	internal delegate void OnJoinLobbyAcceptedCallbackInternal(nint messagePtr);
}
