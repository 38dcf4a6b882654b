/*
 * Session ranking filters, from MOST_TIME_PLAYED = 0 to MOST_ITEMS_CRAFTED = 8.
 */
namespace Prinelix
{
	public enum Session_Filter
	{
		MOST_TIME_PLAYED,
		MOST_DAYS_SURVIVED,
		QUICKEST_ESCAPE,
		MOST_ISLANDS_HOPPED,
		MOST_ISLANDS_EXPLORED,
		MOST_FISH_FISHED,
		MOST_ANIMALS_KILLED,
		MOST_ANIMALS_TRAPPED,
		MOST_ITEMS_CRAFTED,
	}
}
