/*
 * Abstract view for a reward row: quantity label, name label and icon image.
 */
namespace Prinelix.UI
{
  public abstract class MissionRewardElementViewAdapterBase : ViewAdapterBase
  {
    public abstract ILabelViewAdapter RewardQuantityLabel { get; }
    public abstract ILabelViewAdapter RewardLabel { get; }
    public abstract IImageViewAdapter RewardImage { get; }
  }
}
