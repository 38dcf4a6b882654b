/*
 * Casts a single ray along the projectile's direction, limited to the given distance and layer
 * mask.
 */
using UnityEngine;

namespace Prinelix
{
	public class RaycastProjectileCollisionDetection : ProjectileCollisionDetectionBase
	{
		public override bool CheckCollisions(Ray ray, out RaycastHit hitInfo, float distance, int layermask)
		{
			return Physics.Raycast(ray, out hitInfo, distance, layermask);
		}
	}
}
