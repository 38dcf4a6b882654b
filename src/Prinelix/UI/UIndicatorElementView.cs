/*
 * Indicator element whose image adapter is assigned in the inspector and exposed through the
 * base's IImageViewAdapter property.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Prinelix.UI
{
    public class UIndicatorElementView : IndicatorElementViewBase
    {
        public override IImageViewAdapter IndicatorImage
        {
            get
            {
                return _indicatorImage;
            }
        }

        [SerializeField]
        private UImageViewAdapter _indicatorImage;
    }
}
