/*
 * Update-lobby callbacks: a typed info object publicly and a native pointer internally.
 */
namespace Epic.OnlineServices.Lobby
{
	public delegate void OnUpdateLobbyCallback(UpdateLobbyCallbackInfo data);

	internal delegate void OnUpdateLobbyCallbackInternal(nint messagePtr);
}
