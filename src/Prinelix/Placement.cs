/*
 * Defines the position-and-rotation value that placement steps pass around, plus modifiers that
 * rewrite its height before validation. Modifiers take the placement by ref, so their changes land
 * in the caller's copy.
 */
using Sirenix.OdinInspector;

using UnityEngine;

namespace Prinelix
{
    public struct Placement
    {
        public Vector3 Position;
        public Quaternion Rotation;

        public Placement( Vector3 position, Quaternion rotation )
        {
            Position = position;
            Rotation = rotation;
        }
    }

    public abstract class PlacementModifier : SerializedScriptableObject
    {
        public abstract void ModifyPlacement( ref Placement placement, IPlacementSettings settings );
    }

    public class RandomHeightInRange : PlacementModifier
    {
        public override void ModifyPlacement( ref Placement placement, IPlacementSettings settings )
        {
            var minHeight = settings.MinimumWorldHeight + settings.Size.y / 2f;
            var maxHeight = settings.MaximumWorldHeight - settings.Size.y / 2f;
            // Example: limits -10 and 10 with Size.y 4 give -8 and 8, so y falls between -8 and 8.
            // Abs and Min keep this working if the inset limits cross.
            var diff = Random.value * Mathf.Abs( minHeight - maxHeight );
            placement.Position.y = Mathf.Min( minHeight, maxHeight ) + diff;
        }
    }

    public class SnapHeightToTerrain : PlacementModifier
    {
        public override void ModifyPlacement( ref Placement placement, IPlacementSettings settings )
        {
            RaycastHit raycast = new RaycastHit();
            // The ray starts at y 10 and reaches 30 units down, so only hits between y 10 and -20
            // snap. With no hit the height is left unchanged.
            if ( Physics.Raycast(
                new Vector3( placement.Position.x, 10, placement.Position.z ),
                Vector3.down,
                out raycast,
                30,
                ( 1 << Layers.TERRAIN | 1 << Layers.TERRAIN_OBJECTS ) ) )
            {
                placement.Position.y = raycast.point.y + settings.Size.y / 2f;
            }
        }
    }
}
