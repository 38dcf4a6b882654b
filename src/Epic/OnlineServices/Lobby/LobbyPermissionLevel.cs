/*
 * Lobby permission levels, from Publicadvertised at 0 to Inviteonly at 2.
 */
namespace Epic.OnlineServices.Lobby
{
	public enum LobbyPermissionLevel
	{
		Publicadvertised,
		Joinviapresence,
		Inviteonly
	}
}
