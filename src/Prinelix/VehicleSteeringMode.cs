/*
 * Steering by paddle direction (0) or by rudder direction (1).
 */
namespace Prinelix
{
	public enum VehicleSteeringMode
	{
		PADDLE_DIRECTION,
		RUDDER_DIRECTION
	}
}
