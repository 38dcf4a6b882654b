/*
 * Builds localization term keys by putting a fixed prefix in front of a name.
 */
using UnityEngine;

namespace Prinelix.Language
{
    public partial class LocalizationTerms
    {
        /// <summary>
        /// Spaces become underscores and the result is upper-cased, so "Move Left" gives
        /// "INPUT_ACTION_MOVE_LEFT".
        /// </summary>
        public static string GetActionTerm(string actionName)
        {
            return "INPUT_ACTION_" + actionName.Replace(" ", "_").ToUpper();
        }

        public static string GetActionCategoryTerm(string categoryName)
        {
            return "INPUT_ACTION_CATEGORY_" + categoryName.Replace(" ", "_").ToUpper();
        }

        /// <summary>
        /// Unlike the action builders, this one appends the name unchanged.
        /// </summary>
        public static string GetLeaderboardButtonTerm(string leaderboardName)
        {
            return "LEADERBOARDS_MENU_BUTTON_" + leaderboardName;
        }

        public static string GetAchievementTerm(string achievementName)
        {
            return "ACHIEVEMENT_" + achievementName;
        }
    }
}
