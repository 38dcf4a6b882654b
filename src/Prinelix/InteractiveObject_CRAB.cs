/*
 * Makes a land crab a huntable, spearable object that turns into a skinnable corpse instead of
 * vanishing. While the crab is alive, damage goes through the hunting experience and multiplier
 * helpers and then the base health logic. When Destroy is called on a live crab, Kill runs
 * instead, and the crab stays in the world as a loose physics body. Kill and Load both switch the
 * object from living crab to corpse, and Save writes the alive flag plus the skinning state so
 * that a reload restores it.
 */
using System;
using Renmelia;
using Prinelix.Utilities;
using Prinelix.Serialization.Json;
using Prinelix.Events;
using Prinelix.Logging;
using Prinelix.Obfuscated.Users;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using Random = UnityEngine.Random;

namespace Prinelix
{
	public class InteractiveObject_CRAB : InteractiveObject_ANIMAL, ISpearable, ISpearedInstance, IKillable, ISkinnable, IDisintegratable
	{
		#region Variables

		[SerializeField]
		[PREFAB_PROCESSOR_GetComponent]
		private LandCrab _crab;
		[SerializeField]
		private Collider _interactiveCollider;
		[Header("SKINNING")]
		[SerializeField]
		private SkinningRewardType _meatType;
		[SerializeField]
		private SkillType _skillRequired;
		[SerializeField]
		private int _quantity;
		[SerializeField]
		private int _leatherQuantity;

		private bool _isAlive = true;
		int _lastPlayerIdToDamageThis = -1;

		[HideInInspector]
		[FormerlySerializedAs("_onKilled")]
		[SerializeField]
		UnityEvent _killed;
		[HideInInspector]
		[FormerlySerializedAs("_onSkinned")]
		[SerializeField]
		InteracterUnityEvent _skinned;

		public SkinningRewardType MeatType
		{
			get { return _meatType; }
		}

		public SkillType SkillRequired
		{
			get { return _skillRequired; }
		}

		#endregion //Variables

		#region ISpearable

		InteractiveType ISpearable.Type => CraftingType.InteractiveType;

		bool ISpearable.CanSpear => true;

		bool ISpearable.IsLocalFauna => false;

		bool ISpearable.LocalFaunaCheckHit(Vector3 postion)
		{
			return false;
		}

		void ISpearable.LocalFaunaRelease()
		{

		}

		uint ISpearable.LocalFaunaSpearedInstancePrefabId => 0;

		IPhysical ISpearedInstance.PhysicsObject => this;

		IPickupable ISpearedInstance.PickupableObject => this;

		/// <summary>
		/// Returns this object, so the speared instance is the crab itself; the physics and pickup
		/// views above also point back to it.
		/// </summary>
		ISpearedInstance ISpearable.GetSpearedInstance(Vector3 position)
		{
			return this;
		}

		#endregion //ISpearable

		#region ISkinnable

		/// <summary>
		/// Skinning is possible only once the crab is dead, and the setter ignores writes, so this
		/// value follows _isAlive alone.
		/// </summary>
		public bool CanSkin
		{
			get { return !_isAlive; }
			set { }
		}

		public int Quantity
		{
			get { return _quantity; }
		}

		public int LeatherQuantity
		{
			get { return _leatherQuantity; }
			set { _leatherQuantity = value; }
		}

		public int Skinned { get; set; }
		public int FailedAttempts { get; set; }
		public bool Disintegrating { get; set; }

		public InteracterUnityEvent OnSkinned => _skinned;

		#endregion //ISkinnable

		#region InteractiveObject

		public override void Damage(float damage, IBase damager)
		{
			// Kill clears _crab, and so does Load of a dead crab, so a corpse takes no further
			// damage here.
			if (_crab != null)
			{
				IPickupable damagee = damager as IPickupable;
				if (!damagee.IsNullOrDestroyed())
				{
					BaseUtilities.DoPlayerDamageExperience_Hunting(damagee);
					BaseUtilities.DoPlayerDamageMultipliers_Hunting(ref damage, damagee);
				}
				base.Damage(damage, damager);
			}
		}

		public override void Destroy()
		{
			// The first Destroy on a live crab only kills it, leaving a corpse to pick up and
			// skin; a second Destroy on the corpse reaches the base removal.
			if (_isAlive)
			{
				Kill(LastPlayerIdToDamageThis);
			}
			else
			{
				base.Destroy();
			}
		}

		public void Kill(int killerId = -1)
		{
			// This guard makes repeated calls harmless, so events and rewards fire only once per
			// crab.
			if (!_isAlive)
			{
				return;
			}

			_isAlive = false;

			// A killerId of -1 means no known killer, so no hunting experience or kill stat is
			// credited.
			if (killerId != -1)
			{
				EventManager.RaiseEvent(new ExperienceEvent(killerId, PlayerSkills.Skills.HUNTING, PlayerSkills.ExpSource.SMALL_KILL));
				EventManager.RaiseEvent(new AddStatsEvent(killerId, new Stats { AnimalsKilled = 1 }));
			}

			// From here the body becomes a loose physics object: it takes no damage, is not
			// kinematic, and can be dragged and picked up, with its interaction collider on and no
			// parent.
			_crab?.Kill();
			_crab = null;
			IsDamageable = false;

			IsKinematic = false;

			IsDraggable = true;

			CanPickUp = true;


			_interactiveCollider.enabled = true;
			transform.parent = null;
			TransformParent = null;
			Parent();
			_killed?.Invoke();
		}

		public override JObject Save()
		{
			JObject data = base.Save();
			data.AddField("IsAlive", _isAlive);
			JObject skinnable = this.SaveSkinnable();
			data.AddField("Skinnable", skinnable);
			return data;
		}

		public override void Load(JObject data)
		{
			base.Load(data);
			JObject field = data.GetField("IsAlive");
			if (field)
			{
				_isAlive = field.GetValue<bool>();
			}


			// This repeats Kill's switch to a corpse without raising events or unparenting, so
			// loading a dead crab credits no experience a second time.
			if(!_isAlive)
			{
				_crab?.Kill();
				_crab = null;
				IsDamageable = false;

				IsKinematic = false;
				IsDraggable = true;

				CanPickUp = true;


				_interactiveCollider.enabled = true;
			}

			JObject jSkinnable = data.GetField("Skinnable");
			if (jSkinnable != null)
			{
				this.LoadSkinnable(jSkinnable);
			}
		}

		#endregion //InteractiveObject

		#region IKillable

		bool IKillable.IsAlive => _isAlive;

		#endregion //IKillable
	}

}
