/*
 * Register-players callbacks: the public one takes an info object, the internal one a native
 * pointer.
 */
namespace Epic.OnlineServices.Sessions
{
	public delegate void OnRegisterPlayersCallback(RegisterPlayersCallbackInfo data);

	internal delegate void OnRegisterPlayersCallbackInternal(nint messagePtr);
}
