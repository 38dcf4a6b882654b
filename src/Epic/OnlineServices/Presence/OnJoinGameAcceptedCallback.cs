/*
 * Join-game-accepted callbacks: an info object publicly and a native pointer internally.
 */
namespace Epic.OnlineServices.Presence
{
	public delegate void OnJoinGameAcceptedCallback(JoinGameAcceptedCallbackInfo data);

	internal delegate void OnJoinGameAcceptedCallbackInternal(nint messagePtr);
}
