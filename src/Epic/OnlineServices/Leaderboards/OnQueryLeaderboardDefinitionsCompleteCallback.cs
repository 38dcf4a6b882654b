/*
 * Leaderboard-definitions query completion callbacks: the public one receives an info object, the
 * internal one a native pointer.
 */
namespace Epic.OnlineServices.Leaderboards
{
	public delegate void OnQueryLeaderboardDefinitionsCompleteCallback(OnQueryLeaderboardDefinitionsCompleteCallbackInfo data);

	internal delegate void OnQueryLeaderboardDefinitionsCompleteCallbackInternal(nint messagePtr);
}
