/*
 * Inventory entry for the item the player holds. While the wrapped pickupable passes the
 * BravaNia.IsNullOrDestroyed check, the name and description come from the base class; otherwise
 * fixed fallback keys are returned.
 */
using Prinelix.Language;
using Prinelix.Utilities;

namespace Prinelix.UI
{
    public class HoldingItemInventoryData : InventoryData
    {
        public HoldingItemInventoryData(IPickupable data) : base(data)
        {
        }

        public override string GetDisplayName()
        {
            if (!BravaNia.IsNullOrDestroyed(Value))
                return base.GetDisplayName();

            return "INVENTORY_DATA_HOLDING_DISPLAY_NAME";
        }

        public override string GetDescription()
        {
            if (!BravaNia.IsNullOrDestroyed(Value))
                return base.GetDescription();

            return "INVENTORY_DATA_HOLDING_DESC";
        }
    }
}
