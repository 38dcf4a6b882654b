/*
 * Set-presence completion callbacks, named without the On prefix their siblings use.
 */
namespace Epic.OnlineServices.Presence
{
	public delegate void SetPresenceCompleteCallback(SetPresenceCallbackInfo data);

	internal delegate void SetPresenceCompleteCallbackInternal(nint messagePtr);
}
