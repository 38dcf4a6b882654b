/*
 * Friendship states in order, from NotFriends at 0 to Friends at 3.
 */
namespace Epic.OnlineServices.Friends
{
	public enum FriendsStatus
	{
		NotFriends,
		InviteSent,
		InviteReceived,
		Friends
	}
}
