/*
 * Stat ingest completion callbacks: an info object publicly and a native pointer internally.
 */
namespace Epic.OnlineServices.Stats
{
	public delegate void OnIngestStatCompleteCallback(IngestStatCompleteCallbackInfo data);

	internal delegate void OnIngestStatCompleteCallbackInternal(nint messagePtr);
}
