/*
 * Auth link-account callbacks: the public one takes an info object, the internal one a raw
 * pointer.
 */
namespace Epic.OnlineServices.Auth
{
	public delegate void OnLinkAccountCallback(LinkAccountCallbackInfo data);

	internal delegate void OnLinkAccountCallbackInternal(nint messagePtr);
}
