/*
 * Unregister-players callbacks: the public one gets an info object, the internal one a native
 * pointer.
 */
namespace Epic.OnlineServices.Sessions
{
	public delegate void OnUnregisterPlayersCallback(UnregisterPlayersCallbackInfo data);

	internal delegate void OnUnregisterPlayersCallbackInternal(nint messagePtr);
}
