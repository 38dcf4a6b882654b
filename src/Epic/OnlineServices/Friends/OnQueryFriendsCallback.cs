/*
 * Query-friends callbacks: the public one takes an info object, the internal one a native pointer.
 */
namespace Epic.OnlineServices.Friends
{
	public delegate void OnQueryFriendsCallback(QueryFriendsCallbackInfo data);

	internal delegate void OnQueryFriendsCallbackInternal(nint messagePtr);
}
