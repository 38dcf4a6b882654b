/*
 * Null-object completed screen. Its creation methods return shared null reward and action-label
 * objects and its destroy methods do nothing, so the presenter's rebuild steps still run without a
 * real view.
 */
namespace Prinelix.UI
{
  public class NullMissionCompletedViewAdapter : MissionCompletedViewAdapterBase
  {
    public static NullMissionCompletedViewAdapter Instance { get; } = new NullMissionCompletedViewAdapter();

    public override IGameObjectViewAdapter Panel
    {
      get
      {
        return NullObject<NullGameObjectViewAdapter>.Instance;
      }
    }

    public override IMissionRewardElement CreateRewardElement()
    {
      return NullObject<NullMissionRewardElement>.Instance;
    }
    public override ActionHudElementViewAdapterBase CreateActionLabel()
    {
      return NullActionHudElementViewAdapter.Instance;
    }
    public override void DestroyRewardElements()
    {

    }
    public override void DestroyActionLabels()
    {

    }
  }
}
