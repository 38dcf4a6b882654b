/*
 * Rudder pose: after the base idle clip, Vehicle_Pose is set to 4 when operated and 0 when
 * released.
 */
using UnityEngine;

namespace Prinelix
{
  public class RudderVehicleAnimation : VehicleAnimation<RudderVehicleMovement>
  {
    protected override void VehicleMovement_Operated(bool active)
    {
      base.VehicleMovement_Operated(active);
      VehicleMovement.Operator.Character.SetInteger("Vehicle_Pose", active ? 4 : 0);
    }
  } // class RudderVehicleAnimation
} // namespace Prinelix
