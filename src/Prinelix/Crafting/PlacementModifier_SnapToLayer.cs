/*
 * Snaps a placement to the first non-trigger collider on the configured layers along the ray. It
 * offsets the placement along the surface normal and turns it to face that normal.
 */
using UnityEngine;

namespace Prinelix.Crafting
{
  public class PlacementModifier_SnapToLayer : PlacementModifier_SnapBase
  {
    /// <summary>
    /// Per-axis mask applied to the hit normal before rotating; zeroing y keeps the facing
    /// horizontal.
    /// </summary>
    [SerializeField]
    private Vector3 _axis = Vector3.one;
    [SerializeField]
    private bool _snapRotation;
    [SerializeField]
    private float _normalOffset;

    public override Placement Modify(Placement placement, PrinelixRay ray)
    {
      Snapped = Physics.Raycast(ray.OriginPoint, ray.Direction, out var hitInfo, ray.Length, Layermask.value,
        QueryTriggerInteraction.Ignore);

      SnappedObject = hitInfo.transform?.gameObject;
      if (Snapped)
      {
        // Example: with axis (1, 0, 1), a normal of (0.6, 0.8, 0) masks to (0.6, 0, 0) and
        // normalizes to (1, 0, 0).
        var hitNormal = Vector3Tools.Mask(hitInfo.normal, _axis); //Hit normal on the axis
        hitNormal.Normalize();

        // The offset uses the unmasked normal, so it follows the real surface.
        placement.Position = hitInfo.point + (hitInfo.normal * _normalOffset);
        placement.Rotation = Quaternion.FromToRotation(transform.forward, hitNormal); //Rotate forward over the hitNormal
      }

      return placement;
    }
  }
}
