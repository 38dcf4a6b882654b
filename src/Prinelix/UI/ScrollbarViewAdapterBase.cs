/*
 * Base scrollbar adapter that finds the TScrollbar component on its own GameObject once and leaves
 * the Value mapping to subclasses.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Prinelix.UI {
    public abstract class ScrollbarViewAdapterBase<TScrollbar>: ViewAdapterBase, IScrollbarViewAdapter
        where TScrollbar: MonoBehaviour {
        private TScrollbar _scrollbar;

        protected TScrollbar Scrollbar {
            get {
                // If no such component exists, the lookup repeats on each access.
                if (_scrollbar == null) {
                    _scrollbar = GetComponent<TScrollbar>();
                }
                return _scrollbar;
            }
        }

        Transform IViewAdapter.transform { get { return base.transform; } }

        public abstract float Value { get; set; }
    }
}
