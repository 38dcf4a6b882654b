/*
 * Join-session callbacks: a typed info object publicly and a native pointer internally.
 */
namespace Epic.OnlineServices.Sessions
{
	public delegate void OnJoinSessionCallback(JoinSessionCallbackInfo data);

	internal delegate void OnJoinSessionCallbackInternal(nint messagePtr);
}
