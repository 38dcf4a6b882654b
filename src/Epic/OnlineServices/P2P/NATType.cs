/*
 * NAT classifications: Unknown is 0, followed by Open, Moderate and Strict.
 */
namespace Epic.OnlineServices.P2P
{
	public enum NATType
	{
		Unknown,
		Open,
		Moderate,
		Strict
	}
}
