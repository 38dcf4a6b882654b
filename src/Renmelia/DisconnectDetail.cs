/*
 * Disconnect reasons: 0 is Intended, and 1 to 8 mark timeouts or a kick by the server.
 */
namespace Renmelia
{
	public enum DisconnectDetail
	{
		Intended = 0,
		Timeout_PalmSegments = 1,
		Timeout_Fence = 2,
		Timeout_MissionStart = 3,
		Timeout_Messages = 4,
		Timeout_StayAlive = 5,
		Timeout_Linking = 6,
		Kicked_By_Server = 7,
		Timeout_Liferaft = 8
	}
}
