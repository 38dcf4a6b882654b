/*
 * Indicator view with nothing to show, reached through one static instance: its prefab is null and
 * its container is the shared NullTransformViewAdapter from NullObject.
 */
using Prinelix.UI.DamageIndicators;
using UnityEngine;

namespace Prinelix.UI
{
    public class NullIndicatorViewBase : IndicatorViewBase
    {
        public static NullIndicatorViewBase Instance
        {
            get
            {
                return _Instance;
            }
        }

        public override DamageIndicatorElement IndicatorPrefab
        {
            get
            {
                // The default of a reference type, so this is always null.
                return default(DamageIndicatorElement);
            }
        }

        public override ITransformViewAdapter IndicatorContainer
        {
            get
            {
                return NullObject<NullTransformViewAdapter>.Instance;
            }
        }

        private static NullIndicatorViewBase _Instance = new NullIndicatorViewBase();
    }
}
