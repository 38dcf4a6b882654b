namespace Prinelix.Obfuscated.Users
{
    /// <summary>
    /// A base class for all user types.
    /// </summary>
    public class AccountUser
    {
        /// <summary>
        /// Basic information about a user filled by the service.
        /// </summary>
        public AccountUserInfo UserInfo { get; protected set; }

        /// <summary>
        /// Stats for the user.
        /// </summary>
        public AccountUserStats UserStats { get; } = new AccountUserStats();
    }
}
