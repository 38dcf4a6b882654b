/*
 * Abstract tooltip view that is placed by screen position and shows description text.
 */
using UnityEngine;

namespace Prinelix.UI
{
  public abstract class CraftingMaterialTooltipViewAdapterBase : ViewAdapterBase
  {
    #region Methods

    public abstract void SetPosition(Vector2 screenPosition);

    public abstract void SetDescription(string text);

    #endregion
  }
}
