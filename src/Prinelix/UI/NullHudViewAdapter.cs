/*
 * Fallback HUD view used when no real view is assigned. Each member returns a shared null adapter:
 * images, labels and the canvas group come from NullViewAdapter, and the two containers come from
 * NullObject. ClimbUI and ActionHudElementPrefab both return the single
 * NullActionHudElementViewAdapter instance. The presenter can therefore run its whole update path
 * without checking for a missing view.
 */
using UnityEngine;

using Prinelix.Crafting;

namespace Prinelix.UI
{
    public class NullHudViewAdapter : HudViewAdapterBase
    {
        private static readonly NullHudViewAdapter _instance = new NullHudViewAdapter();

        public static NullHudViewAdapter Instance { get { return _instance; } }

        public override IImageViewAdapter DefaultCursor { get { return NullViewAdapter<NullImageViewAdapter>.Instance; } }
        public override IImageViewAdapter InteractingCursor { get { return NullViewAdapter<NullImageViewAdapter>.Instance; } }
        public override ILabelViewAdapter ItemNameLabel { get { return NullViewAdapter<NullLabelViewAdapter>.Instance; } }
        public override ActionHudElementViewAdapterBase ClimbUI { get { return NullActionHudElementViewAdapter.Instance; } }
        public override ActionHudElementViewAdapterBase ActionHudElementPrefab { get { return NullActionHudElementViewAdapter.Instance; } }
        public override ITransformViewAdapter ActionHudElementsContainer { get { return NullObject<NullTransformViewAdapter>.Instance; } }
        public override ITransformViewAdapter PooledActionHudElementsContainer { get { return NullObject<NullTransformViewAdapter>.Instance; } }
        public override ICanvasGroupViewAdapter ItemActionGroup { get { return NullViewAdapter<NullCanvasGroupViewAdapter>.Instance; } }
    }
}
