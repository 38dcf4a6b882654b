/*
 * Verify-user-auth callbacks: the public one takes an info object, the internal one a native
 * pointer.
 */
namespace Epic.OnlineServices.Auth
{
	public delegate void OnVerifyUserAuthCallback(VerifyUserAuthCallbackInfo data);

	internal delegate void OnVerifyUserAuthCallbackInternal(nint messagePtr);
}
