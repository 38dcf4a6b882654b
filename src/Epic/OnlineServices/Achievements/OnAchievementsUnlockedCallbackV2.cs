using System;
using Epic.OnlineServices;

namespace Epic.OnlineServices.Achievements
{
	/// <summary>
	/// Function prototype definition for notifications that come from <see cref="Epic.OnlineServices.Achievements.AchievementsInterface.AddNotifyAchievementsUnlockedV2" />
	/// The caller of the function is responsible for <see cref="Epic.OnlineServices.Achievements.UnlockedAchievementHandle.Release()" /> any valid <see cref="Epic.OnlineServices.Achievements.UnlockedAchievementHandle" /> in <see cref="Epic.OnlineServices.Achievements.OnAchievementsUnlockedCallbackV2Info.UnlockedAchievementId" />
	/// </summary>
	/// <param name="data">A <see cref="Epic.OnlineServices.Achievements.OnAchievementsUnlockedCallbackV2Info" /> containing the output information and result</param>
	public delegate void OnAchievementsUnlockedCallbackV2(OnAchievementsUnlockedCallbackV2Info data);

	/// <summary>
	/// See <see cref="Epic.OnlineServices.Achievements.OnAchievementsUnlockedCallbackV2" />
	/// </summary>
	internal delegate void OnAchievementsUnlockedCallbackV2Internal(IntPtr messagePtr);
}
