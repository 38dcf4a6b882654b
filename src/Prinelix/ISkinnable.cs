/*
 * Declares a skinnable object contract with its meat reward type, failed-attempt and skinned
 * counters, quantity and leather amount. It also defines the InteractiveObjectClassification enum,
 * whose members carry Description attributes holding display keys.
 */
using Prinelix;
using Prinelix.Crafting;
using UnityEngine;

namespace Prinelix
{
    public interface ISkinnable : IDisintegratable, IBase, IHasCraftingType, INeedSkills
    {
        SkinningRewardType MeatType { get; }
        bool CanSkin { get; set; }
        int FailedAttempts { get; set; }
        int Skinned { get; set; }
        int Quantity { get; }
        int LeatherQuantity { get; set; }

        InteracterUnityEvent OnSkinned { get; }
    }

    public enum InteractiveObjectClassification
    {
        NONE,
        /// <summary>
        /// Undefined is an alias with the same value as NONE, so both compare equal and converting
        /// the value to a name may give either.
        /// </summary>
        Undefined = NONE,
        [Description("ITEM_DISPLAY_CLASSIFICATION_TOOL")]
        Tool,
        [Description("ITEM_DISPLAY_CLASSIFICATION_CRAFTABLE")]
        Craftable,
        [Description("ITEM_DISPLAY_CLASSIFICATION_MEDICAL")]
        Medical,
        [Description("ITEM_DISPLAY_CLASSIFICATION_FOOD")]
        Food,
        [Description("ITEM_DISPLAY_CLASSIFICATION_AWESOME")]
        Awesome
    }
}
