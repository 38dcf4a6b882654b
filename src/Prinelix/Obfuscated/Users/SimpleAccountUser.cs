/*
 * Creates an account user whose id and display name are both set to the single given string.
 */
namespace Prinelix.Obfuscated.Users
{
    public class SimpleAccountUser : AccountUser
    {
        public SimpleAccountUser(string id)
        {
            UserInfo = new AccountUserInfo
            {
                UserId = id,
                DisplayName = id
            };
        }
    }
}
