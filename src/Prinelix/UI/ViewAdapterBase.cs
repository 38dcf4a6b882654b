/*
 * Base for view adapters that tracks visibility and raises ShowView or HideView only when
 * visibility actually changes.
 */
using System;
using UnityEngine;

namespace Prinelix.UI {
    [Serializable]
    public abstract class ViewAdapterBase : MonoBehaviour, IViewAdapter {
        private bool _visible;

        public bool Visible {
            get { return _visible; }
            protected set { _visible = value; }
        }
        /// <summary>
        /// Plain stored flag unless a subclass overrides it.
        /// </summary>
        public virtual bool Enabled { get; set; }

        public event EmptyEventHandler ShowView;
        protected virtual void OnViewShow() {
            if (ShowView != null) { ShowView(); }
        }

        public event EmptyEventHandler HideView;
        protected virtual void OnViewHide() {
            if (HideView != null) { HideView(); }
        }

        public virtual void Show() {
            if (!_visible) {
                // The event fires before the flag flips, so handlers still see Visible as false; a
                // second Show does nothing.
                OnViewShow();
                _visible = true;
            }
        }
        public virtual void Hide() {
            if (_visible) {
                OnViewHide();
                _visible = false;
            }
        }

        Transform IViewAdapter.transform { get { return base.transform; } }
    }
}
