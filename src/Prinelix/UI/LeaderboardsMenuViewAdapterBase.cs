/*
 * Declares the leaderboards menu contract: an element built from a LeaderboardData, a back button,
 * and methods that fill the entry list, switch the shown leaderboard and set the user's own entry.
 */
using System.Collections.Generic;

namespace Prinelix.UI
{
    public abstract class LeaderboardsMenuViewAdapterBase : MenuViewAdapterBase
    {
		public abstract IEnumerable<ILeaderboardElement> LeaderboardButtons { get; }
		public abstract IButtonViewAdapter BackButton { get; }

		public abstract ILeaderboardElement CreateLeaderboardButton(LeaderboardData leaderboardData);
		public abstract void CreateLeaderboardEntries(IEnumerable<LeaderboardEntryData> leaderboardEntries);
		public abstract void SetLeaderboard(LeaderboardData leaderboardData);
		public abstract void SetUserLeaderboardEntry(LeaderboardEntryData leaderboardEntryData);
	}
}
