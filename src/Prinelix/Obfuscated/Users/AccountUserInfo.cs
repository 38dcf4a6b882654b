namespace Prinelix.Obfuscated.Users
{
    /// <summary>
    /// A data class to hold user information.
    /// </summary>
    public class AccountUserInfo
    {
        /// <summary>
        /// The user's display name.
        /// </summary>
        public string DisplayName { get; set; }

        /// <summary>
        /// The user's universal id.
        /// </summary>
        public string UserId { get; set; }
    }
}
