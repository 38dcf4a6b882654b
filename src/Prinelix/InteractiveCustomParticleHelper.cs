/*
 * Spawns the configured particle prefab, either attached to this transform or once at its current
 * position with a default Vector3 as the third argument, depending on _followTransform.
 */
using UnityEngine;
namespace Prinelix
{
	public class InteractiveCustomParticleHelper : MonoBehaviour
	{
		[SerializeField]
		private GameObject _particle;

		[SerializeField]
		private bool _followTransform;

		public virtual void PlayCustomParticle()
		{
			if (_followTransform)
			{
				ParticleManager.CreateParticle(_particle, base.transform);
			}
			else
			{
				ParticleManager.CreateParticle(_particle, base.transform.position, default(Vector3));
			}
		}
	}
}
