/*
 * Offer query callbacks: the public one takes an info object, the internal one a native pointer.
 */
namespace Epic.OnlineServices.Ecom
{
	public delegate void OnQueryOffersCallback(QueryOffersCallbackInfo data);

	internal delegate void OnQueryOffersCallbackInternal(nint messagePtr);
}
