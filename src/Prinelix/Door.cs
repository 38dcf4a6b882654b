/*
 * Turns the inspector's hinge axis and opening direction into a signed unit axis at Awake, then
 * sets the door's local rotation to an angle about that axis. Range of motion, durations and ease
 * types are only exposed through read-only properties, and nothing here animates them. RotateDoor
 * depends on Awake having built the axis first.
 */
using UnityEngine;

namespace Prinelix
{
    public class Door : MonoBehaviour
    {
        [SerializeField]
        DoorHingeAxis _doorHingeAxis = DoorHingeAxis.Y;
        [SerializeField]
        Direction _direction = Direction.Out;
        [SerializeField]
        float _rangeOfMotion = 120f;
        [SerializeField]
        float _openingDuration = 0.4f;
        [SerializeField]
        float _closingDuration = 1f;
        [SerializeField]
        LeanTweenType _openingEaseType = LeanTweenType.easeInOutCubic;
        [SerializeField]
        LeanTweenType _closingEaseType = LeanTweenType.easeOutBounce;

        Vector3 _axis;

        public float RangeOfMotion { get { return _rangeOfMotion; } }

        public float OpeningDuration { get { return _openingDuration; } }

        public float ClosingDuration { get { return _closingDuration; } }

        public LeanTweenType OpeningEaseType { get { return _openingEaseType; } }

        public LeanTweenType ClosingEaseType { get { return _closingEaseType; } }

        public Vector3 Axis { get { return _axis; } }

        void Awake()
        {
            // Direction In flips the sign, so the same positive angle swings the door the other
            // way; a Y hinge set to In gives the axis (0,-1,0).
            int directionFix = _direction == Direction.In ? -1 : 1;
            switch (_doorHingeAxis)
            {
                case DoorHingeAxis.X:
                    _axis = new Vector3(directionFix, 0, 0);
                    break;
                case DoorHingeAxis.Y:
                    _axis = new Vector3(0, directionFix, 0);
                    break;
                case DoorHingeAxis.Z:
                    _axis = new Vector3(0, 0, directionFix);
                    break;
            }
        }

        public void RotateDoor(float rotation)
        {
            // Scaling the unit axis by the angle puts the whole angle on one Euler component, e.g.
            // 90 with axis (0,-1,0) gives Euler(0,-90,0). This replaces the local rotation rather
            // than adding to it.
            transform.localRotation = Quaternion.Euler(rotation * _axis);
        }

        public enum DoorHingeAxis
        {
            X,
            Y,
            Z
        }

        public enum Direction
        {
            In,
            Out
        }
    }
}
