/*
 * Reward row view exposing inspector-assigned TMP quantity and name labels and an image adapter
 * for the icon, read by MissionRewardElement.Initialize.
 */
using UnityEngine;

namespace Prinelix.UI
{
  public class TMPMissionRewardElementViewAdapter : MissionRewardElementViewAdapterBase
  {
    [SerializeField]
    private TMPLabelViewAdapter _rewardQuantityLabel;
    public override ILabelViewAdapter RewardQuantityLabel
    {
      get
      {
        return _rewardQuantityLabel;
      }
    }

    [SerializeField]
    private TMPLabelViewAdapter _rewardLabel;
    public override ILabelViewAdapter RewardLabel
    {
      get
      {
        return _rewardLabel;
      }
    }

    [SerializeField]
    private UImageViewAdapter _rewardImage;
    public override IImageViewAdapter RewardImage
    {
      get
      {
        return _rewardImage;
      }
    }
  }
}
