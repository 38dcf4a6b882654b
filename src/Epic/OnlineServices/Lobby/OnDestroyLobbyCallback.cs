/*
 * Destroy-lobby callbacks: an info object publicly and a raw pointer internally.
 */
namespace Epic.OnlineServices.Lobby
{
	public delegate void OnDestroyLobbyCallback(DestroyLobbyCallbackInfo data);

	internal delegate void OnDestroyLobbyCallbackInternal(nint messagePtr);
}
