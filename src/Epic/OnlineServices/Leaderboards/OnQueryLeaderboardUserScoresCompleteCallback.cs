/*
 * Leaderboard user-scores query completion callbacks: the public one gets an info object, the
 * internal one a native pointer.
 */
namespace Epic.OnlineServices.Leaderboards
{
	public delegate void OnQueryLeaderboardUserScoresCompleteCallback(OnQueryLeaderboardUserScoresCompleteCallbackInfo data);

	internal delegate void OnQueryLeaderboardUserScoresCompleteCallbackInternal(nint messagePtr);
}
