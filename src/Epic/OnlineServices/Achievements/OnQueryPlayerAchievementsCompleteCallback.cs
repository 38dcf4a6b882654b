/*
 * Query-player-achievements completion callbacks: the public one takes an info object, the
 * internal one a native pointer.
 */
namespace Epic.OnlineServices.Achievements
{
	public delegate void OnQueryPlayerAchievementsCompleteCallback(OnQueryPlayerAchievementsCompleteCallbackInfo data);

	internal delegate void OnQueryPlayerAchievementsCompleteCallbackInternal(nint messagePtr);
}
