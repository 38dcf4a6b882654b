/*
 * Title-storage file-list query callbacks: an info object publicly and a native pointer
 * internally.
 */
namespace Epic.OnlineServices.TitleStorage
{
	public delegate void OnQueryFileListCompleteCallback(QueryFileListCallbackInfo data);

	internal delegate void OnQueryFileListCompleteCallbackInternal(nint messagePtr);
}
