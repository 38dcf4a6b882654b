using UnityEngine;

namespace Prinelix.UI {
    /// <summary>
    /// Inherits from a MonoBehaviour but is created with new, so it is never attached to a
    /// GameObject.
    /// </summary>
    public class NullScrollviewViewAdapter : ViewAdapterBase, IScrollviewViewAdapter {
        public static NullScrollviewViewAdapter Instance { get { return _Instance; } }

        private static readonly NullScrollviewViewAdapter _Instance = new NullScrollviewViewAdapter();

        /// <summary>
        /// base.transform on a MonoBehaviour created with new is not backed by a live object, so
        /// this returns null instead of reading it.
        /// </summary>
        Transform IViewAdapter.transform { get { return null; } }

        /// <summary>
        /// Content is always the shared null transform adapter, so positioning content has no
        /// effect.
        /// </summary>
        public ITransformViewAdapter Content { get { return NullObject<NullTransformViewAdapter>.Instance; } }
        public float NormalizedHorizontalPosition { get; set; }
        public float NormalizedVerticalPosition { get; set; }
    }
}
