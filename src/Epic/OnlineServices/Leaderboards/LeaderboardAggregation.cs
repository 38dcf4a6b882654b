/*
 * Ways leaderboard scores are aggregated: Min is 0, Max 1, Sum 2 and Latest 3.
 */
namespace Epic.OnlineServices.Leaderboards
{
	public enum LeaderboardAggregation
	{
		Min,
		Max,
		Sum,
		Latest
	}
}
