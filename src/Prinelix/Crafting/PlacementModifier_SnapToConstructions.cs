/*
 * Placement modifier that reports a snap, without moving the placement, when the ray hits a body
 * that carries a door construction. Any other ray falls back to the layer snap.
 */
using Prinelix.Utilities;
using UnityEngine;

namespace Prinelix.Crafting
{
  public class PlacementModifier_SnapToConstructions : PlacementModifier_SnapToLayer
  {
    public override Placement Modify(Placement placement, PrinelixRay ray)
    {
      var hit = PrinelixPhysics.GetComponentRaycast<Construction_DOOR>(ray.BaseRay, ray.Length, Layermask.value,
        RaycastHitGetBody.Rigidbody);

      Snapped = hit != null;
      SnappedObject = hit?.gameObject;

      if (Snapped)
      {
        return placement;
      }
      return base.Modify(placement, ray);
    }
  }
}
