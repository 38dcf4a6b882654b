/*
 * Defines the view contract for one HUD action prompt, which has a press label, a key label, a key
 * fill image and an action label. It also provides a do-nothing implementation whose members
 * return shared null label and fill adapters. With it, a presenter can write to a prompt that has
 * no real view behind it.
 */
using UnityEngine;

namespace Prinelix.UI
{
    public abstract class ActionHudElementViewAdapterBase : ViewAdapterBase
    {
        public abstract ILabelViewAdapter PressLabel { get; }
        public abstract ILabelViewAdapter KeyLabel { get; }
        public abstract IFilledImageViewAdapter KeyFill { get; }
        public abstract ILabelViewAdapter ActionLabel { get; }
    }

    public class NullActionHudElementViewAdapter : ActionHudElementViewAdapterBase
    {
        private static readonly NullActionHudElementViewAdapter _instance = new NullActionHudElementViewAdapter();

        public static NullActionHudElementViewAdapter Instance { get { return _instance; } }

        public override ILabelViewAdapter PressLabel { get { return NullViewAdapter<NullLabelViewAdapter>.Instance; } }
        public override ILabelViewAdapter KeyLabel { get { return NullViewAdapter<NullLabelViewAdapter>.Instance; } }
        public override IFilledImageViewAdapter KeyFill { get { return NullViewAdapter<NullFilledImageViewAdapter>.Instance; } }
        public override ILabelViewAdapter ActionLabel { get { return NullViewAdapter<NullLabelViewAdapter>.Instance; } }
    }
}
