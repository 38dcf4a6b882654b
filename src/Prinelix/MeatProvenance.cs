/*
 * Lists the sources meat can come from, each tagged with an uppercase key and an empty second
 * string.
 */
namespace Prinelix {
  public enum MeatProvenance {
    /// <summary>
    /// Other is zero, so an unset MeatProvenance reads as Other.
    /// </summary>
    [Description("ITEM_MEAT_PROVENANCE_OTHER", "")]
    Other,
    [Description("ITEM_MEAT_PROVENANCE_FISH", "")]
    Fish,
    [Description("ITEM_MEAT_PROVENANCE_CRAB", "")]
    Crab,
    [Description("ITEM_MEAT_PROVENANCE_BOAR", "")]
    Boar,
    [Description("ITEM_MEAT_PROVENANCE_SNAKE", "")]
    Snake,
    [Description("ITEM_MEAT_PROVENANCE_SEAGULL", "")]
    Seagull,
    [Description("ITEM_MEAT_PROVENANCE_BAT", "")]
    Bat,
  }
}
