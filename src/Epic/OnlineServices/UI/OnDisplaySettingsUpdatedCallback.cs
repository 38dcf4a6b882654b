/*
 * Display-settings-updated callbacks: the public one takes an info object, the internal one a
 * native pointer.
 */
namespace Epic.OnlineServices.UI
{
	public delegate void OnDisplaySettingsUpdatedCallback(OnDisplaySettingsUpdatedCallbackInfo data);

	internal delegate void OnDisplaySettingsUpdatedCallbackInternal(nint messagePtr);
}
