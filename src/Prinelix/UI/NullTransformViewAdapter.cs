/*
 * Null transform adapter: positions and rotations only store writes and SetParent does nothing.
 * Transform returns NullTransform.Instance, so each read logs an error.
 */
using UnityEngine;

namespace Prinelix.UI {
    public class NullTransformViewAdapter : NullObject<NullTransformViewAdapter>, ITransformViewAdapter {
        public Transform Transform { get { return NullTransform.Instance; } }

        public Vector3 Position { get; set; }
        public Quaternion Rotation { get; set; }
        public Vector3 LocalPosition { get; set; }
        public Quaternion LocalRotation { get; set; }

        public void SetParent(ITransformViewAdapter transform, bool worldPositionStays) { }
    }
}
