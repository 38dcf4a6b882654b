/*
 * Holds a surface point and its normal, usually copied from a RaycastHit.
 */
using UnityEngine;

public struct Sample
{
    public Vector3 Point;
    public Vector3 Normal;
    
    public Sample(RaycastHit hit)
    {
        Point = hit.point;
        Normal = hit.normal;
    }

    /// <summary>
    /// Stands in when there is no hit: the origin with an upward normal, unlike default(Sample)'s
    /// zero normal.
    /// </summary>
    public static Sample Empty = new Sample()
    {
        Point = Vector3.zero,
        Normal = Vector3.up
    };
}
