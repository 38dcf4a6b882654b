/*
 * NAT-type query completion callbacks: the public one gets an info object, the internal one a
 * native pointer.
 */
namespace Epic.OnlineServices.P2P
{
	public delegate void OnQueryNATTypeCompleteCallback(OnQueryNATTypeCompleteInfo data);

	internal delegate void OnQueryNATTypeCompleteCallbackInternal(nint messagePtr);
}
