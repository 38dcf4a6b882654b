/*
 * A crafted object set alight through Ignite, with the same base interfaces as IFlammable.
 */
namespace Prinelix.Crafting
{
	public interface IIgnitable : IBase, IHasCraftingType
	{
		void Ignite();
	}
}
