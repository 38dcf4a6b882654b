using UnityEngine;

#if PRINELIX_UI_TM_PRO
using TMPro;
namespace Prinelix.UI
{
    public class TMPActionHudElementViewAdapter : ActionHudElementViewAdapterBase
    {
        [SerializeField] private TMPLabelViewAdapter _pressLabel = null;
        [SerializeField] private TMPLabelViewAdapter _keyLabel = null;
        [SerializeField] private UFilledImageViewAdapter _keyFill = null;
        [SerializeField] private TMPLabelViewAdapter _actionLabel = null;

        public override ILabelViewAdapter PressLabel { get { return _pressLabel; } }
        public override ILabelViewAdapter KeyLabel { get { return _keyLabel; } }
        public override IFilledImageViewAdapter KeyFill { get { return _keyFill; } }
        public override ILabelViewAdapter ActionLabel { get { return _actionLabel; } }
    }
}
#endif
