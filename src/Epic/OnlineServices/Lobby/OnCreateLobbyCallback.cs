/*
 * Create-lobby callbacks: the public one takes an info object, the internal one a native pointer.
 */
namespace Epic.OnlineServices.Lobby
{
	public delegate void OnCreateLobbyCallback(CreateLobbyCallbackInfo data);

	internal delegate void OnCreateLobbyCallbackInternal(nint messagePtr);
}
