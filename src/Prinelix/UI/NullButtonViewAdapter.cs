/*
 * No-op button adapter that is never interactable and ignores writes to Interactable. It drops
 * every event subscription, so no event ever fires, and its methods do nothing. Color keeps its
 * default because nothing sets it.
 */
using System;
using UnityEngine;

namespace Prinelix.UI {
    public class NullButtonViewAdapter : NullViewAdapter<NullButtonViewAdapter>, IButtonViewAdapter {
        public Color Color { get; private set; }
        public bool Interactable {
            get { return false; }
            set { }
        }

        public event Action<ISelectableViewAdapter> Selected {
            add { }
            remove { }
        }
        public event Action<ISelectableViewAdapter> MouseEnter {
            add { }
            remove { }
        }
        public event Action<ISelectableViewAdapter> MouseLeave {
            add { }
            remove { }
        }
        public event Action<object> Click {
            add { }
            remove { }
        }

        public void PerformClick() { }
        public void Select() { }
        public void ClearEventSubscribers() { }
    }
}
