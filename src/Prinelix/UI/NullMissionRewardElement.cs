/*
 * Reward element with a null transform and an Initialize that ignores the reward.
 */
namespace Prinelix.UI
{
  public class NullMissionRewardElement : NullObject<NullMissionRewardElement>, IMissionRewardElement
  {
    public ITransformViewAdapter Transform
    {
      get
      {
        return NullObject<NullTransformViewAdapter>.Instance;
      }
    }

    public void Initialize(IMissionReward reward)
    {
    }
  }
}
