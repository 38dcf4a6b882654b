/*
 * Read-file completion callbacks: an info object publicly and a native pointer internally.
 */
namespace Epic.OnlineServices.PlayerDataStorage
{
	public delegate void OnReadFileCompleteCallback(ReadFileCallbackInfo data);

	internal delegate void OnReadFileCompleteCallbackInternal(nint messagePtr);
}
