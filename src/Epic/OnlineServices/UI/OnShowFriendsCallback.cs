/*
 * Show-friends callbacks: the public one gets an info object, the internal one a native pointer.
 */
namespace Epic.OnlineServices.UI
{
	public delegate void OnShowFriendsCallback(ShowFriendsCallbackInfo data);

	internal delegate void OnShowFriendsCallbackInternal(nint messagePtr);
}
