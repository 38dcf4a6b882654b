/*
 * User-info query callbacks: the public one gets an info object, the internal one a native
 * pointer.
 */
namespace Epic.OnlineServices.UserInfo
{
	public delegate void OnQueryUserInfoCallback(QueryUserInfoCallbackInfo data);

	internal delegate void OnQueryUserInfoCallbackInternal(nint messagePtr);
}
