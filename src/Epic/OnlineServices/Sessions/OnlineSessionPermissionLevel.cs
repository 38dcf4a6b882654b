/*
 * Session permission levels, from PublicAdvertised at 0 to InviteOnly at 2.
 */
namespace Epic.OnlineServices.Sessions
{
	public enum OnlineSessionPermissionLevel
	{
		PublicAdvertised,
		JoinViaPresence,
		InviteOnly
	}
}
