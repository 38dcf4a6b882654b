/*
 * Collects thirteen leaderboard names as compile-time string constants, each value spelled exactly
 * like its field name.
 */
namespace Prinelix.AccountServices
{
    public class LeaderboardNames
    {
        /// <summary>
        /// Because these are const, their values are copied into calling code at compile time, so a
        /// changed value reaches only callers that are rebuilt.
        /// </summary>
        public const string MOST_TIME_PLAYED = "MOST_TIME_PLAYED";
        public const string MOST_DAYS_SURVIVED = "MOST_DAYS_SURVIVED";
        public const string QUICKEST_ESCAPE = "QUICKEST_ESCAPE";
        public const string MOST_ISLANDS_HOPPED = "MOST_ISLANDS_HOPPED";
        public const string MOST_ISLANDS_EXPLORED = "MOST_ISLANDS_EXPLORED";
        public const string MOST_FISH_FISHED = "MOST_FISH_FISHED";
        public const string MOST_ANIMALS_KILLED = "MOST_ANIMALS_KILLED";
        public const string MOST_ANIMALS_TRAPPED = "MOST_ANIMALS_TRAPPED";
        public const string MOST_ITEMS_CRAFTED = "MOST_ITEMS_CRAFTED";
        public const string MOST_ITEMS_LOOTED = "MOST_ITEMS_LOOTED";
        public const string MOST_SHIPS_SCAVENGED = "MOST_SHIPS_SCAVENGED";
        public const string MOST_STATUS_EFFECTS = "MOST_STATUS_EFFECTS";
        public const string MOST_ISLANDS_CREATED = "MOST_ISLANDS_CREATED";
    }
}
