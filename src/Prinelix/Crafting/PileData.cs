/*
 * Asset that gives a pile's capacity for a crafting type as the number of transform matrices in
 * its instancing data, so 12 matrices mean room for 12 items.
 */
using Prinelix.Rendering;
using UnityEngine;

namespace Prinelix.Crafting
{
    [CreateAssetMenu(menuName = "Example Studio/Pile Data Asset")]
    public class PileData : ScriptableObject
    {
        [SerializeField] private InstancingData _pileInstancingData;

        public int GetPileCapacity(CraftingType craftingType)
        {
            return _pileInstancingData.GetInstancingData(craftingType).GetMatrices().Length;
        }
    }
}
