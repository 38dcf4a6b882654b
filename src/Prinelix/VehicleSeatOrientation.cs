/*
 * A position and rotation held by value. A default instance has an all-zero Rotation, not the
 * identity rotation.
 */
using UnityEngine;

namespace Prinelix
{
	public struct VehicleSeatOrientation
	{
		public Vector3 Position;

		public Quaternion Rotation;
	}
}
