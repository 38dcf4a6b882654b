/*
 * Redeem-entitlements callbacks: the public one takes an info object, the internal one a native
 * pointer.
 */
namespace Epic.OnlineServices.Ecom
{
	public delegate void OnRedeemEntitlementsCallback(RedeemEntitlementsCallbackInfo data);

	internal delegate void OnRedeemEntitlementsCallbackInternal(nint messagePtr);
}
