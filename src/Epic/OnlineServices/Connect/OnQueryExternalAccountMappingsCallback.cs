/*
 * External-account-mapping query callbacks: the public one gets an info object, the internal one a
 * native pointer.
 */
namespace Epic.OnlineServices.Connect
{
	public delegate void OnQueryExternalAccountMappingsCallback(QueryExternalAccountMappingsCallbackInfo data);

	internal delegate void OnQueryExternalAccountMappingsCallbackInternal(nint messagePtr);
}
