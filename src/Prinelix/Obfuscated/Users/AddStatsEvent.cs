// Event raised when a player adds to the statistics (a kill, a catch, an island hopped...).
using Prinelix.Events;

namespace Prinelix.Obfuscated.Users
{
    /// <summary>
    /// Carries the counts to add for one player; the achievements of that player add them to the
    /// session stats of the local user.
    /// </summary>
    public class AddStatsEvent : IEvent
    {
        /// <summary>
        /// Id of the player the stats belong to (0 is the host's player).
        /// </summary>
        public int PlayerId { get; }

        public Stats StatsToAdd { get; }

        public AddStatsEvent(int playerId, Stats statsToAdd)
        {
            PlayerId = playerId;
            StatsToAdd = statsToAdd ?? new Stats();
        }
    }
}
