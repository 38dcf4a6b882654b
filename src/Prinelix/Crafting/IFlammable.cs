/*
 * A crafted object that can burn and reports whether it is burning now.
 */
using Prinelix.Serialization;

namespace Prinelix.Crafting
{
	public interface IFlammable : IBase, IHasCraftingType
	{
		bool IsBurning { get; }
	}
}
