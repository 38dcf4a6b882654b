/*
 * Entitlement query callbacks: the public one gets an info object, the internal one a pointer.
 */
namespace Epic.OnlineServices.Ecom
{
	public delegate void OnQueryEntitlementsCallback(QueryEntitlementsCallbackInfo data);

	internal delegate void OnQueryEntitlementsCallbackInternal(nint messagePtr);
}
