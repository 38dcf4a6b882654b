/*
 * Sweeps a sphere of _radius, shortening the distance by the radius so the sphere's front reaches
 * the same point a ray would: a distance of 1.2 with radius 0.2 sweeps the center 1.0.
 */
using UnityEngine;

namespace Prinelix
{
	public class SphereCastProjectileCollisionDetection : ProjectileCollisionDetectionBase
	{
		[SerializeField]
		private float _radius;
		public override bool CheckCollisions(Ray ray, out RaycastHit hitInfo, float distance, int layermask)
		{
			return Physics.SphereCast(ray, _radius, out hitInfo, distance - _radius, layermask);
		}
	}
}
