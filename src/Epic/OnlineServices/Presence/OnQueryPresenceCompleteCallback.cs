/*
 * Presence query completion callbacks: a typed info object publicly and a native pointer
 * internally.
 */
namespace Epic.OnlineServices.Presence
{
	public delegate void OnQueryPresenceCompleteCallback(QueryPresenceCallbackInfo data);

	internal delegate void OnQueryPresenceCompleteCallbackInternal(nint messagePtr);
}
