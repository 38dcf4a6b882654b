/*
 * User-info-by-display-name query callbacks: the public one takes an info object, the internal one
 * a native pointer.
 */
namespace Epic.OnlineServices.UserInfo
{
	public delegate void OnQueryUserInfoByDisplayNameCallback(QueryUserInfoByDisplayNameCallbackInfo data);

	internal delegate void OnQueryUserInfoByDisplayNameCallbackInternal(nint messagePtr);
}
