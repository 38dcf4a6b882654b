/*
 * An abstract base for snapping modifiers. It holds a serialized layer mask plus the snapped flag
 * and object, which only subclasses can set. It does not override Modify itself.
 */
using UnityEngine;

namespace Prinelix.Crafting
{
    public abstract class PlacementModifier_SnapBase : PlacementModifier
    {
        [SerializeField]
        private LayerMask _layermask = default;
        
        private bool _snapped = false;
        private GameObject _snappedObject = null;

        protected LayerMask Layermask => _layermask;

        public bool Snapped { get => _snapped; protected set => _snapped = value; }

        public GameObject SnappedObject { get => _snappedObject; protected set => _snappedObject = value; }
    }
}
