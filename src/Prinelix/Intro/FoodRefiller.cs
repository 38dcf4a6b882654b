/*
 * Lets an unspoiled food item with calories above zero stock a refillable target. The description
 * shows the stock prompt only when the object is food with calories above zero. The refill hands
 * all the food's servings to the target's Refill, then zeroes and destroys the item. Spoiled food
 * gets a notification and is refused.
 */
using Prinelix.UI;
using Prinelix.Utilities;
using UnityEngine;

namespace Prinelix.Intro
{
    public class FoodRefiller : RefillerBase
    {
        public override string GetInteractionDescription(IHaveFuel fuelable, IBase obj)
        {
            InteractiveObject_FOOD food = obj as InteractiveObject_FOOD;

            if (food != null && food.Calories > 0)
                return "AIRCRAFT_FOOD_REFILLER_INTERACTION_DESCRIPTION_STOCK_FOOD";

            return string.Empty;
        }

        public override bool DoRefill(RefillArgs args)
        {
            if(!PrinelixTeam.IsNullOrDestroyed(args.Refillable) && IHaveFuelMixins.CanRefill(args.Refillable))
            {
                InteractiveObject_FOOD food = args.Obj as InteractiveObject_FOOD;
                if(food != null)
                {
                    // Only spoilable items are checked for spoilage, so a non-spoilable item
                    // passes even if Spoiled is set.
                    if(food.Spoilable && food.Spoiled)
                    {
                        LocalizedNotification.Post(args.Player, NotificationPriority.Immediate, 4, "AIRCRAFT_NTF_NO_SPOILED_FOOD_DESC");
                        return false;
                    }
                    if(food.Calories > 0)
                    {
                        // The value Refill returns is not used here, so the item is emptied and
                        // destroyed whatever amount the target takes.
                        args.Refillable.Refill(food.Servings);

                        food.Servings = 0;
                        food.Destroy();

                        return true;
                    }
                }
            }
            return false;
        }
    }
}
