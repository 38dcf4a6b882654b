/*
 * Tooltip view that fades a canvas group in after a delay, fades it out quickly, and positions
 * itself from a screen position. Show and Hide each cancel any running tween on this object before
 * starting their own, and the fade-out completion deactivates the tooltip object.
 */
using UnityEngine;

namespace Prinelix.UI
{
  public class UCraftingMaterialTooltipViewAdapter : CraftingMaterialTooltipViewAdapterBase
  {
    [SerializeField] private GameObjectViewAdapter _tooltipGameObject;
    [SerializeField] private UCanvasGroupViewAdapter _canvasGroup;
    [SerializeField] private TMPLabelViewAdapter _descriptionLabel;

    public override void Show()
    {
      // Alpha resets to 0 on every show, so the fade-in below lasts (1 − 0) × 0.2 = 0.2 seconds
      // after its 0.7-second delay.
      ResetFade();
      _tooltipGameObject.Active = true;
      base.Show();

      LeanTween.cancel(this.gameObject);
      // Ignoring time scale lets the fade run even when Time.timeScale is 0.
      LeanTween.value(this.gameObject, Fade_OnUpdate, _canvasGroup.Alpha, 1f, (1f - _canvasGroup.Alpha) * 0.2f).setDelay(0.7f).setIgnoreTimeScale(true);
    }

    public override void Hide()
    {
      LeanTween.cancel(this.gameObject);
      LeanTween.value(this.gameObject, Fade_OnUpdate, _canvasGroup.Alpha, 0f, 0.2f).
                                                setOnComplete(FadeOut_OnComplete).setIgnoreTimeScale(true);
    }

    public override void SetPosition(Vector2 screenPosition)
    {
      // Scales screen pixels to the parent's size. With a parent 1920 wide on a 960-pixel screen,
      // an x of 100 becomes 200.
      var parentSizeDelta = (RectTransform) transform.parent;
      float scale_x = parentSizeDelta.sizeDelta.x / Screen.width;
      float scale_y = parentSizeDelta.sizeDelta.y / Screen.height;

      var screenPos = new Vector2(screenPosition.x * scale_x, screenPosition.y * scale_y);
      ((RectTransform)transform).anchoredPosition = screenPos;
    }

    public override void SetDescription(string text)
    {
      _descriptionLabel.Text = text;
    }

    private void Fade_OnUpdate(float value)
    {
      _canvasGroup.Alpha = value;
    }

    private void FadeOut_OnComplete()
    {
      ResetFade();
      _tooltipGameObject.Active = false;
      base.Hide();
    }

    private void ResetFade()
    {
      _canvasGroup.Alpha = 0f;
    }
  }
}
