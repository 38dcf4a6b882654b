/*
 * Tries the center ray first, then up to _numberOfRays extra rays from origins offset by a random
 * point inside a sphere of _radius with its z set to zero, so the offsets lie in the world x-y
 * plane. Because the count is a float, 2.5 gives three extra rays (i = 0, 1, 2). The first hit
 * wins; on a total miss, hitInfo is reset.
 */
using UnityEngine;

namespace Prinelix
{
	public class ScatterCastProjectileCollisionDetection : ProjectileCollisionDetectionBase
	{
		[SerializeField]
		private float _radius;
		[SerializeField]
		private float _numberOfRays;

		public override bool CheckCollisions(Ray ray, out RaycastHit hitInfo, float distance, int layermask)
		{
			if (Physics.Raycast(ray, out hitInfo, distance, layermask))
			{
				return true;
			}

			for (int i = 0; i < _numberOfRays; i++)
			{
				var insideUnitSphere = UnityEngine.Random.insideUnitSphere * _radius;
				insideUnitSphere.z = 0;

				if (Physics.Raycast(new Ray(ray.origin + insideUnitSphere, ray.direction), out hitInfo, distance, layermask))
				{
					return true;
				}
			}

			hitInfo = new RaycastHit();
			return false;
		}
	}
}
