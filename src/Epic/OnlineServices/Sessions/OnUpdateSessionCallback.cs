/*
 * Update-session callbacks: a typed info object publicly and a native pointer internally.
 */
namespace Epic.OnlineServices.Sessions
{
	public delegate void OnUpdateSessionCallback(UpdateSessionCallbackInfo data);

	internal delegate void OnUpdateSessionCallbackInternal(nint messagePtr);
}
