/*
 * Puts the object 0.1 units above the terrain found by casting down from 128 units above its
 * position. When no terrain is hit, the placement is returned unchanged.
 */
using UnityEngine;

namespace Prinelix.Crafting
{
    public class PlacementModifier_LimitHeightToTerrain : PlacementModifier
    {
        public override Placement Modify(Placement placement, PrinelixRay ray)
        {
            RaycastHit hit;
            if (Physics.Raycast(new Ray(placement.Position + Vector3.up * 128f, Vector3.down), out hit, float.PositiveInfinity, 1 << Layers.TERRAIN))
            {
                Vector3 pos = placement.Position;
                pos.y = hit.point.y + 0.1f;
                placement.Position = pos;
            }
			
            return placement;
        }
    }
}
