/*
 * Query-file completion callbacks: a typed info object publicly and a native pointer internally.
 */
namespace Epic.OnlineServices.PlayerDataStorage
{
	public delegate void OnQueryFileCompleteCallback(QueryFileCallbackInfo data);

	internal delegate void OnQueryFileCompleteCallbackInternal(nint messagePtr);
}
