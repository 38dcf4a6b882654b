/*
 * Abstract mission-completed view whose subclasses create and destroy reward elements and action
 * labels. Show and Hide change the panel state only when needed but always call the base.
 */
namespace Prinelix.UI
{
  public abstract class MissionCompletedViewAdapterBase : ViewAdapterBase
  {
    public abstract IGameObjectViewAdapter Panel { get; }
    public abstract IMissionRewardElement CreateRewardElement();
    public abstract ActionHudElementViewAdapterBase CreateActionLabel();
    public abstract void DestroyRewardElements();
    public abstract void DestroyActionLabels();

    /// <summary>
    /// Unlike the other view adapters here, base.Show runs on every call, even if the panel was
    /// already active.
    /// </summary>
    public override void Show()
    {
      if (!this.Panel.Active)
        this.Panel.Active = true;
      base.Show();
    }

    public override void Hide()
    {
      if (this.Panel.Active)
        this.Panel.Active = false;
      base.Hide();
    }
  }
}
