/*
 * View contract for the radial attribute bar: a canvas group for showing and fading, a filled
 * image for the value, and SetIcon to pick the icon for an IconType. The null version returns null
 * adapters and only logs an error when asked to set an icon.
 */
using UnityEngine;

namespace Prinelix.UI
{
    public abstract class RadialBarViewAdapterBase : ViewAdapterBase
    {
        public abstract ICanvasGroupViewAdapter CanvasGroup { get; }
        public abstract IFilledImageViewAdapter RadialBar { get; }

        public abstract void SetIcon(IconType iconType);
    }

    public class NullRadialBarViewAdapter : RadialBarViewAdapterBase
    {
        private static readonly NullRadialBarViewAdapter _instance = new NullRadialBarViewAdapter();

        public static NullRadialBarViewAdapter Instance { get { return _instance; } }

        public override ICanvasGroupViewAdapter CanvasGroup { get { return NullViewAdapter<NullCanvasGroupViewAdapter>.Instance; } }
        public override IFilledImageViewAdapter RadialBar { get { return NullViewAdapter<NullFilledImageViewAdapter>.Instance; } }

        public override void SetIcon(IconType iconType)
        {
            Debug.LogError(GetType().Name + "::SetIcon:: Not implemented!");
        }
    }
}
