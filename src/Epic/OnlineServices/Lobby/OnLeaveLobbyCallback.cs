/*
 * Leave-lobby callbacks: the public one gets an info object, the internal one a native pointer.
 */
namespace Epic.OnlineServices.Lobby
{
	public delegate void OnLeaveLobbyCallback(LeaveLobbyCallbackInfo data);

	internal delegate void OnLeaveLobbyCallbackInternal(nint messagePtr);
}
