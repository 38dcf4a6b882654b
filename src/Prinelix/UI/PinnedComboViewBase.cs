/*
 * Abstract view for a pinned combination and its current and required craftsmanship levels.
 */
namespace Prinelix.UI
{
  public abstract class PinnedComboViewBase : ViewAdapterBase
  {
    public abstract void SetCombo(CombinationInfo combination);
    public abstract void SetCurrentCraftsmanshipLevel(int level);
    public abstract void SetRequiredCraftsmanshipLevel(int level);
  }
}
