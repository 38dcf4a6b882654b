/*
 * Engine audio for motor vehicles: it follows the base start, run and stop sounds, but ignores
 * operate events while the tank is empty and cuts the sound once the fuel runs out.
 */
using UnityEngine;

namespace Prinelix
{
  public class MotorVehicleAudio : VehicleAudio<VehicleMovementBase>
  {
    private MotorVehicleMovement _motorVehicleMovement;

    protected override void Start()
    {
      _motorVehicleMovement = VehicleMovement as MotorVehicleMovement;

      if (_motorVehicleMovement != null)
      {
        _motorVehicleMovement.FuelRanOut += MotorVehicledMovement_FuelRanOut;
      }

      base.Start();
    }

    protected override void OnDestroy()
    {
      if (_motorVehicleMovement != null)
      {
        _motorVehicleMovement.FuelRanOut -= MotorVehicledMovement_FuelRanOut;
      }

      base.OnDestroy();
    }

    protected override void VehicleMovement_Operated(bool active)
    {
      if (_motorVehicleMovement == null)
        return;

      // With no fuel, both starting and stopping are skipped, so operating an empty vehicle stays
      // silent.
      if (_motorVehicleMovement.Fuel <= 0.0f)
        return;

      base.VehicleMovement_Operated(active);
    }

    protected virtual void MotorVehicledMovement_FuelRanOut()
    {
      StopVehicleAudio();
    }
  } // class MotorVehicleAudio
}  // namespace Prinelix
