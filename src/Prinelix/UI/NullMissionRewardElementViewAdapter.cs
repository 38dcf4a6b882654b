/*
 * Null-object reward row view used by MissionRewardElement when no view is assigned. Each property
 * returns a field filled once from the shared null label or image instance, so both label
 * properties hand back the same null label object.
 */
namespace Prinelix.UI
{
  public class NullMissionRewardElementViewAdapter : MissionRewardElementViewAdapterBase
  {
    public static NullMissionRewardElementViewAdapter Instance
    {
      get
      {
        return _Instance;
      }
    }
    /// <summary>
    /// Single shared instance returned by Instance.
    /// </summary>
    private static readonly NullMissionRewardElementViewAdapter _Instance = new NullMissionRewardElementViewAdapter();

    private readonly NullLabelViewAdapter _rewardQuantityLabel = NullViewAdapter<NullLabelViewAdapter>.Instance;
    public override ILabelViewAdapter RewardQuantityLabel
    {
      get
      {
        return _rewardQuantityLabel;
      }
    }


    private readonly NullLabelViewAdapter _rewardLabel = NullViewAdapter<NullLabelViewAdapter>.Instance;
    public override ILabelViewAdapter RewardLabel
    {
      get
      {
        return _rewardLabel;
      }
    }


    private readonly global::NullImageViewAdapter _rewardImage = NullViewAdapter<global::NullImageViewAdapter>.Instance;
    public override IImageViewAdapter RewardImage
    {
      get
      {
        return _rewardImage;
      }
    }
  }
}
