/*
 * User-info-by-external-account query callbacks: an info object publicly and a native pointer
 * internally.
 */
namespace Epic.OnlineServices.UserInfo
{
	public delegate void OnQueryUserInfoByExternalAccountCallback(QueryUserInfoByExternalAccountCallbackInfo data);

	internal delegate void OnQueryUserInfoByExternalAccountCallbackInternal(nint messagePtr);
}
