using System;
using System.Collections.Generic;
using Prinelix.Obfuscated.Users;

namespace Prinelix.AccountServices
{
    /// <summary>
    /// The download methods return nothing; results arrive only through the three events, so
    /// subscribe before calling them.
    /// </summary>
    public interface ILeaderboardHandler
    {
        /// <summary>
        /// Is leaderboard service up and running.
        /// </summary>
        bool Connected { get; }

        /// <summary>
        /// Download all leaderboards via service.
        /// </summary>
        void DownloadLeaderboards();

        /// <summary>
        /// Download entires by given name.
        /// </summary>
        /// <param name="leaderboardName">Name of the leaderboard to download.</param>
        void DownloadLeaderboardEntries(string leaderboardName);

        /// <summary>
        /// Downloads entries relative to user by the given name.
        /// </summary>
        /// <param name="leaderboardName">Name of the leaderboard to download.</param>
        void DownloadLeaderboardEntryForUser(string leaderboardName);

        /// <summary>
        /// Submit score to leaderboard.
        /// </summary>
        /// <param name="leaderboardName">Name of the leaderboard to submit score to.</param>
        /// <param name="score">Score to submit to the leaderboard.</param>
        void SubmitScore(string leaderboardName, int score);

        /// <summary>
        /// Submit stats collection to set leaderboards.
        /// </summary>
        /// <param name="stats">Stats collection to submit scores from.</param>
        void SubmitScores(AccountUserStats stats);

        /// <summary>
        /// Event when leaderboards downloaded.
        /// </summary>
        event Action<LeaderboardData> LeaderboardDownloaded;

        /// <summary>
        /// Event when leaderboard entries are downloaded.
        /// </summary>
        event Action<IEnumerable<LeaderboardEntryData>> LeaderboardEntriesDownloaded;

        /// <summary>
        /// Event when leaderboard entries are downloaded for the user.
        /// </summary>
        event Action<LeaderboardEntryData> LeaderboardEntryDownloadedForUser;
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
