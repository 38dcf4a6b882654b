using System;
using System.Collections.Generic;
using Prinelix.Obfuscated.Users;

namespace Prinelix.AccountServices
{
    public interface ILeaderboardHandler
    {
        bool Connected { get; }
        event Action<LeaderboardData> LeaderboardDownloaded;
        event Action<IEnumerable<LeaderboardEntryData>> LeaderboardEntriesDownloaded;
        event Action<LeaderboardEntryData> LeaderboardEntryDownloadedForUser;

        void DownloadLeaderboardEntries(string leaderboardName);
        void DownloadLeaderboardEntryForUser(string leaderboardName);
        void DownloadLeaderboards();
        void SubmitScore(string leaderboardName, int score);
        void SubmitScores(AccountUserStats stats);
    }

    /// <summary>
    /// Handler that does nothing: never connected, and its events keep no subscribers.
    /// </summary>
    public class NoLeaderboardHandler : NullObject<NoLeaderboardHandler>, ILeaderboardHandler
    {
        public bool Connected => false;
        /// <summary>
        /// Empty accessors drop the handlers, so these events never fire.
        /// </summary>
        public event Action<LeaderboardData> LeaderboardDownloaded { add { } remove { } }
        public event Action<IEnumerable<LeaderboardEntryData>> LeaderboardEntriesDownloaded { add { } remove { } }
        public event Action<LeaderboardEntryData> LeaderboardEntryDownloadedForUser { add { } remove { } }


        public void DownloadLeaderboardEntries(string leaderboardName)
        {
        }

        public void DownloadLeaderboardEntryForUser(string leaderboardName)
        {
        }

        public void DownloadLeaderboards()
        {
        }

        public void SubmitScore(string leaderboardName, int score)
        {
        }

        public void SubmitScores(AccountUserStats stats)
        {
        }
    }

    public static class GLeaderboardHandler
    {
        /// <summary>
        /// Fixed to the no-op handler, since nothing here sets another.
        /// </summary>
        private static ILeaderboardHandler m_handler = NoLeaderboardHandler.Instance;

        public static ILeaderboardHandler Get()
        {
            return m_handler;
        }
    }
}
