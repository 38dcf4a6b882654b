/*
 * Title-storage cache deletion callbacks: a typed info object publicly and a raw pointer
 * internally.
 */
namespace Epic.OnlineServices.TitleStorage
{
	public delegate void OnDeleteCacheCompleteCallback(DeleteCacheCallbackInfo data);

	internal delegate void OnDeleteCacheCompleteCallbackInternal(nint messagePtr);
}
