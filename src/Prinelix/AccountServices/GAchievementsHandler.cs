/*
 * Gives callers one achievements handler through GAchievementsHandler.Get; its starting handler,
 * NoAchievementsHandler, reports every achievement as locked and ignores stats and unlocks.
 */
using Prinelix.Obfuscated.Users;

namespace Prinelix.AccountServices
{
    public class NoAchievementsHandler : NullObject<NoAchievementsHandler>, IAchievementsHandler
    {
        public bool IsAchievementUnlocked(EAchievement achId)
        {
            return false;
        }

        public void SubmitStats(AccountUserStats stats, bool immediate = false)
        {
        }

        public void UnlockAchievement(EAchievement ach)
        {
        }
    }

    public static class GAchievementsHandler
    {
        /// <summary>
        /// Starts as the shared do-nothing instance, so Get returns a handler rather than null.
        /// </summary>
        private static IAchievementsHandler m_handler = NoAchievementsHandler.Instance;

        public static IAchievementsHandler Get()
        {
            return m_handler;
        }
    } 
}
