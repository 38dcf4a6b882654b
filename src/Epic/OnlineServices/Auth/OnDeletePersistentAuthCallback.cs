/*
 * Delete-persistent-auth callbacks: the public one receives an info object, the internal one a
 * native pointer.
 */
namespace Epic.OnlineServices.Auth
{
	public delegate void OnDeletePersistentAuthCallback(DeletePersistentAuthCallbackInfo data);

	internal delegate void OnDeletePersistentAuthCallbackInternal(nint messagePtr);
}
