/*
 * Generic accessor that returns the slot storage holding items of TStoredType.
 */
namespace Prinelix.Crafting
{
	public interface ISlotStorageProvider<TStoredType>
	{
		ISlotStorage<TStoredType> GetSlotStorage();
	}
}
