/*
 * A spearable, killable fish pickup that acts as its own speared instance and reports no
 * local-fauna behaviour. Kill works only once; when a killer id is given, it raises a hunting
 * experience event and a one-fish statistic for that player.
 */
using UnityEngine;
using static Prinelix.PlayerSkills;
using Prinelix.Events;
using Prinelix.Obfuscated.Users;

namespace Prinelix
{
	public class Interactive_FISH : Interactive_SKINNABLE, ISpearable, ISpearedInstance, IKillable
	{
		[Header("SPEARING")] 
		[SerializeField] private bool _canSpear = true;

		private bool _isAlive = true;
        bool IKillable.IsAlive => _isAlive;

		public void Kill(int killerId = -1)
		{
			// A fish already dead grants nothing on a repeated Kill.
			if (_isAlive == false)
				return;

			_isAlive = false;
			
			 // A killerId of -1 kills without crediting anyone.
			 if (killerId != -1)
			 {
				 EventManager.RaiseEvent(new ExperienceEvent(killerId, PlayerSkills.Skills.HUNTING, ExpSource.SMALL_KILL));
				 
				 EventManager.RaiseEvent(new AddStatsEvent(killerId, new Stats
				 {
					 FishFished = 1
				 }));
			 }
		}

		#region ISpearableImplementation

		InteractiveType ISpearable.Type => CraftingType.InteractiveType;
		bool ISpearable.CanSpear => _canSpear;
		ISpearedInstance ISpearable.GetSpearedInstance(Vector3 position)
		{
			// The same object serves as the speared instance for any hit position.
			return this;
		}

		IPhysical ISpearedInstance.PhysicsObject => this;
		IPickupable ISpearedInstance.PickupableObject => this;

		bool ISpearable.IsLocalFauna => false;
		bool ISpearable.LocalFaunaCheckHit(Vector3 postion)
		{
			return false;
		}

		void ISpearable.LocalFaunaRelease()
		{
		}

		uint ISpearable.LocalFaunaSpearedInstancePrefabId => 0;

		#endregion

		public override void EnablePhysics()
		{
			base.EnablePhysics();
		}

		public override void DisablePhysics()
		{
			base.DisablePhysics();
		}

		public override void Load(Serialization.Json.JObject data)
		{
			base.Load(data);
			// Every fish restored from save data is treated as already dead, so it can't be killed
			// for credit again.
			_isAlive = false;
		}
	}
}
