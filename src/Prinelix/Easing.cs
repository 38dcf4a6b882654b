// Easing curves for fades and volume ramps: linear, quadratic and cubic, in and out.
using UnityEngine;

namespace Prinelix
{
    public enum EasingType
    {
        Linear,
        Quadratic,
        Cubic
    }

    public static class Easing
    {
        /// <summary>
        /// Starts slow and speeds up: t to the power of the curve's degree, t clamped to 0..1.
        /// </summary>
        public static float EaseIn(float t, EasingType type)
        {
            t = Mathf.Clamp01(t);
            switch (type)
            {
                case EasingType.Quadratic:
                    return t * t;
                case EasingType.Cubic:
                    return t * t * t;
                default:
                    return t;
            }
        }

        /// <summary>
        /// Starts fast and slows down: the mirror of <see cref="EaseIn"/>.
        /// </summary>
        public static float EaseOut(float t, EasingType type)
        {
            return 1f - EaseIn(1f - Mathf.Clamp01(t), type);
        }
    }
}
