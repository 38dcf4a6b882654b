/*
 * Read-file data callbacks in public and pointer forms; both return a ReadResult to continue, fail
 * or cancel.
 */
namespace Epic.OnlineServices.PlayerDataStorage
{
	public delegate ReadResult OnReadFileDataCallback(ReadFileDataCallbackInfo data);

	internal delegate ReadResult OnReadFileDataCallbackInternal(nint messagePtr);
}
