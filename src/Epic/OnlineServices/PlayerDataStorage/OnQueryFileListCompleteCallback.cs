/*
 * Query-file-list completion callbacks: the public one takes an info object, the internal one a
 * native pointer.
 */
namespace Epic.OnlineServices.PlayerDataStorage
{
	public delegate void OnQueryFileListCompleteCallback(QueryFileListCallbackInfo data);

	internal delegate void OnQueryFileListCompleteCallbackInternal(nint messagePtr);
}
