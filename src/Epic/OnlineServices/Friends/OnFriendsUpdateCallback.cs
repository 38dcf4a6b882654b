/*
 * Friends-update callbacks: the public one takes an OnFriendsUpdateInfo, the internal one a native
 * pointer.
 */
namespace Epic.OnlineServices.Friends
{
	public delegate void OnFriendsUpdateCallback(OnFriendsUpdateInfo data);

	internal delegate void OnFriendsUpdateCallbackInternal(nint messagePtr);
}
