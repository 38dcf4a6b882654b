/*
 * Forwards tooltip requests to a crafting material tooltip view by setting its screen position and
 * text, then showing it. If Start finds no view, or SetView gets one of another type, it logs an
 * error and falls back to the shared null adapter instance, whose setters do nothing.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Prinelix.UI
{
  public class CraftingMaterialTooltipPresenter : ControllerBase
  {
    [SerializeField] private CraftingMaterialTooltipViewAdapterBase _view;

    #region UnityEvent
    private void Start()
    {
      if (_view == null)
      {
        Debug.LogError("CraftingMaterialTooltipPresenter:: No view component assigned!");
        _view = NullCraftingMaterialTooltipViewAdapter.Instance;
      }
    }
    #endregion

    public override void SetView(ViewAdapterBase view)
    {
      // The as cast yields null for a view of any other type, so such a view also falls back to
      // the null adapter.
      _view = view as CraftingMaterialTooltipViewAdapterBase;
      if (_view == null)
      {
        Debug.LogError("CraftingMaterialTooltipPresenter:: No view component assigned!");
        _view = NullCraftingMaterialTooltipViewAdapter.Instance;
      }
    }

    public void Show(string message, CraftingTooltipType tooltipType, PointerEventData eventData)
    {
      // For pointer events, the position comes from the current raycast hit.
      Vector2 pos = eventData.pointerCurrentRaycast.screenPosition;
      Show(message, tooltipType, pos);
    }

    public void Show(string message, CraftingTooltipType tooltipType, Vector3 screenPosition)
    {
      _view.SetPosition(screenPosition);
      _view.SetDescription(message);
      _view.Show();
    }

    /// <summary>
    /// The tooltip type is ignored, so one view serves every type.
    /// </summary>
    public void Hide(CraftingTooltipType tooltipType)
    {
      _view.Hide();
    }

    public void Hide()
    {
      _view.Hide();
    }
  }
}
