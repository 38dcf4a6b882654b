/*
 * View contract the HUD presenter writes to. It covers the default and interacting cursors, the
 * item name label, the climb prompt, the prompt prefab, the containers for shown and pooled
 * prompts, and the canvas group that fades.
 */
namespace Prinelix.UI
{
    public abstract class HudViewAdapterBase : ViewAdapterBase
    {
        public abstract IImageViewAdapter DefaultCursor { get; }
        public abstract IImageViewAdapter InteractingCursor { get; }
        public abstract ILabelViewAdapter ItemNameLabel { get; }
        public abstract ActionHudElementViewAdapterBase ClimbUI { get; }
        public abstract ActionHudElementViewAdapterBase ActionHudElementPrefab { get; }
        public abstract ITransformViewAdapter ActionHudElementsContainer { get; }
        public abstract ITransformViewAdapter PooledActionHudElementsContainer { get; }
        public abstract ICanvasGroupViewAdapter ItemActionGroup { get; }
    }
}
