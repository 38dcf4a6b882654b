/*
 * Title-storage query-file callbacks: the public one takes an info object, the internal one a
 * native pointer.
 */
namespace Epic.OnlineServices.TitleStorage
{
	public delegate void OnQueryFileCompleteCallback(QueryFileCallbackInfo data);

	internal delegate void OnQueryFileCompleteCallbackInternal(nint messagePtr);
}
