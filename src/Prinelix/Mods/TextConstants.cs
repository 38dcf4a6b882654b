// The localization terms of the messages that session joining reports.
namespace Prinelix.Mods
{
	public static class TextConstants
	{
		/// <summary>
		/// The user could not be authenticated for an online session.
		/// </summary>
		public const string AUTH_TOKEN_USER_FAILED = "AUTH_TOKEN_USER_FAILED";
	}
}
