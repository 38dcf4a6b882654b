/*
 * Floats a placement on the ocean surface when the terrain below is deep enough, and adds a small
 * rocking tilt.
 */
using UnityEngine;

namespace Prinelix.Crafting
{
  public class PlacementModifier_SnapToWater : PlacementModifier
  {
    [SerializeField]
    private float _depth = 0.4f;
    [SerializeField]
    private float _offset = 0.4f;

    public override Placement Modify(Placement placement, PrinelixRay ray)
    {
      // Tests only the terrain layer, from 0.1 units above the placement down 10 units. With no
      // terrain hit, the placement is returned unchanged.
      if (Physics.Raycast(new Ray(placement.Position + (Vector3.up * 0.1f), Vector3.down), out var info, 10,
            1 << Layers.TERRAIN))
      {
        // Example: with depth 0.4, terrain at y -1 qualifies, while terrain at y -0.2 leaves the
        // placement unchanged.
        if (info.point.y <= -_depth)
        {
          var position = placement.Position;
          // The height is the ocean wave height at this x and z plus the offset.
          position.y = Ceto.Ocean.Instance.QueryWaves(position.x, position.z) + _offset;

          // Cosine and sine of the time give a tilt of up to 2 degrees on x and z that cycles once
          // per second.
          var x = Mathf.Cos(Time.time * Mathf.PI * 2) * 2;
          var z = Mathf.Sin(Time.time * Mathf.PI * 2) * 2;

          placement.Position = position;
          placement.Rotation *= Quaternion.Euler(new Vector3(z, 0, x));
        }

      }
      return placement;
    }
  }
}
