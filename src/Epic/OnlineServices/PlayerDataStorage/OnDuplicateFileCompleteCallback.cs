/*
 * Duplicate-file completion callbacks: an info object publicly and a raw pointer internally.
 */
namespace Epic.OnlineServices.PlayerDataStorage
{
	public delegate void OnDuplicateFileCompleteCallback(DuplicateFileCallbackInfo data);

	internal delegate void OnDuplicateFileCompleteCallbackInternal(nint messagePtr);
}
