/*
 * Exposes a raft piece's inspector-set collider, density and per-axis voxel increase as read-only
 * properties; StructureBuoyancy reads only Collider, when resizing its bounds.
 */
using UnityEngine;

namespace Prinelix.Ocean
{
    public class RaftBuoyancy : MonoBehaviour
    {
        [SerializeField] private BoxCollider _collider;
        [SerializeField] private float _density;
        [SerializeField] private Vector2 _voxelPerAxisIncrease;

        public BoxCollider Collider { get { return _collider; } }
        public float Density { get { return _density; } }
        public Vector2 VoxelPerAxisIncrease { get { return _voxelPerAxisIncrease; } }
    }
}
