/*
 * Relay usage policy: NoRelays is 0, AllowRelays 1 and ForceRelays 2.
 */
namespace Epic.OnlineServices.P2P
{
	public enum RelayControl
	{
		NoRelays,
		AllowRelays,
		ForceRelays
	}
}
