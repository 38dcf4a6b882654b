/*
 * Mission-completed view that builds its reward rows and continue prompt from prefabs under two
 * container transforms. Each create method instantiates its prefab and parents it to the matching
 * container, or returns a shared null object when no prefab is set. Each destroy method clears its
 * container with DestroyAllChildren.
 */
using UnityEngine;

namespace Prinelix.UI
{
  public class TMPMissionCompletedViewAdapter : MissionCompletedViewAdapterBase
  {
    [SerializeField]
    private GameObjectViewAdapter _panel;
    public override IGameObjectViewAdapter Panel
    {
      get
      {
        return _panel;
      }
    }

    [SerializeField]
    private Transform _rewardElementContainer;

    [SerializeField]
    private MissionRewardElement _rewardElementPrefab;

    [SerializeField]
    private TMPActionHudElementViewAdapter _actionLabelPrefab;

    [SerializeField]
    private Transform _actionLabelContainer;

    public override IMissionRewardElement CreateRewardElement()
    {
      if (_rewardElementPrefab != null)
      {
        var missionRewardElementGameObject = MonoBehaviour.Instantiate(_rewardElementPrefab);
        // Passing false keeps the prefab's local position, rotation and scale relative to the
        // container rather than its world placement.
        missionRewardElementGameObject.transform.SetParent(_rewardElementContainer, false);
        return missionRewardElementGameObject;
      }
      else
      {
        return NullObject<NullMissionRewardElement>.Instance;
      }
    }

    public override ActionHudElementViewAdapterBase CreateActionLabel()
    {
      if (_actionLabelPrefab != null)
      {
        var actionHudElementGameObject = MonoBehaviour.Instantiate(_actionLabelPrefab);
        actionHudElementGameObject.transform.SetParent(_actionLabelContainer, false);
        return actionHudElementGameObject;
      }
      else
      {
        return NullActionHudElementViewAdapter.Instance;
      }
    }
    /// <summary>
    /// The presenter calls these before creating new items, so rows from a previous completion are
    /// removed.
    /// </summary>
    public override void DestroyRewardElements()
    {
      Prinelix.Utilities.PrinelixTeam.DestroyAllChildren(_rewardElementContainer);
    }
    public override void DestroyActionLabels()
    {
      Prinelix.Utilities.PrinelixTeam.DestroyAllChildren(_actionLabelContainer);
    }
  }
}
