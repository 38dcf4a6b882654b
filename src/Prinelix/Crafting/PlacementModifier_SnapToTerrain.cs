/*
 * Drops a placement onto the configured layers below it, keeping its x and z and adding a small
 * offset.
 */
using UnityEngine;

namespace Prinelix.Crafting
{
  public class PlacementModifier_SnapToTerrain : PlacementModifier_SnapBase
  {
    [SerializeField]
    private Vector3 _snapOffset = new Vector3(0.0f, 0.1f, 0f);
    [SerializeField, Range(0f, 1f)]
    private float _snapBias = 0.9f;
    [SerializeField]
    private bool _snapRotation;

    public override Placement Modify(Placement placement, PrinelixRay ray)
    {
      // Casts from one unit above the current position down 10 units, so surfaces up to 9 units
      // below are found.
      Snapped = Physics.Raycast(placement.Position + Vector3.up, Vector3.down, out var hitInfo,
        10, Layermask.value, QueryTriggerInteraction.Ignore);

      SnappedObject = hitInfo.transform?.gameObject;
      if (Snapped)
      {
        Vector3 pos = placement.Position; pos.y = hitInfo.point.y; //Set the hitpoint
        // With the default offset, the object sits 0.1 units above the hit point.
        pos += _snapOffset;
        placement.Position = pos;

        if (_snapRotation)
        {
          // Blends from the current rotation toward one whose up axis matches the surface normal;
          // the default bias of 0.9 goes 90 percent of the way.
          placement.Rotation = Quaternion.Lerp( placement.Rotation, Quaternion.FromToRotation(transform.up, hitInfo.normal) * placement.Rotation , _snapBias);
        }
      }
      return placement;
    }
  }
}
