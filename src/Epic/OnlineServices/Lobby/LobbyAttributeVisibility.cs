/*
 * Lobby attribute visibility; Public is 0 and therefore the default.
 */
namespace Epic.OnlineServices.Lobby
{
	public enum LobbyAttributeVisibility
	{
		Public,
		Private
	}
}
