/*
 * Packet delivery modes; UnreliableUnordered is 0 and therefore the default.
 */
namespace Epic.OnlineServices.P2P
{
	public enum PacketReliability
	{
		UnreliableUnordered,
		ReliableUnordered,
		ReliableOrdered
	}
}
