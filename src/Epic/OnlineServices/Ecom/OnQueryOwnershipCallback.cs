/*
 * Ownership query callbacks: a typed info object publicly and a native pointer internally.
 */
namespace Epic.OnlineServices.Ecom
{
	public delegate void OnQueryOwnershipCallback(QueryOwnershipCallbackInfo data);

	internal delegate void OnQueryOwnershipCallbackInternal(nint messagePtr);
}
