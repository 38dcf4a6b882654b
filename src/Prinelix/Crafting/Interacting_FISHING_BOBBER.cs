/*
 * A fishing bobber projectile whose pickup can be blocked while its rod is using it. The CanPickUp
 * getter drops the rod link when the rod has moved to another bobber or has owner id -1. While the
 * bobber is linked, pickup is refused unless CanCollect was set, and each read that gets past that
 * check resets CanCollect, so one grant allows one passing check.
 */
using Renmelia;
using UnityEngine;
namespace Prinelix.Crafting {

public class Interacting_FISHING_BOBBER : ProjectileObject
{
  public FishSize BobberSize;

  public Interacting_FISHINGROD AttachedFishingRod {
    get; set;
  }

  public bool CanCollect
  {
    get; set;
  }

  public override bool CanPickUp {
    get {
      if (AttachedFishingRod != null)
      {
        if(AttachedFishingRod.ActiveBobber != this || AttachedFishingRod.OwnerId == -1)
        {
          AttachedFishingRod = null;
        }
        else if (!CanCollect)
        {
          return false;
        }
        CanCollect = false;
      }

      return base.CanPickUp;
    }
    set
    {
      base.CanPickUp = value;
    }
  }

  public void Bob(Vector3 force)
  {
    // VelocityChange applies the vector directly as a velocity change, ignoring the rigidbody's
    // mass.
    rigidbody.AddForce(force, ForceMode.VelocityChange);
  }
}
}
