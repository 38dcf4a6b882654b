/*
 * Two auth token kinds: Client is 0 and User is 1.
 */
namespace Epic.OnlineServices.Auth
{
	public enum AuthTokenType
	{
		Client,
		User
	}
}
