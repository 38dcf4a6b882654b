/*
 * Abstract views: an element exposes its image, and the indicator view supplies the prefab and the
 * container for clones.
 */
namespace Prinelix.UI
{
  public abstract class IndicatorElementViewBase : ViewAdapterBase
  {
    public abstract IImageViewAdapter IndicatorImage { get; }
  }

  public abstract class IndicatorViewBase : ViewAdapterBase
  {
    public abstract DamageIndicatorElement IndicatorPrefab { get; }
    public abstract ITransformViewAdapter IndicatorContainer { get; }
  }
}
