/*
 * Defines the fixed set of achievement ids and the contract a platform backend implements to
 * unlock achievements, submit stats and query unlock state. Each enum member carries a Description
 * attribute whose text is the member name with an ACHIEVEMENT_ prefix. RemoteStatsEventsListener
 * submits stats through whatever handler GAchievementsHandler.Get returns, and NoOnlineServices
 * hands out NoAchievementsHandler.Instance as its handler.
 */
using System.ComponentModel;
using Prinelix.Obfuscated.Users;

namespace Prinelix.AccountServices
{
	/// <summary>
	/// Ids take implicit integer values from 0 (HORRIFIC_PACIFIC) to 36 (THIS_SPARKS_JOY) in
	/// declaration order, so inserting or reordering members renumbers every later one; appending
	/// at the end keeps existing numbers stable.
	/// </summary>
	public enum EAchievement
	{
		/// <summary>
		/// Each Description is the member name after an ACHIEVEMENT_ prefix, and all 37 members
		/// follow that form; a new member needs the same attribute to keep the pattern.
		/// </summary>
		[Description("ACHIEVEMENT_HORRIFIC_PACIFIC")]
		HORRIFIC_PACIFIC,
		[Description("ACHIEVEMENT_BACKPACKER")]
		BACKPACKER,
		[Description("ACHIEVEMENT_BACK_TO_THE_STONE_AGE")]
		BACK_TO_THE_STONE_AGE,
		[Description("ACHIEVEMENT_LOOK_WHAT_I_HAVE_CREATED")]
		LOOK_WHAT_I_HAVE_CREATED,
		[Description("ACHIEVEMENT_KNIFE_SKILLS")]
		KNIFE_SKILLS,
		[Description("ACHIEVEMENT_CRABBY_PATTY")]
		CRABBY_PATTY,
		[Description("ACHIEVEMENT_FISHING_SEASON_IS_OPEN")]
		FISHING_SEASON_IS_OPEN,
		[Description("ACHIEVEMENT_ISLAND_HOPPER")]
		ISLAND_HOPPER,
		[Description("ACHIEVEMENT_DAY_10")]
		DAY_10,
		[Description("ACHIEVEMENT_HERMIT")]
		HERMIT,
		[Description("ACHIEVEMENT_VEGETARIAN")]
		VEGETARIAN,
		[Description("ACHIEVEMENT_HUNTER_OF_THE_HIGH_SEAS")]
		HUNTER_OF_THE_HIGH_SEAS,
		[Description("ACHIEVEMENT_NEW_THREADS")]
		NEW_THREADS,
		[Description("ACHIEVEMENT_FISH_ARE_FRIENDS")]
		FISH_ARE_FRIENDS,
		[Description("ACHIEVEMENT_THE_SEAS_HARVEST")]
		THE_SEAS_HARVEST,
		[Description("ACHIEVEMENT_MOVING_UP")]
		MOVING_UP,
		[Description("ACHIEVEMENT_GREEN_THUMB")]
		GREEN_THUMB,
		[Description("ACHIEVEMENT_HORTICULTURALIST")]
		HORTICULTURALIST,
		[Description("ACHIEVEMENT_ANOTHER_DAY_ANOTHER_SHORE")]
		ANOTHER_DAY_ANOTHER_SHORE,
		[Description("ACHIEVEMENT_WORKING_WITH_MY_HANDS")]
		WORKING_WITH_MY_HANDS,
		[Description("ACHIEVEMENT_UNCHAINED_MELODY")]
		UNCHAINED_MELODY,
		[Description("ACHIEVEMENT_DAY_20")]
		DAY_20,
		[Description("ACHIEVEMENT_POWAH")]
		POWAH,
		[Description("ACHIEVEMENT_NOMAD")]
		NOMAD,
		[Description("ACHIEVEMENT_DA_VINCI")]
		DA_VINCI,
		[Description("ACHIEVEMENT_CALL_ME_AHAB")]
		CALL_ME_AHAB,
		[Description("ACHIEVEMENT_COLUMBUS")]
		COLUMBUS,
		[Description("ACHIEVEMENT_LEAN_MEAN_CRAFTING_MACHINE")]
		LEAN_MEAN_CRAFTING_MACHINE,
		[Description("ACHIEVEMENT_INDUSTRIAL_FASHION")]
		INDUSTRIAL_FASHION,
		[Description("ACHIEVEMENT_ARCHAEOLOGIST")]
		ARCHAEOLOGIST,
		[Description("ACHIEVEMENT_SPECIAL_PACKAGE")]
		SPECIAL_PACKAGE,
		[Description("ACHIEVEMENT_GOTTA_CRAFT_EM_ALL")]
		GOTTA_CRAFT_EM_ALL,
		[Description("ACHIEVEMENT_DAY_50")]
		DAY_50,
		[Description("ACHIEVEMENT_DAY_100")]
		DAY_100,
		[Description("ACHIEVEMENT_OUT_OF_THE_FRYING_PAN")]
		OUT_OF_THE_FRYING_PAN,
		[Description("ACHIEVEMENT_MAGNETS")]
		MAGNETS,
		[Description("ACHIEVEMENT_THIS_SPARKS_JOY")]
		THIS_SPARKS_JOY
	}

	/// <summary>
	/// NoOnlineServices returns NoAchievementsHandler.Instance for this contract, and
	/// RemoteStatsEventsListener.PushGlobalStatsToRemotes calls SubmitStats right after rebasing
	/// the local user's stats.
	/// </summary>
	public interface IAchievementsHandler
	{
		/// <summary>
		/// Unlocks achievement on platform.
		/// </summary>
		/// <param name="ach">Achievement id to unlock.</param>
		void UnlockAchievement(EAchievement ach);

		/// <summary>
		/// Applies stats to platform. Platform will determine itself when to execute updates. Use <paramref name="immediate"/> to force an update.
		/// </summary>
		/// <param name="stats">Stats to update.</param>
		/// <param name="immediate">Apply stats update immediately.</param>
		void SubmitStats(AccountUserStats stats, bool immediate = false);

		/// <summary>
		/// Checks if achievement is unlocked.
		/// </summary>
		/// <param name="achId">Achievement to check.</param>
		bool IsAchievementUnlocked(EAchievement achId);
	}
}
