/*
 * A value type that pairs a Unity Ray with a length, so that an endpoint can be derived as origin
 * plus direction times length.
 */
using UnityEngine;

namespace Prinelix
{
    public struct PrinelixRay
    {
        private Ray _ray;
        private float _length;

        public Ray BaseRay
        {
            get { return _ray; }
        }

        public Vector3 OriginPoint
        {
            get { return _ray.origin; }
            set { _ray.origin = value; }
        }

        public Vector3 Direction
        {
            get { return _ray.direction; }
        }

        public Vector3 EndPoint
        {
            get { return _ray.origin + (_ray.direction * _length); }
        }

        public float Length
        {
            get { return _length; }
            set { _length = value; }
        }

        public PrinelixRay(Vector3 origin, Vector3 direction, float length)
        {
            // Unity's Ray normalises the direction, so a direction of (0, 0, 2) with length 5 from
            // the origin ends at (0, 0, 5).
            _ray = new Ray(origin, direction);
            _length = length;
        }

        public PrinelixRay(Ray ray, float length)
        {
            _ray = ray;
            _length = length;
        }

        /// <summary>
        /// Uses the given distance in place of the stored length.
        /// </summary>
        public Vector3 GetPoint(float distance)
        {
            return _ray.origin + (_ray.direction * distance);
        }
    }
}
