/*
 * Player-storage transfer-progress callbacks: the public one gets an info object, the internal one
 * a native pointer.
 */
namespace Epic.OnlineServices.PlayerDataStorage
{
	public delegate void OnFileTransferProgressCallback(FileTransferProgressCallbackInfo data);

	internal delegate void OnFileTransferProgressCallbackInternal(nint messagePtr);
}
