/*
 * Scene indicator view that returns its inspector-assigned damage indicator prefab and transform
 * container through the base's abstract properties, unlike NullIndicatorViewBase, which supplies
 * none.
 */
using Prinelix.UI.DamageIndicators;
using UnityEngine;

namespace Prinelix.UI
{
    public class UIndicatorView : IndicatorViewBase
    {
        public override DamageIndicatorElement IndicatorPrefab
        {
            get
            {
                return _indicatorPrefab;
            }
        }

        public override ITransformViewAdapter IndicatorContainer
        {
            get
            {
                return _indicatorContainer;
            }
        }

        [SerializeField]
        private DamageIndicatorElement _indicatorPrefab;
        [SerializeField]
        private TransformViewAdapter _indicatorContainer;
    }
}
