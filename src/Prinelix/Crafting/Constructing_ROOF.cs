/*
 * Reports the roof's current health over its maximum as a construction-icon attribute.
 */
using Prinelix.Crafting;

namespace Prinelix.Crafting
{
	public class Constructing_ROOF : Constructing, IHaveAttribute
	{
		public IconType Type => IconType.Construction;

		public float GetValue() {
			return HealthPoints / MaximumHealthPoints;
		}
	}
}
