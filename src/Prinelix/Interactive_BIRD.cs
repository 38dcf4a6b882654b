/*
 * A huntable bird that flies with a FlockChild while alive and becomes a draggable, pickupable
 * body once killed. Damage goes through the hunting experience and multiplier helpers, but only
 * while the bird still has its FlockChild. Save and Load carry the alive flag and skinnable data,
 * and loading a dead bird applies the same state changes as Kill.
 */
using Renmelia;
using UnityEngine;
using UnityEngine.Serialization;

namespace Prinelix {
    using Events;
	using Serialization.Json;
	using Prinelix.Obfuscated.Users;

	public class Interactive_BIRD : InteractiveObject, ISkinnable {

		[Header("SKINNING")]
		[SerializeField] SkinningRewardType _meatType;
		public SkinningRewardType MeatType { get { return _meatType; } }

		[SerializeField] SkillType _skillRequired;
		public SkillType SkillRequired { get { return _skillRequired; } }

		[SerializeField] bool _canSkin = false;
		public bool CanSkin { get { return !_isAlive; } set { } }

		[SerializeField] int _quantity = default;
		public int Quantity { get { return _quantity; } }
		[SerializeField] int _leatherQuantity = default;
		public int LeatherQuantity { get { return _leatherQuantity; } set { _leatherQuantity = value; } }

		[FormerlySerializedAs("_onSkinned")]
		[SerializeField]
		InteracterUnityEvent _skinned;

		public int Skinned { get; set; }
		public int FailedAttempts { get; set; }
		public bool Disintegrating { get; set; }

		bool _isAlive = true;
		public bool IsAlive { get { return _isAlive; } }

		public InteracterUnityEvent OnSkinned { get { return _skinned; } }

		[PREFAB_PROCESSOR_GetComponentAttribute] [SerializeField] FlockChild _flockChild = default;
		[SerializeField] new Collider _interactiveCollider = default;
		[PREFAB_PROCESSOR_GetComponentInChildren] [SerializeField] Animation _animation = default;

		/// <summary>
		/// Damage is passed by ref, so the hunting multipliers can change it before the base class
		/// applies it; a bird whose FlockChild has been cleared takes no damage.
		/// </summary>
		public override void Damage(float damage, IBase damager) {
			if (_flockChild != null) {

				var iPickupable = damager as IPickupable;
				BaseUtilities.DoPlayerDamageExperience_Hunting(iPickupable);
				BaseUtilities.DoPlayerDamageMultipliers_Hunting(ref damage, iPickupable);

				base.Damage(damage, damager);
			}
		}

		/// <summary>
		/// The first Destroy on a live bird only kills it, crediting the last player who damaged
		/// it; a later call destroys it.
		/// </summary>
		public override void Destroy() {
			if (IsAlive) {
				Kill(LastPlayerIdToDamageThis);
			}
			else {
				base.Destroy();
			}
		}

		/// <summary>
		/// The alive check keeps experience and stats from being granted twice. A killerId of -1
		/// skips the rewards.
		/// </summary>
		public void Kill(int killerId = -1) {
			if (!_isAlive) {
				return;
			}
			_isAlive = false;

			if (killerId != -1) {
				EventManager.RaiseEvent(new ExperienceEvent(killerId, PlayerSkills.Skills.HUNTING, PlayerSkills.ExpSource.SMALL_KILL));
				EventManager.RaiseEvent(new AddStatsEvent(killerId, new Stats() { AnimalsKilled = 1 }));
			}

			_flockChild?.Kill();
			_flockChild = null;

			IsDamageable = false;
			IsKinematic = false;
			IsDraggable = true;
			CanPickUp = true;
			_interactiveCollider.enabled = true;

			transform.parent = null;
			TransformParent = Singleton<StrandedWorld>.Instance.SaveDynamicContainer;
			Parent();
		}

		/// <summary>
		/// Ignores the requested value and always keeps transform sync enabled.
		/// </summary>
		protected override void SetTransformSyncInternal(bool enabled) {
			base.SetTransformSyncInternal(true);
		}

		public override JObject Save() {
			var data = base.Save();
			data.AddField("IsAlive", _isAlive);
			var skinnable = this.SaveSkinnable();
			data.AddField("Skinnable", skinnable);
			return data;
		}

		public override void Load(JObject data) {
			base.Load(data);

			// The alive flag is read only when the saved data yields this field; otherwise the
			// default stays.
			var isAlive = data.GetField("IsAlive");
			if (isAlive) {
				_isAlive = isAlive.GetValue<bool>();
			}
			// Repeats the flag changes from Kill without raising its events.
			if (!_isAlive) {
				_flockChild.enabled = false;
				_flockChild = null;

				IsDamageable = false;
				IsKinematic = false;
				IsDraggable = true;
				CanPickUp = true;
				_interactiveCollider.enabled = true;
			}

			var skinnable = data.GetField("Skinnable");
			if (skinnable != null) {
				this.LoadSkinnable(skinnable);
			}
		}

		GameObject IBase.gameObject {
			get {
				return base.gameObject;
			}
		}
	}
}
