/*
 * Banner view that exposes inspector-assigned panel, TMP label and canvas group adapters; the
 * canvas group's alpha is what the presenter tweens.
 */
using UnityEngine;

namespace Prinelix.UI
{
  public class TMPDisplayMissionNameViewAdapter : DisplayMissionNameViewAdapterBase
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
    private TMPLabelViewAdapter _missionNameLabel;
    public override ILabelViewAdapter MissionNameLabel
    {
      get
      {
        return _missionNameLabel;
      }
    }

    [SerializeField]
    private UCanvasGroupViewAdapter _missionNameGroup;
    public override ICanvasGroupViewAdapter MissionNameGroup
    {
      get
      {
        return _missionNameGroup;
      }
    }
  }
}
