/*
 * Write-file completion callbacks: the public one takes an info object, the internal one a native
 * pointer.
 */
namespace Epic.OnlineServices.PlayerDataStorage
{
	public delegate void OnWriteFileCompleteCallback(WriteFileCallbackInfo data);

	internal delegate void OnWriteFileCompleteCallbackInternal(nint messagePtr);
}
