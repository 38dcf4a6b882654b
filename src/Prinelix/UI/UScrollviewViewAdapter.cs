/*
 * Wraps a ScrollRect. Its content transform is exposed through a TransformViewAdapter built on
 * first access. The horizontal and vertical normalized scroll positions pass straight through.
 */
using Prinelix.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Prinelix.UI
{
    public class UScrollviewViewAdapter : ScrollviewViewAdapterBase<ScrollRect>
    {
        private TransformViewAdapter _content;

        public override ITransformViewAdapter Content
        {
            get
            {
                // The wrapper is built once from the content present then. Content later swapped
                // on the ScrollRect is not picked up.
                if (_content == null)
                {
                    _content = new TransformViewAdapter(Scrollview.content);
                }
                return _content;
            }
        }

        public override float NormalizedHorizontalPosition
        {
            get
            {
                return Scrollview.horizontalNormalizedPosition;
            }
            set
            {
                Scrollview.horizontalNormalizedPosition = value;
            }
        }

        /// <summary>
        /// Normalized positions run from 0 to 1. For vertical scrolling, 1 is the top and 0 the
        /// bottom.
        /// </summary>
        public override float NormalizedVerticalPosition
        {
            get
            {
                return Scrollview.verticalNormalizedPosition;
            }
            set
            {
                Scrollview.verticalNormalizedPosition = value;
            }
        }
    }
}
