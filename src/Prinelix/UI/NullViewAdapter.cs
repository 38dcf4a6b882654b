/*
 * Base for null adapters that gives each TViewAdapter one shared instance.
 */
using System;
using UnityEngine;

namespace Prinelix.UI {
    public class NullViewAdapter<TViewAdapter> : IViewAdapter
        where TViewAdapter: IViewAdapter {
        public static TViewAdapter Instance { get { return NullViewAdapter<TViewAdapter>._Instance; } }

        /// <summary>
        /// Built once per closed generic type via Activator.CreateInstance, so TViewAdapter needs a
        /// public parameterless constructor.
        /// </summary>
        private static readonly TViewAdapter _Instance = Activator.CreateInstance<TViewAdapter>();

        public Transform transform { get { return NullTransform.Instance; } }
        /// <summary>
        /// Nothing here sets it, so it stays false; Show, Hide and both events do nothing.
        /// </summary>
        public bool Visible { get; private set; }
        public bool Enabled { get; set; }

        public void Show() {
        }
        public void Hide() {
        }

        event EmptyEventHandler IViewAdapter.ShowView {
            add { }
            remove { }
        }
        event EmptyEventHandler IViewAdapter.HideView {
            add { }
            remove { }
        }
    }
}
