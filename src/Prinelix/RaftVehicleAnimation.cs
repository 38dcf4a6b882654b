/*
 * Raft paddling pose: after the base idle clip, Vehicle_Pose is set to 5 when operated and 0 when
 * released.
 */
using UnityEngine;

namespace Prinelix
{
  public class RaftVehicleAnimation : VehicleAnimation<PaddleVehicleMovement>
  {
    protected override void VehicleMovement_Operated(bool active)
    {
      base.VehicleMovement_Operated(active);
      VehicleMovement.Operator.Character.SetInteger("Vehicle_Pose", active ? 5 : 0);
    }
  } // class RaftVehicleAnimation
} // namespace Prinelix
