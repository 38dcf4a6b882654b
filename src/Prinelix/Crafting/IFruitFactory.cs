/*
 * Factory contract that creates a food interactive object for a given plant type.
 */
namespace Prinelix.Crafting
{
	public interface IFruitFactory
	{
		InteractiveObject_FOOD CreateFruit(PlantType type);
	}
}
