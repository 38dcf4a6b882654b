/*
 * A refiller that takes one crafting type, set in the inspector, as a repair part. A matching
 * object fills the target to its full capacity and is then destroyed. The same part type is also
 * exposed through ICraftingTypeProvider.
 */
using Prinelix.Crafting;
using Prinelix.UI;
using Prinelix.Utilities;
using UnityEngine;

namespace Prinelix.Intro
{
    public class PartRefiller : RefillerBase, ICraftingTypeProvider
    {
        [SerializeField]
        private CraftingType _partRequired;
        public CraftingType PartRequired { get { return _partRequired; } }

        public CraftingType GetCraftingType()
        {
            return _partRequired;
        }

        public override string GetInteractionDescription(IHaveFuel fuelable, IBase obj)
        {
            if (PrinelixTeam.IsNullOrDestroyed(obj))
                return string.Empty;

            // The description does not check CanRefill, so the fix prompt still shows when the
            // target cannot be refilled.
            if (obj.CraftingType != _partRequired)
                return string.Empty;

            return "AIRCRAFT_PART_REFILLER_INTERACTION_DESCRIPTION_FIX";
        }

        public override bool DoRefill(RefillArgs args)
        {
            if(!PrinelixTeam.IsNullOrDestroyed(args.Refillable) && IHaveFuelMixins.CanRefill(args.Refillable) && !PrinelixTeam.IsNullOrDestroyed(args.Obj) && args.Obj.CraftingType == _partRequired)
            {
                // Passes the full capacity as the amount available; the station's Refill caps this
                // at the remaining gap, so a partly filled station ends up full.
                args.Refillable.Refill(args.Refillable.FuelCapacity);

                args.Obj.Destroy();
                return true;
            }
            return false;
        }
    }
}
