/*
 * Lobby member status events, from Joined at 0 to Closed at 5.
 */
namespace Epic.OnlineServices.Lobby
{
	public enum LobbyMemberStatus
	{
		Joined,
		Left,
		Disconnected,
		Kicked,
		Promoted,
		Closed
	}
}
