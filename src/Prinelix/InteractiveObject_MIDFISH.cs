/*
 * Makes a mid-sized fish that plays a hit animation and applies hunting experience and multipliers
 * on damage. On destruction it credits a small kill to the last player to damage it and leaves a
 * ragdoll copy in its place.
 */
using Renmelia;
using Prinelix.Events;
using UnityEngine;

namespace Prinelix
{
	public class InteractiveObject_MIDFISH : InteractiveObject
	{
		[SerializeField]
		private InteractiveObject _ragdollPrefab;
		[SerializeField]
		private Animation _animation;

		public override void Destroy()
		{
			EventManager.RaiseEvent(new ExperienceEvent(LastPlayerIdToDamageThis, PlayerSkills.Skills.HUNTING, PlayerSkills.ExpSource.SMALL_KILL));
			CreateRagdoll();
			base.Destroy();
		}

		protected virtual void CreateRagdoll()
		{
			var ragdoll = Instantiate(_ragdollPrefab);
			ragdoll.transform.position = transform.position;
			// Copies the pose and any stuck projectiles so that the ragdoll matches the fish at
			// death.
			this.CopyTransformsTo(ragdoll);
			this.CopyProjectilesTo(ragdoll);
		}
		public override void Damage(float damage, IBase damager)
		{
			// The cross-fade runs only when the clip exists, so fish without it still take damage.
			if(_animation && _animation["TakeDamage"])
			{
				_animation.CrossFade("TakeDamage", 0.1f);
			}
			IPickupable damagee = damager as IPickupable;
			BaseUtilities.DoPlayerDamageExperience_Hunting( damagee );
			BaseUtilities.DoPlayerDamageMultipliers_Hunting(ref damage, damagee);

			base.Damage( damage, damager );
		}
	}
}
