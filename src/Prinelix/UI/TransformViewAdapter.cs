/*
 * Serializable wrapper around a Transform whose getters and setters tolerate a missing transform.
 * Reads then return zero values, and writes are ignored.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Prinelix.UI {
    [Serializable]
    public class TransformViewAdapter : ITransformViewAdapter {
        [SerializeField]
        private Transform _transform;

        public Transform Transform { get { return _transform; } }

        public Vector3 Position { 
            // Unity's null check also treats a destroyed transform as missing.
            get { return _transform != null ? _transform.position : Vector3.zero; }
            set { if (_transform != null) { _transform.position = value; } }
        }
        public Quaternion Rotation { 
            // default(Quaternion) is (0,0,0,0), not the identity rotation.
            get { return _transform != null ? _transform.rotation : default(Quaternion); }
            set { if (_transform != null) { _transform.rotation = value; } }
        }
        public Vector3 LocalPosition { 
            get { return _transform != null ? _transform.localPosition : Vector3.zero; }
            set { if (_transform != null) { _transform.localPosition = value; } }
        }
        public Quaternion LocalRotation { 
            get { return _transform != null ? _transform.localRotation : default(Quaternion); }
            set { if (_transform != null) { _transform.localRotation =  value; } }
        }

        public TransformViewAdapter(Transform t) {
            _transform = t;
        }

        public void SetParent(ITransformViewAdapter transform, bool worldPositionStays) {
            // Unlike the properties, this has no null check, so both the wrapped transform and the
            // argument must be non-null.
            _transform.SetParent(transform.Transform, worldPositionStays);
        }
    }
}
