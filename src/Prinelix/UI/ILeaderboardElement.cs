/*
 * Button adapter holding one LeaderboardData; the property has no setter, so SetLeaderboardData is
 * how it is replaced.
 */
using Prinelix.UI;

namespace Prinelix.UI
{
	public interface ILeaderboardElement : IButtonViewAdapter
	{
		#region Properties

		LeaderboardData LeaderboardData { get; }

		#endregion

		#region Public Methods

		void SetLeaderboardData(LeaderboardData leaderboardData);

		#endregion
	}
}
