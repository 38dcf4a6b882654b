// Camera frustum planes from a view-projection matrix, filled into a given array so nothing is
// allocated each frame, and the test of a box against them.
using UnityEngine;

public static class PrinelixGeometryUtility
{
    /// <summary>
    /// Fills six planes (left, right, bottom, top, near, far) of the frustum of the matrix
    /// (projection * worldToCamera), normals pointing inwards.
    /// </summary>
    public static void CalculateFrustumPlanes(Plane[] planes, Matrix4x4 m)
    {
        SetPlane(planes, 0, m.m30 + m.m00, m.m31 + m.m01, m.m32 + m.m02, m.m33 + m.m03);
        SetPlane(planes, 1, m.m30 - m.m00, m.m31 - m.m01, m.m32 - m.m02, m.m33 - m.m03);
        SetPlane(planes, 2, m.m30 + m.m10, m.m31 + m.m11, m.m32 + m.m12, m.m33 + m.m13);
        SetPlane(planes, 3, m.m30 - m.m10, m.m31 - m.m11, m.m32 - m.m12, m.m33 - m.m13);
        SetPlane(planes, 4, m.m30 + m.m20, m.m31 + m.m21, m.m32 + m.m22, m.m33 + m.m23);
        SetPlane(planes, 5, m.m30 - m.m20, m.m31 - m.m21, m.m32 - m.m22, m.m33 - m.m23);
    }

    /// <summary>
    /// True when the box is at least partly on the inner side of every plane.
    /// </summary>
    public static bool TestPlanesAABB(Plane[] planes, Bounds bounds)
    {
        Vector3 center = bounds.center;
        Vector3 extents = bounds.extents;
        for (int i = 0; i < planes.Length; i++)
        {
            Vector3 n = planes[i].normal;
            float radius = extents.x * Mathf.Abs(n.x) + extents.y * Mathf.Abs(n.y) + extents.z * Mathf.Abs(n.z);
            float distance = n.x * center.x + n.y * center.y + n.z * center.z + planes[i].distance;
            if (distance + radius < 0f)
                return false;
        }
        return true;
    }

    private static void SetPlane(Plane[] planes, int index, float a, float b, float c, float d)
    {
        if (index >= planes.Length)
            return;
        float length = Mathf.Sqrt(a * a + b * b + c * c);
        if (length > 0f)
        {
            a /= length; b /= length; c /= length; d /= length;
        }
        planes[index] = new Plane(new Vector3(a, b, c), d);
    }
}
