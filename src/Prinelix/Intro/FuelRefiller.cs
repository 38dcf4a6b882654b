/*
 * Lets a jerrycan with fuel left refill a target. Both methods use the same gate: the target is
 * present and CanRefill is true, and the object is present, has the jerrycan interactive type,
 * casts to InteractiveObject_FUELCAN and holds fuel above zero. When all of these hold, the
 * description returns the refill prompt and the refill calls the can's Fill on the target.
 * Otherwise they return an empty string or false.
 */
using Prinelix.UI;
using Prinelix.Utilities;
using UnityEngine;

namespace Prinelix.Intro
{
    public class FuelRefiller : RefillerBase
    {
        public override string GetInteractionDescription(IHaveFuel fuelable, IBase obj)
        {
            if(!PrinelixTeam.IsNullOrDestroyed(fuelable) && IHaveFuelMixins.CanRefill(fuelable) && !PrinelixTeam.IsNullOrDestroyed(obj) && obj.CraftingType.InteractiveType == InteractiveType.TOOLS_JERRYCAN)
            {
                InteractiveObject_FUELCAN jerrycan = obj as InteractiveObject_FUELCAN;
                if(jerrycan != null)
                {
                    if(jerrycan.Fuel > 0)
                        return "AIRCRAFT_FUEL_REFILLER_INTERACTION_DESCRIPTION_REFILL_PLANE";
                    else
                        return string.Empty;
                }
            }
            return string.Empty;
        }

        public override bool DoRefill(RefillArgs args)
        {
            if(!PrinelixTeam.IsNullOrDestroyed(args.Refillable) && IHaveFuelMixins.CanRefill(args.Refillable) && !PrinelixTeam.IsNullOrDestroyed(args.Obj) && args.Obj.CraftingType.InteractiveType == InteractiveType.TOOLS_JERRYCAN)
            {
                InteractiveObject_FUELCAN jerrycan = args.Obj as InteractiveObject_FUELCAN;
                if(jerrycan != null)
                {
                    if(jerrycan.Fuel > 0)
                    {
                        // The amount moved is decided inside the can's Fill, not here, and this
                        // method returns true without checking how much was moved.
                        jerrycan.Fill(args.Refillable);
                        return true;
                    }
                    return false;
                }
            }
            return false;
        }
    }
}
