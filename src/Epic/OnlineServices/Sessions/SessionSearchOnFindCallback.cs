/*
 * Session search find callbacks: the public one takes an info object, the internal one a native
 * pointer.
 */
namespace Epic.OnlineServices.Sessions
{
	public delegate void SessionSearchOnFindCallback(SessionSearchFindCallbackInfo data);

	internal delegate void SessionSearchOnFindCallbackInternal(nint messagePtr);
}
