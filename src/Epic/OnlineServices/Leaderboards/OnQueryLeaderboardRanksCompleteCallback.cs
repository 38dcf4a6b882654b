/*
 * Leaderboard-ranks query completion callbacks: an info object publicly and a native pointer
 * internally.
 */
namespace Epic.OnlineServices.Leaderboards
{
	public delegate void OnQueryLeaderboardRanksCompleteCallback(OnQueryLeaderboardRanksCompleteCallbackInfo data);

	internal delegate void OnQueryLeaderboardRanksCompleteCallbackInternal(nint messagePtr);
}
