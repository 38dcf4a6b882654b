/*
 * Estimates the height on a triangle at a point by blending the three vertices' y values with
 * barycentric weights.
 */
using UnityEngine;

namespace Prinelix
{
    [System.Serializable]
    public struct Triangle
    {
        #region Constructors
        public Triangle(Vector3 p0, Vector3 p1, Vector3 p2)
        {
            P0 = p0;
            P1 = p1;
            P2 = p2;
        }

        public Vector3 P0;
        public Vector3 P1;
        public Vector3 P2;
        #endregion
    }

    public static class Triangulation
    {
        #region Barycentric Coords
        /// <summary>
        /// Solves for the weights from dot products of the edges over all three axes, so the
        /// point's own y takes part, and returns (w, u, v) for P0, P1, P2, summing to 1. Collinear
        /// vertices make num 0 and the weights non-finite.
        /// </summary>
        private static Vector3 GetBarycentricCoordsAtPoint(Vector3 point, Triangle triangle)
        {
            var edge0 = triangle.P1 - triangle.P0;
            var edge1 = triangle.P2 - triangle.P0;

            var edge2 = point - triangle.P0;

            float dot00 = Vector3.Dot(edge0, edge0);
            float dot01 = Vector3.Dot(edge0, edge1);
            float dot11 = Vector3.Dot(edge1, edge1);

            float dot20 = Vector3.Dot(edge2, edge0);
            float dot21 = Vector3.Dot(edge2, edge1);

            float num = dot00 * dot11 - dot01 * dot01;

            float u = (dot11 * dot20 - dot01 * dot21) / num;
            float v = (dot00 * dot21 - dot01 * dot20) / num;
            float w = 1 - u - v;

            return new Vector3(w, u, v);
        }

        public static float GetHeightAtPoint(Vector3 point, Triangle triangle)
        {
            var bary = GetBarycentricCoordsAtPoint(point, triangle);

            // Weights (0.25, 0.25, 0.5) with vertex heights 4, 8 and 2 give 1 + 2 + 1 = 4.
            return bary.x * triangle.P0.y + bary.y * triangle.P1.y + bary.z * triangle.P2.y;
        }
        #endregion
    }
}
