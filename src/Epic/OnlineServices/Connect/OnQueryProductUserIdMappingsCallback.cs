/*
 * Product-user-id mapping query callbacks: the public one takes an info object, the internal one a
 * native pointer.
 */
namespace Epic.OnlineServices.Connect
{
	public delegate void OnQueryProductUserIdMappingsCallback(QueryProductUserIdMappingsCallbackInfo data);

	internal delegate void OnQueryProductUserIdMappingsCallbackInternal(nint messagePtr);
}
