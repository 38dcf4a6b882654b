/*
 * Adapts a crafting combination for menu lists, showing its term as the name and its description
 * as the description.
 */
using Prinelix.Crafting;

namespace Prinelix.UI
{
	public class CraftingData : Data<CraftingCombination>
	{
		public override string GetDisplayName()
		{
			return this.Value.Term;
		}
		public override string GetDescription()
		{
			return Value.Description;
		}
	}
}
