/*
 * Pairs a crafting material type with the amount a combination needs. Available is held in a
 * Property, while Type and Required are fixed at construction.
 */
using Rewired;
using Prinelix.Crafting;
using Prinelix;
using Prinelix.Utilities;
using Prinelix.Helpers;

namespace Prinelix.UI
{
  public class MaterialInfo
  {
    public readonly CraftingType Type;

    public readonly int Required;

    public readonly Property<int> Available;

    public MaterialInfo(CraftingType type, int required, int available)
    {
      Type = type;
      Required = required;
      Available = new Property<int>(available);
    }
  }
}
