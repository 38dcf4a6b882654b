/*
 * Base scroll-view adapter that lazily caches the TScrollview component on its GameObject.
 * Subclasses expose the content transform and the normalized scroll positions.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Prinelix.UI {
    public abstract class ScrollviewViewAdapterBase<TScrollview>: ViewAdapterBase, IScrollviewViewAdapter
        where TScrollview: MonoBehaviour {
        private TScrollview _scrollview;

        protected TScrollview Scrollview {
            get {
                // Unity's null check also treats a destroyed component as missing, so it is looked
                // up again.
                if (_scrollview == null) {
                    _scrollview = GetComponent<TScrollview>();
                }
                return _scrollview;
            }
        }

        Transform IViewAdapter.transform { get { return base.transform; } }

        public abstract ITransformViewAdapter Content { get; }
        public abstract float NormalizedHorizontalPosition { get; set; }
        public abstract float NormalizedVerticalPosition { get; set; }
    }
}
