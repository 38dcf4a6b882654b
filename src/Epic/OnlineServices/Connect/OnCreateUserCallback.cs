/*
 * Create-user callbacks: the public one takes an info object, the internal one a native pointer.
 */
namespace Epic.OnlineServices.Connect
{
	public delegate void OnCreateUserCallback(CreateUserCallbackInfo data);

	internal delegate void OnCreateUserCallbackInternal(nint messagePtr);
}
