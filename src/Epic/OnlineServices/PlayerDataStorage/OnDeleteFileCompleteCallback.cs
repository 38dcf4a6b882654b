/*
 * Delete-file completion callbacks: the public one takes an info object, the internal one a native
 * pointer.
 */
namespace Epic.OnlineServices.PlayerDataStorage
{
	public delegate void OnDeleteFileCompleteCallback(DeleteFileCallbackInfo data);

	internal delegate void OnDeleteFileCompleteCallbackInternal(nint messagePtr);
}
