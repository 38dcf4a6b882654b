// The player's statistics: counts added up over a session and over all sessions (see AccountUserStats).
namespace Prinelix.Obfuscated.Users
{
    /// <summary>
    /// One count per statistic of EStat; the totals of TIME_PLAYED_TOTAL and DAYS_SURVIVED_TOTAL are the
    /// TimePlayed and DaysSurvived of the total stats. Adding and subtracting go field by field.
    /// </summary>
    [System.Serializable]
    public class Stats
    {
        /// <summary>
        /// Whole seconds.
        /// </summary>
        public int TimePlayed;
        public int DaysSurvived;
        public int IslandsHopped;
        public int IslandsExplored;
        public int FishFished;
        public int AnimalsKilled;
        public int AnimalsTrapped;
        public int ItemsCrafted;
        public int ItemsLooted;
        public int ShipsScavenged;
        public int StatusEffects;
        public int IslandsInserted;
        public int IslandsCreated;

        /// <summary>
        /// Sets every count back to 0.
        /// </summary>
        public void Reset()
        {
            TimePlayed = 0;
            DaysSurvived = 0;
            IslandsHopped = 0;
            IslandsExplored = 0;
            FishFished = 0;
            AnimalsKilled = 0;
            AnimalsTrapped = 0;
            ItemsCrafted = 0;
            ItemsLooted = 0;
            ShipsScavenged = 0;
            StatusEffects = 0;
            IslandsInserted = 0;
            IslandsCreated = 0;
        }

        /// <summary>
        /// A new Stats with each count of a and b added; a null side counts as all zeros.
        /// </summary>
        public static Stats operator +(Stats a, Stats b)
        {
            return Combine(a, b, 1);
        }

        /// <summary>
        /// A new Stats with each count of b taken from a; a null side counts as all zeros.
        /// </summary>
        public static Stats operator -(Stats a, Stats b)
        {
            return Combine(a, b, -1);
        }

        private static Stats Combine(Stats a, Stats b, int sign)
        {
            a = a ?? new Stats();
            b = b ?? new Stats();
            return new Stats
            {
                TimePlayed = a.TimePlayed + sign * b.TimePlayed,
                DaysSurvived = a.DaysSurvived + sign * b.DaysSurvived,
                IslandsHopped = a.IslandsHopped + sign * b.IslandsHopped,
                IslandsExplored = a.IslandsExplored + sign * b.IslandsExplored,
                FishFished = a.FishFished + sign * b.FishFished,
                AnimalsKilled = a.AnimalsKilled + sign * b.AnimalsKilled,
                AnimalsTrapped = a.AnimalsTrapped + sign * b.AnimalsTrapped,
                ItemsCrafted = a.ItemsCrafted + sign * b.ItemsCrafted,
                ItemsLooted = a.ItemsLooted + sign * b.ItemsLooted,
                ShipsScavenged = a.ShipsScavenged + sign * b.ShipsScavenged,
                StatusEffects = a.StatusEffects + sign * b.StatusEffects,
                IslandsInserted = a.IslandsInserted + sign * b.IslandsInserted,
                IslandsCreated = a.IslandsCreated + sign * b.IslandsCreated,
            };
        }
    }
}
