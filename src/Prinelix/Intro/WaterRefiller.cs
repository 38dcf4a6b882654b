/*
 * Lets a water bottle, water skin or coconut flask stock a refillable target. Servings move across
 * to the target, and whatever the target does not take stays in the container.
 */
using Prinelix.UI;
using Prinelix.Utilities;
using UnityEngine;

namespace Prinelix.Intro
{
    public class WaterRefiller : RefillerBase
    {
        public override string GetInteractionDescription(IHaveFuel fuelable, IBase obj)
        {
            if (PrinelixTeam.IsNullOrDestroyed(obj))
                return string.Empty;

            if (!IsRefillable(obj))
                return string.Empty;

            return "AIRCRAFT_WATER_REFILLER_INTERACTION_DESCRIPTION_STOCK_WATER";
        }

        public override bool DoRefill(RefillArgs args)
        {
            if (!PrinelixTeam.IsNullOrDestroyed(args.Refillable) && IHaveFuelMixins.CanRefill(args.Refillable))
            {
                InteractiveObject_FOOD food = args.Obj as InteractiveObject_FOOD;
                // The description checks only the container type, while the refill also needs
                // CanRefill on the target.
                if (food != null && IsRefillable(food))
                {
                    // Refill returns the amount accepted and the rest stays in the container. For
                    // example, with 5 servings and 3 accepted, 2 remain.
                    float refilled = args.Refillable.Refill(food.Servings);
                    food.Servings = Mathf.RoundToInt(food.Servings - refilled);

                    return true;
                }
            }
            return false;
        }

        private bool IsRefillable(IBase obj)
        {
            return obj.CraftingType.InteractiveType == InteractiveType.FOOD_WATER_BOTTLE || obj.CraftingType.InteractiveType == InteractiveType.FOOD_WATER_SKIN || obj.CraftingType.InteractiveType == InteractiveType.FOOD_COCONUT_FLASK;
        }
    }
}
