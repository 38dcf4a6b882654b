/*
 * Factory that creates plants by type and also takes them back through DestroyPlant.
 */
namespace Prinelix.Crafting
{
	public interface IPlantFactory
	{
		Plant CreatePlant(PlantType type);

		void DestroyPlant(Plant plant);
	}
}
