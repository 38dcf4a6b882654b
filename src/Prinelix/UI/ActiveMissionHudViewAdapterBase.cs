/*
 * Shared show/hide logic for mission HUD views; concrete adapters supply the panel, name label,
 * completion slider and fill image.
 */
namespace Prinelix.UI
{
  public abstract class ActiveMissionHudViewAdapterBase : ViewAdapterBase
  {
    public abstract IGameObjectViewAdapter Panel { get; }
    public abstract ILabelViewAdapter MissionNameLabel { get; }
    public abstract ISliderViewAdapter CompletionSlider { get; }
    public abstract IImageViewAdapter CompletionSliderFill { get; }

    /// <summary>
    /// Acts only when the panel state changes, so repeated Show or Hide calls don't rerun the base
    /// logic.
    /// </summary>
    public override void Show()
    {
      if (!this.Panel.Active)
      {
        this.Panel.Active = true;
        base.Show();
      }
    }

    public override void Hide()
    {
      if (this.Panel.Active)
      {
        this.Panel.Active = false;
        base.Hide();
      }
    }
  }
}
