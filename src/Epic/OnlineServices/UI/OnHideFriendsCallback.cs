/*
 * Hide-friends callbacks: a typed info object publicly and a native pointer internally.
 */
namespace Epic.OnlineServices.UI
{
	public delegate void OnHideFriendsCallback(HideFriendsCallbackInfo data);

	internal delegate void OnHideFriendsCallbackInternal(nint messagePtr);
}
