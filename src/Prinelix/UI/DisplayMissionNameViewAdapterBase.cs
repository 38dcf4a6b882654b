/*
 * Shared show/hide logic for the mission-name banner view; concrete adapters provide the panel,
 * the name label and the canvas group whose alpha is tweened.
 */
namespace Prinelix.UI
{
  public abstract class DisplayMissionNameViewAdapterBase : ViewAdapterBase
  {
    public abstract IGameObjectViewAdapter Panel { get; }
    public abstract ILabelViewAdapter MissionNameLabel { get; }
    public abstract ICanvasGroupViewAdapter MissionNameGroup { get; }

    /// <summary>
    /// Toggles the panel and calls the base only when the panel state changes.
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
