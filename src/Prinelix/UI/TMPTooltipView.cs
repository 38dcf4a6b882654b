/*
 * Supplies the tooltip label and canvas group from Inspector-assigned fields, filling the abstract
 * tooltip view's two slots.
 */
using UnityEngine;

namespace Prinelix.UI
{
 public class TMPTooltipView : TooltipViewBase
 {
  [SerializeField]
  TMPLabelViewAdapter _label;
  [SerializeField]
  UCanvasGroupViewAdapter _canvasGroup;

  public override ILabelViewAdapter Label { get { return _label; } }
  public override UCanvasGroupViewAdapter CanvasGroup { get { return _canvasGroup; } }
 }
}
