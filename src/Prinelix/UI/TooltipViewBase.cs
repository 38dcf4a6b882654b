/*
 * Abstract view giving TooltipController a label and a canvas group to drive.
 */
using UnityEngine;

namespace Prinelix.UI
{
 public abstract class TooltipViewBase : MonoBehaviour
 {
  public abstract ILabelViewAdapter Label { get; }
  public abstract UCanvasGroupViewAdapter CanvasGroup { get; }
 }
}
