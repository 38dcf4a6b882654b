/*
 * Presence-changed callbacks: the public one takes an info object, the internal one a native
 * pointer.
 */
namespace Epic.OnlineServices.Presence
{
	public delegate void OnPresenceChangedCallback(PresenceChangedCallbackInfo data);

	internal delegate void OnPresenceChangedCallbackInternal(nint messagePtr);
}
