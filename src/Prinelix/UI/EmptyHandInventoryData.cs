/*
 * Inventory entry that stands for empty hands. It wraps no item and returns fixed localization
 * keys for its name and description.
 */
using Prinelix.Language;

namespace Prinelix.UI
{
    public class EmptyHandInventoryData : InventoryData
    {
        public EmptyHandInventoryData() : base(null)
        {
        }

        public override string GetDisplayName()
        {
            return "INVENTORY_DATA_EMPTY_HANDS_DISPLAY_NAME";
        }

        public override string GetDescription()
        {
            return "INVENTORY_DATA_EMPTY_HANDS_DESC";
        }
    }
}
