/*
 * Kinds of connection points used in building, with implicit values from NONE = 0 to LIGHT_HOOK =
 * 23, so inserting a member renumbers every later one.
 */
using UnityEngine;
using Prinelix.Persistent;

namespace Prinelix.Crafting
{
	public enum ConnectorType
	{
		NONE,
		FOUNDATION,
		FLOOR,
		WALL,
		ROOF,
		RAFT,
		OUTRIGGER,
		VEHICLE_MAST,
		DOOR,
		SHELF,
		HALF_WALL,
		RAFT_FLOOR,
		VEHICLE_MOTOR,
		CAMPFIRE_EXTENSION_LEVEL_1,
		CAMPFIRE_EXTENSION_LEVEL_2,
		CAMPFIRE_EXTENSION_LEVEL_3,
		ROOF_WEDGE,
		GYRO_BASE_1,
		GYRO_SEAT_2,
		GYRO_MOTOR_3,
		GYRO_COCKPIT_4,
		GYRO_ROTORS_5,
		CONTAINER_SHELF,
		LIGHT_HOOK
	}
}
