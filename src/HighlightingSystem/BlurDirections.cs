/*
 * Sets of blur directions: Diagonal is 0, Straight 1 and All 2.
 */
namespace HighlightingSystem
{
	public enum BlurDirections
	{
		Diagonal,
		Straight,
		All
	}
}
