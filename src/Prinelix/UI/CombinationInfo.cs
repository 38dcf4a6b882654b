/*
 * Copies a crafting combination for UI use and merges duplicate material entries into counts.
 */
using System.Collections.Generic;
using System.Linq;
using Prinelix.Crafting;

namespace Prinelix.UI
{
  public class CombinationInfo
  {
    public readonly string Name;
    public readonly string Term;
    public readonly string SpriteAssetPath;
    public readonly IList<MaterialInfo> Materials;

    public CombinationInfo(CraftingCombination combination)
    {
      Name = combination.Name;
      Term = combination.Term;
      SpriteAssetPath = combination.SpriteAssetPath;
      // Grouping equal materials counts them: materials [A, A, B] become A×2 and B×1, each with 0
      // available.
      Materials = combination.Materials.ToLookup(m => m).Select(m => new MaterialInfo(m.Key, m.Count(), 0)).ToList();
    }
  }
}
