/*
 * Inventory entry for the backpack itself. It wraps no item, so it passes null to the base, and it
 * returns fixed localization keys for its name, description and classification.
 */
using Prinelix.Language;

namespace Prinelix.UI
{
    public class BackpackInventoryData : InventoryData
    {
        public BackpackInventoryData() : base(null)
        {
        }

        public override string GetDisplayName()
        {
            return "INVENTORY_DATA_BACKPACK_DISPLAY_NAME";
        }

        public override string GetDescription()
        {
            return "INVENTORY_DATA_BACKPACK_DESC";
        }

        public override string GetClassification()
        {
            return "INVENTORY_DATA_BACKPACK_CLASSIFICATION";
        }
    }
}
