/*
 * Tracks which colliders currently overlap this object's triggers, so Colliding reports whether
 * anything blocks it. Trigger stay adds a collider once it passes the tag filters and every
 * modifier's check. Trigger exit runs the same filters before removing it. An ignore set keeps
 * chosen colliders out of tracking.
 */
using System.Collections.Generic;
using Prinelix.Crafting;
using UnityEngine;

namespace Prinelix
{
    public class GhostCollider : MonoBehaviour
    {
        public enum ColliderType
        {
            NONE,
            FOUNDATION,
            FLOOR,
            WEDGE_FOUNDATION,
            WEDGE_FLOOR,
            WALL,
            WALL_HALF,
            WALL_SLOPED,
            STEPS,
            DOOR,
            ROOF_MIDDLE,
            RAFT_BASE,
            RAFT_FLOOR,
            VEHICLE_SAIL,
            VEHICLE_MOTOR,
            FARMING_PATCH,
            HOOK,
            SHELF,
            ROOF_CORNER,
            ROOF_CAP,
            ROOF_WEDGE,
            TANNING_RACK,
            LOOM,
            FURNACE,
            BRICK_STATION,
            CONTAINER_SHELF,
            FUEL_STILL,
            LIGHT_HOOK,
            Custom,
            Universal
        }
        
        [SerializeField]
        private ColliderType _type = ColliderType.NONE;
        
        [SerializeField]
        private Collider[] _colliders;
        
        [SerializeField]
        private GhostCollisionModifierBase[] _collisionModifiers;

        
        /// <summary>
        /// Colliders currently counted as overlapping; Colliding is true while this set is not
        /// empty.
        /// </summary>
        private HashSet<Collider> _colliding = new HashSet<Collider>();
        private HashSet<Collider> _ignore = new HashSet<Collider>();
        
        
        //------------------------------------------------
        public ColliderType Type { get { return _type; } }

        public Collider[] Colliders { get { return _colliders; } }
        public bool Colliding { get { return _colliding.Count > 0; } }
        
        //------------------------------------------------
        private void OnDisable()
        {
            // Both sets are emptied on disable, so ignores must be registered again after
            // re-enabling.
            _ignore.Clear();
            _colliding.Clear();
        }


        public void IgnoreCollider( Collider collider, bool ignore )
        {
            if( ignore )
            {
                // Add returns true only for a newly ignored collider, which is then dropped from
                // the overlap set at once.
                if( _ignore.Add( collider ) )
                {
                    _colliding.Remove( collider );
                }
            }
            else
            {
                // Unignoring does not add the collider back; the next OnTriggerStay does, if it
                // still overlaps.
                _ignore.Remove( collider );
            }
        }
        
        
        private void OnTriggerStay( Collider other )
        {
            if( _ignore.Contains( other ) )
                return;
            
            // Colliders already counted skip the filters, so the modifiers are asked only until a
            // collider is first counted.
            if( _colliding.Contains( other ) )
                return;

            // A tagged ghost ignores the constructions layer. A tagged other collider is ignored
            // unless it is on the small constructions layer.
            if( CompareTag( "NoBuildingCollision" ) && other.gameObject.layer == Layers.CONSTRUCTIONS )
                return;

            if( other.CompareTag( "NoBuildingCollision" ) && other.gameObject.layer != Layers.CONSTRUCTIONS_SMALL )
                return;
        
            // Allow modifiers to reject the detected collision
            for( int i = 0; i < _collisionModifiers.Length; i++ )
                if( !_collisionModifiers[ i ].ValidateCollision( other ) )
                    return;
            
            _colliding.Add( other );
        }


        private void OnTriggerExit( Collider other )
        {
            if( _ignore.Contains( other ) )
                return;

            // Exit repeats the entry filters, so only colliders that could have been added get
            // removed.
            if( CompareTag( "NoBuildingCollision" ) && other.gameObject.layer == Layers.CONSTRUCTIONS )
                return;

            if( other.CompareTag( "NoBuildingCollision" ) && other.gameObject.layer != Layers.CONSTRUCTIONS_SMALL )
                return;
            
            // Allow modifiers to reject the detected exit
            for( int i = 0; i < _collisionModifiers.Length; i++ )
                if( !_collisionModifiers[ i ].ValidateCollision( other ) )
                    return;

            _colliding.Remove( other );
        }
    }
}
