/*
 * Connect link-account callbacks, which share their names with the Auth pair and differ from it
 * only by namespace.
 */
namespace Epic.OnlineServices.Connect
{
	public delegate void OnLinkAccountCallback(LinkAccountCallbackInfo data);

	internal delegate void OnLinkAccountCallbackInternal(nint messagePtr);
}
