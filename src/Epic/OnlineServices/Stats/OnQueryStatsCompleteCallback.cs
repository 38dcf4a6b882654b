/*
 * Stat query completion callbacks: the public one gets an info object, the internal one a native
 * pointer.
 */
namespace Epic.OnlineServices.Stats
{
	public delegate void OnQueryStatsCompleteCallback(OnQueryStatsCompleteCallbackInfo data);

	internal delegate void OnQueryStatsCompleteCallbackInternal(nint messagePtr);
}
