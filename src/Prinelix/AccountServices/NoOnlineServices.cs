/*
 * Provides an offline account service that reports itself initialized and logged in as one local
 * user, reports login success at once, and hands out do-nothing achievement and leaderboard
 * handlers.
 */
using System;
using Prinelix.Obfuscated.Users;

namespace Prinelix.AccountServices
{
    public class AuthCallbackInfo
    {
        /// <summary>
        /// NoOnlineServices.Login always reports 0 here.
        /// </summary>
        public int Result { get; set; }
    }

    /// <summary>
    /// A dummy service. Does nothing.
    /// </summary>
    public class NoOnlineServices : NullObject<NoOnlineServices>, IAccountService, IAuthenticationHandler
    {
        /// <summary>
        /// The user is created once per service object, so the same user and its stats live as long
        /// as the service.
        /// </summary>
        public AccountUser LocalUser { get; } = new SimpleAccountUser("Player 1");
        public string Name => "Local User";
        public bool Initialized => true;
        public bool LoggedIn => true;

        public void Login(Action<AuthCallbackInfo> callback)
        {
            // Login finishes synchronously before returning; a null callback is skipped.
            callback?.Invoke(new AuthCallbackInfo { Result = 0 });
        }

        public IAuthenticationHandler GetAuthenticationHandler()
        {
            return this;
        }

        public IAchievementsHandler GetAchievementsHandler()
        {
            return NoAchievementsHandler.Instance;
        }

        public ILeaderboardHandler GetLeaderboardsHandler()
        {
            return NoLeaderboardHandler.Instance;
        }
    }
}
