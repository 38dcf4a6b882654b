/*
 * Returns the single crafting type held in its serialized field to anything asking through
 * ICraftingTypeProvider.
 */
using Prinelix.Crafting;
using UnityEngine;

namespace Prinelix
{
    public class SimpleCraftingTypeProvider : ICraftingTypeProvider
    {
        [SerializeField]
        private CraftingType _craftingType;

        public CraftingType GetCraftingType()
        {
            return _craftingType;
        }
    }
}
