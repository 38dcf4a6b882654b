/*
 * Title-storage transfer-progress callbacks, separate from the player-storage pair with the same
 * name.
 */
namespace Epic.OnlineServices.TitleStorage
{
	public delegate void OnFileTransferProgressCallback(FileTransferProgressCallbackInfo data);

	internal delegate void OnFileTransferProgressCallbackInternal(nint messagePtr);
}
