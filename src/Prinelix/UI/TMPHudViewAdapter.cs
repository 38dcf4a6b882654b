using UnityEngine;

#if PRINELIX_UI_TM_PRO
using TMPro;
namespace Prinelix.UI
{
    public class TMPHudViewAdapter : HudViewAdapterBase
    {
        [SerializeField] private UImageViewAdapter _defaultCursor = null;
        [SerializeField] private UImageViewAdapter _interactingCursor = null;
        [SerializeField] private TMPLabelViewAdapter _itemNameLabel = null;

        [SerializeField] private TMPActionHudElementViewAdapter _climbUI = null;
        [SerializeField] private TMPActionHudElementViewAdapter _actionHudElementPrefab = null;
        [SerializeField] private TransformViewAdapter _actionHudElementsContainer = null;
        [SerializeField] private TransformViewAdapter _pooledActionHudElementsContainer = null;

        [SerializeField] private UCanvasGroupViewAdapter _itemActionGroup = null;

        public override IImageViewAdapter DefaultCursor { get { return _defaultCursor; } }
        public override IImageViewAdapter InteractingCursor { get { return _interactingCursor; } }
        public override ILabelViewAdapter ItemNameLabel { get { return _itemNameLabel; } }
        public override ActionHudElementViewAdapterBase ClimbUI { get { return _climbUI; } }
        public override ActionHudElementViewAdapterBase ActionHudElementPrefab { get { return _actionHudElementPrefab; } }
        public override ITransformViewAdapter ActionHudElementsContainer { get { return _actionHudElementsContainer; } }
        public override ITransformViewAdapter PooledActionHudElementsContainer { get { return _pooledActionHudElementsContainer; } }
        public override ICanvasGroupViewAdapter ItemActionGroup { get { return _itemActionGroup; } }
    }
}
#endif
