/*
 * HUD view backed by inspector-assigned panel, TMP label, slider and image adapters; it only
 * exposes them, while the show/hide logic comes from the base.
 */
using UnityEngine;

namespace Prinelix.UI
{
  public class TMPActiveMissionHudViewAdapter : ActiveMissionHudViewAdapterBase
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

    /// <summary>
    /// The _healthSlider and _healthSliderFill fields back the completion slider and its fill.
    /// </summary>
    [SerializeField]
    private TMPSliderViewAdapter _healthSlider;
    public override ISliderViewAdapter CompletionSlider
    {
      get
      {
        return _healthSlider;
      }
    }

    [SerializeField]
    private UImageViewAdapter _healthSliderFill;
    public override IImageViewAdapter CompletionSliderFill
    {
      get
      {
        return _healthSliderFill;
      }
    }
  }
}
