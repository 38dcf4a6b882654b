/*
 * Remote-connection-closed callbacks: a typed info object publicly and a native pointer
 * internally.
 */
namespace Epic.OnlineServices.P2P
{
	public delegate void OnRemoteConnectionClosedCallback(OnRemoteConnectionClosedInfo data);

	internal delegate void OnRemoteConnectionClosedCallbackInternal(nint messagePtr);
}
