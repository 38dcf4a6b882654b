/*
 * Ownership-token query callbacks: the public one gets an info object, the internal one a pointer.
 */
namespace Epic.OnlineServices.Ecom
{
	public delegate void OnQueryOwnershipTokenCallback(QueryOwnershipTokenCallbackInfo data);

	internal delegate void OnQueryOwnershipTokenCallbackInternal(nint messagePtr);
}
