/*
 * Title-storage read-data callbacks that return this namespace's own ReadResult, not the
 * player-storage one.
 */
namespace Epic.OnlineServices.TitleStorage
{
	public delegate ReadResult OnReadFileDataCallback(ReadFileDataCallbackInfo data);

	internal delegate ReadResult OnReadFileDataCallbackInternal(nint messagePtr);
}
