/*
 * Checkout completion callbacks: an info object publicly and a native pointer internally.
 */
namespace Epic.OnlineServices.Ecom
{
	public delegate void OnCheckoutCallback(CheckoutCallbackInfo data);

	internal delegate void OnCheckoutCallbackInternal(nint messagePtr);
}
