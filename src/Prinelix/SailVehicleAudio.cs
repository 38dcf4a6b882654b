/*
 * Applies the generic vehicle audio unchanged to sail vehicles.
 */
namespace Prinelix
{
  public class SailVehicleAudio : VehicleAudio<SailVehicleMovement>
  {
  }
}
