using System;
using Epic.OnlineServices;

namespace Epic.OnlineServices.Achievements
{
	/// <summary>
	/// Function prototype definition for notifications that come from <see cref="Epic.OnlineServices.Achievements.AchievementsInterface.AddNotifyAchievementsUnlocked" />
	/// </summary>
	/// <param name="data">A <see cref="Epic.OnlineServices.Achievements.OnAchievementsUnlockedCallbackInfo" /> containing the output information and result</param>
	public delegate void OnAchievementsUnlockedCallback(OnAchievementsUnlockedCallbackInfo data);

	/// <summary>
	/// See <see cref="Epic.OnlineServices.Achievements.OnAchievementsUnlockedCallback" />
	/// </summary>
	internal delegate void OnAchievementsUnlockedCallbackInternal(IntPtr messagePtr);
}
