/*
 * A mutable position and rotation that placement modifiers edit in place and return.
 */
using UnityEngine;

namespace Prinelix.Crafting
{
    public class Placement
    {
        public Vector3 Position;

        public Quaternion Rotation;
    }
}
