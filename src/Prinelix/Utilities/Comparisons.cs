using UnityEngine;

namespace Prinelix.Utilities
{
    /// <summary>
    /// Returns 1 if the WorldPosition is CLOSEST to Transform A.
    /// Returns 0 if EQUIDISTANT.
    /// Returns -1 if CLOSEST to Transform B.
    /// </summary>
    public static class Comparisons
    {
        public static int FurthestFromPoint(Vector3 point, Vector3 a, Vector3 b)
        {
            // Both at the origin are equidistant anyway. This only skips the distance math.
            if (a == Vector3.zero && b == Vector3.zero)
            {
                return 0;
            }

            // Squared distances keep the same order without a square root, e.g. distA 9 and distB
            // 4 give -1.
            float distA = (point - a).sqrMagnitude;
            float distB = (point - b).sqrMagnitude;

            if (distA > distB)
            {
                return -1;
            }
            else if (distB > distA)
            {
                return 1;
            }

            return 0;
        }
    }
}
