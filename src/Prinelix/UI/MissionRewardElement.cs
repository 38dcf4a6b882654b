/*
 * One reward row on the completed screen. Initialize fills the quantity label from a localized
 * format, then sets the name label and the icon sprite. A missing view reference is replaced in
 * Awake by the null adapter, so Initialize still runs without one.
 */
using UnityEngine;
using Prinelix.Missions;
using Prinelix.Language;
using Prinelix.Utilities;

namespace Prinelix.UI
{
  public class MissionRewardElement : MonoBehaviour, IMissionRewardElement
  {
    [SerializeField]
    private MissionRewardElementViewAdapterBase _view;

    [SerializeField]
    private TransformViewAdapter _transform;
    public ITransformViewAdapter Transform
    {
      get
      {
        return _transform;
      }
    }


    private void Awake()
    {
      if (_view == null)
      {
        _view = NullMissionRewardElementViewAdapter.Instance;
        UnityEngine.Debug.LogError("MissionRewardElement::Awake:: No view component!");
      }
    }


    public void Initialize(IMissionReward missionReward)
    {
      var quantityFormat = Prinelix.Language.Localization.GetLanguageHandler().Localize("MISSIONS_MISSION_REWARD_QUANTITY_LABEL");
      // The quantity goes into the localized format through string_safemethods.Format; for
      // example, a format such as "x{0}" with quantity 3 gives "x3".
      _view.RewardQuantityLabel.Text = string_safemethods.Format(quantityFormat, missionReward.Quantity);

      _view.RewardLabel.Text = missionReward.Name;
      _view.RewardImage.Sprite = missionReward.GetIcon();
    }
  }
}
