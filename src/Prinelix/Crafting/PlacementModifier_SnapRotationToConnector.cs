/*
 * Composes the placement rotation with the world rotation of the connector that the sibling
 * Constructing component is snapped to; unsnapped placements pass through. The Constructing
 * component is looked up on every call.
 */
using UnityEngine;

namespace Prinelix.Crafting
{
    public class PlacementModifier_SnapRotationToConnector : PlacementModifier
    {
        public override Placement Modify(Placement placement, PrinelixRay ray)
        {
            var constructing = GetComponent<Constructing>();
            
            var snappedConnector = constructing.SnappedConnector;

            if (snappedConnector)
            {
                placement.Rotation *= snappedConnector.transform.rotation;
            }

            return placement;
        }
    }
}
