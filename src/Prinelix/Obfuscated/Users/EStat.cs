/*
 * Tracked statistics with implicit values from TIME_PLAYED_SESSION = 0 to DAYS_SURVIVED_TOTAL =
 * 14, so a member inserted mid-list renumbers everything after it.
 */
using Prinelix.Obfuscated;

namespace Prinelix.Obfuscated.Users
{
	public enum EStat
	{
		TIME_PLAYED_SESSION,
		DAYS_SURVIVED_SESSION,
		ISLANDS_HOPPED,
		ISLANDS_EXPLORED,
		FISH_FISHED,
		ANIMALS_KILLED,
		ANIMALS_TRAPPED,
		ITEMS_CRAFTED,
		ITEMS_LOOTED,
		SHIPS_SCAVENGED,
		STATUS_EFFECTS,
		ISLANDS_INSERTED,
		ISLANDS_CREATED,
		TIME_PLAYED_TOTAL,
		DAYS_SURVIVED_TOTAL
	}
}
