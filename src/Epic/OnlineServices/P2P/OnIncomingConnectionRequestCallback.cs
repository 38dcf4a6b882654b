/*
 * Incoming-connection-request callbacks: an info object publicly and a native pointer internally.
 */
namespace Epic.OnlineServices.P2P
{
	public delegate void OnIncomingConnectionRequestCallback(OnIncomingConnectionRequestInfo data);

	internal delegate void OnIncomingConnectionRequestCallbackInternal(nint messagePtr);
}
