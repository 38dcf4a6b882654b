/*
 * Declares a read-only Vector2 Coord for any type that exposes a 2D position.
 */
using UnityEngine;

namespace Delaunay
{
    public interface ICoord
    {
        Vector2 Coord
        {
            get;
        }
    }
}
