/*
 * Null-object banner view used by DisplayMissionNamePresenter when no view is assigned; the panel,
 * label and canvas group come from shared null adapters.
 */
namespace Prinelix.UI
{
  public class NullDisplayMissionNameViewAdapter : DisplayMissionNameViewAdapterBase
  {
    public static NullDisplayMissionNameViewAdapter Instance
    {
      get
      {
        return _Instance;
      }
    }
    /// <summary>
    /// Single shared instance returned by Instance.
    /// </summary>
    private static readonly NullDisplayMissionNameViewAdapter _Instance = new NullDisplayMissionNameViewAdapter();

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

    public override ICanvasGroupViewAdapter MissionNameGroup
    {
      get
      {
        return NullViewAdapter<NullCanvasGroupViewAdapter>.Instance;
      }
    }
  }
}
