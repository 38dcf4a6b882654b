/*
 * Tooltip view that presenters fall back to when no real view is set. One static instance is
 * shared.
 */
using UnityEngine;

namespace Prinelix.UI
{
  public class NullCraftingMaterialTooltipViewAdapter : CraftingMaterialTooltipViewAdapterBase
  {
    #region Singletone
    private static NullCraftingMaterialTooltipViewAdapter _Instance = new NullCraftingMaterialTooltipViewAdapter();

    public static NullCraftingMaterialTooltipViewAdapter Instance
    {
      get { return _Instance; }
    }
    #endregion

    #region Methods

    /// <summary>
    /// Both overrides ignore their input.
    /// </summary>
    public override void SetPosition(Vector2 screenPosition) { }

    public override void SetDescription(string text) { }

    #endregion
  }
}
