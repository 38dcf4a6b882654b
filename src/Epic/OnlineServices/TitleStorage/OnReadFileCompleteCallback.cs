/*
 * Title-storage read completion callbacks: the public one gets an info object, the internal one a
 * native pointer.
 */
namespace Epic.OnlineServices.TitleStorage
{
	public delegate void OnReadFileCompleteCallback(ReadFileCallbackInfo data);

	internal delegate void OnReadFileCompleteCallbackInternal(nint messagePtr);
}
