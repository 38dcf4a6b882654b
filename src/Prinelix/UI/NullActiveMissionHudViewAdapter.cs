/*
 * Null-object HUD view used when no real view is assigned; its properties return shared null
 * panel, label, slider and image adapters, so presenters can call them without checks.
 */
namespace Prinelix.UI
{
  public class NullActiveMissionHudViewAdapter : ActiveMissionHudViewAdapterBase
  {
    public static NullActiveMissionHudViewAdapter Instance
    {
      get
      {
        return _Instance;
      }
    }
    /// <summary>
    /// Single shared instance, created at type initialization and returned by Instance.
    /// </summary>
    private static readonly NullActiveMissionHudViewAdapter _Instance = new NullActiveMissionHudViewAdapter();

    public override IGameObjectViewAdapter Panel
    {
      get
      {
        return NullObject<NullGameObjectViewAdapter>.Instance;
      }
    }

    public override ILabelViewAdapter MissionNameLabel
    {
      get
      {
        return NullViewAdapter<NullLabelViewAdapter>.Instance;
      }
    }

    public override ISliderViewAdapter CompletionSlider
    {
      get
      {
        return NullViewAdapter<NullSliderViewAdapter>.Instance;
      }
    }

    public override IImageViewAdapter CompletionSliderFill
    {
      get
      {
        return NullViewAdapter<global::NullImageViewAdapter>.Instance;
      }
    }
  }
}
