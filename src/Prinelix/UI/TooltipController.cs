/*
 * Fades one tooltip text at a time through the view's canvas group. A new text first fades the old
 * one out, then is written and faded in. Each change cancels this object's tweens, so an older
 * fade can't overwrite the new one.
 */
using UnityEngine;

namespace Prinelix.UI
{
 public class TooltipController : MonoBehaviour
 {
  [SerializeField]
  TooltipViewBase _view;

  string _tooltip;

  /// <summary>
  /// Hides at once, with no fade, and forgets the stored text.
  /// </summary>
  public void ClearTooltip()
  {
   LeanTween.cancel(gameObject);
   _tooltip = null;
   _view.Label.Text = string.Empty;
   _view.CanvasGroup.Alpha = 0f;
  }

  public void SetTooltip(string tooltip)
  {
   // Repeating the current non-empty text is ignored, so hovering a button whose tooltip is
   // already showing does not restart the fade. An empty or null text always passes and fades out.
   if(!string.IsNullOrEmpty(_tooltip) && _tooltip == tooltip)
    return;
   _tooltip = tooltip;
   LeanTween.cancel(gameObject);
   FadeTooltipOut();
  }

  void FadeTooltipOut()
  {
   var alpha = _view.CanvasGroup.Alpha;
   // Fade-out time scales with the current alpha: alpha 0.6 takes 0.09 s and alpha 0 ends at once.
   // It runs in unscaled time, so it still plays while time scale is zero. Only a non-empty text
   // chains the fade-in.
   var tween = LeanTween.value(gameObject, FadeCallback, alpha, 0f, alpha * 0.15f).setIgnoreTimeScale(true);
   if (!string.IsNullOrEmpty(_tooltip))
    tween.setOnComplete(FadeTooltipIn);
  }

  void FadeTooltipIn()
  {
   _view.Label.Text = _tooltip;
   LeanTween.value(gameObject, FadeCallback, 0f, 1f, 0.15f).setIgnoreTimeScale(true);
  }

  void FadeCallback(float fade)
  {
   _view.CanvasGroup.Alpha = fade;
  }
 }
}
