/*
 * Log message sinks: the public one gets a LogMessage, the internal one a native pointer.
 */
namespace Epic.OnlineServices.Logging
{
	public delegate void LogMessageFunc(LogMessage message);

	internal delegate void LogMessageFuncInternal(nint messagePtr);
}
