/*
 * Unlock-achievements completion callbacks: the public one takes an info object, the internal one
 * a native pointer.
 */
namespace Epic.OnlineServices.Achievements
{
	public delegate void OnUnlockAchievementsCompleteCallback(OnUnlockAchievementsCompleteCallbackInfo data);

	internal delegate void OnUnlockAchievementsCompleteCallbackInternal(nint messagePtr);
}
