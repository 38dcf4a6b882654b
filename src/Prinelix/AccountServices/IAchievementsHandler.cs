using Prinelix.Obfuscated.Users;

namespace Prinelix.AccountServices
{
    /// <summary>
    /// Handler with no platform: an unlocked achievement is kept in the player prefs, as a platform keeps it.
    /// </summary>
    public class NoAchievementsHandler : NullObject<NoAchievementsHandler>, IAchievementsHandler
    {
        public bool IsAchievementUnlocked(EAchievement achId)
        {
            return UnityEngine.PlayerPrefs.GetInt("ACHIEVEMENT_" + achId) == 1;
        }

        public void SubmitStats(AccountUserStats stats, bool immediate = false)
        {
        }

        public void UnlockAchievement(EAchievement ach)
        {
            UnityEngine.PlayerPrefs.SetInt("ACHIEVEMENT_" + ach, 1);
        }
    }

    public static class GAchievementsHandler
    {
        /// <summary>
        /// Fixed to the offline handler, since nothing here sets another.
        /// </summary>
        private static IAchievementsHandler m_handler = NoAchievementsHandler.Instance;

        public static IAchievementsHandler Get()
        {
            return m_handler;
        }
    } 
}
