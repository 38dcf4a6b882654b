/*
 * Models an edible item. At Awake the nutrition totals are split into per-serving amounts. Each
 * Use feeds one serving to the owner's statistics, with a vomit chance and a diarrhoea flag worked
 * out from cooking, smoking, poison and spoilage, and then takes one serving away. Spoilage is
 * checked lazily whenever the item is held, named or eaten, by comparing game days since
 * TimePicked with DAYS_TO_SPOIL while no cooking or smoking is in progress. Attaching disables
 * physics and dragging; storing, detaching or being hit while attached releases the item and
 * restarts its spoil clock. Destroy hands over to Splitting when that component is present, and
 * Save/Load round-trip servings, attachment, spoilage, provenance and the cooking and smoking
 * state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;

using Prinelix.Serialization.Json;
using Prinelix.Utilities;
using Prinelix.Utilities.Reflection;

using Renmelia;

namespace Prinelix
{
	public class InteractiveObject_FOOD : InteractiveObject, ISmokable, IAttachable, ISplittable
	{
		/// <summary>
		/// Days since TimePicked after which CheckSpoiled spoils the item.
		/// </summary>
		protected const float DAYS_TO_SPOIL = 1.0f;

		/// <summary>
		/// On load, an item that is already spoiled and older than this many days is queued for
		/// destruction once level loading ends.
		/// </summary>
		protected const float DAYS_TO_DESTROY = 3.0f;

		[SerializeField]
		bool _destroyOnEmptyServings = true;

		[SerializeField]
		int _calories;
		public int Calories
		{
			get { return _calories; }
			set { _calories = value; }
		}
		[SerializeField]
		int _fibres;
		public int Fibres { get { return _fibres; } }
		[SerializeField]
		int _fats;
		public int Fats { get { return _fats; } }
		[SerializeField]
		int _proteins;
		public int Proteins { get { return _proteins; } }
		[SerializeField]
		int _hydration;
		public int Hydration
		{
			get { return _hydration; }
			set { _hydration = value; }
		}
		[SerializeField]
		int _servings;
		public int Servings
		{
			get { return _servings; }
			set { _servings = value; }
		}

		/// <summary>
		/// Recomputed in Awake by integer division when both totals are positive, e.g. 250 calories
		/// over 3 servings gives 83, and the remainder is dropped; otherwise the serialized value
		/// is kept.
		/// </summary>
		[SerializeField]
		int _caloriesPerServe;
		[SerializeField]
		int _fibresPerServe;
		[SerializeField]
		int _fatPerServe;
		[SerializeField]
		int _proteinPerServe;
		[SerializeField]
		int _hydrationPerServe;
		public int HydrationPerServe { get { return _hydrationPerServe; } }

		[SerializeField]
		bool _startWithEmptyServings;

		[SerializeField]
		float _vomitChance;

		[SerializeField]
		DiarrhoeaType _diarrhoeaType;

		[SerializeField]
		bool _isPoisonous;

		[Header("ATTACHING")]
		[SerializeField]
		bool _isAttached;
		public bool IsAttached
		{
			get { return _isAttached; }
			protected set { _isAttached = value; }
		}
		[SerializeField]
		bool _canAttach;
		public bool CanAttach
		{
			get { return _canAttach; }
			set { _canAttach = value; }
		}
		[SerializeField]
		StaticAttachingAnchor _attachingAnchor;
		public IAttachingAnchor AttachingAnchor { get { return _attachingAnchor; } }
		public event AttachableEventHandler<IAttachable> DetachedEvent;

		[PREFAB_PROCESSOR_GetComponent]
		[SerializeField]
		Cooking _cooking;
		public Cooking Cooking { get { return _cooking; } }

		[PREFAB_PROCESSOR_GetComponent]
		[SerializeField]
		Smoking _smoking;
		public Smoking Smoking { get { return _smoking; } }

		[PREFAB_PROCESSOR_GetComponent]
		[SerializeField]
		Splitting _splitting;
		Splitting ISplittable.Splitting { get { return _splitting; } }

		[SerializeField]
		bool _spoiled;
		public bool Spoiled { get { return _spoiled; } }

		[SerializeField]
		bool _spoilable;
		public bool Spoilable
		{
			get { return _spoilable; }
			set { _spoilable = value; }
		}

		/// <summary>
		/// Captured in Awake before _startWithEmptyServings can zero the count; it serves as the
		/// denominator and range for the health display.
		/// </summary>
		public int OriginalServings { get; private set; }

		public DateTime TimePicked { get; set; }

		[SerializeField]
		MeatProvenance _provenance = MeatProvenance.Other;
		public MeatProvenance Provenance
		{
			get { return _provenance; }
			set
			{
				_provenance = value;
				// Any value other than Other rebuilds the display name from three description
				// attributes joined with spaces; Trim removes the stray edge space when the first
				// or last part is empty.
				if (_provenance != MeatProvenance.Other)
				{
					string itemDescriptor = CraftingType.AttributeType.GetAttribute<DescriptionAttribute>().Text;
					string provenanceDescriptor = Provenance.GetAttribute<DescriptionAttribute>().Text;
					string itemName = CraftingType.InteractiveType.GetAttribute<DescriptionAttribute>().Text;
					string newDisplayName = (itemDescriptor + " " + provenanceDescriptor + " " + itemName).Trim();
					SetNewDisplayName(newDisplayName);
				}
			}
		}

		[SerializeField]
		UnityEvent _onStored;
		public UnityEvent OnStored { get { return _onStored; } }

		[HideInInspector]
		public BaseActionUnityEvent Severed;

		protected bool _formatted;

		protected virtual void OnDetached(IAttachable sender)
		{
			// Listeners fire once and are then cleared, so a subscription lasts for a single
			// detach only.
			DetachedEvent?.Invoke(sender);
			DetachedEvent = null;
		}

		protected override void Awake()
		{
			base.Awake();

			OriginalServings = _servings;

			// Skipped when either value is zero, which also avoids a division by zero.
			if (_calories > 0 && _servings > 0)
			{
				_caloriesPerServe = _calories / _servings;
			}

			if (_hydration > 0 && _servings > 0)
			{
				_hydrationPerServe = _hydration / _servings;
			}

			if (_startWithEmptyServings)
			{
				_servings = 0;
			}

			// The spoil clock starts at spawn; Load, Detach and Kill overwrite it later.
			TimePicked = GameTime.Now;
		}

		void Selecting_Selected(IPlayer player)
		{
			CheckDisplayName();
		}

		public override void Hold(bool holding)
		{
			if (holding)
			{
				CheckSpoiled();
			}

			base.Hold(holding);
		}

		public override bool Interact(IPlayer player)
		{
			// Only an attached item responds to interaction, and only when the player's holder
			// accepts the pickup; otherwise the result is false.
			if (_isAttached && player.Holder.Pickup(this, true))
			{
				return true;
			}

			return false;
		}

		void CheckDisplayName()
		{
			// Spoilage is updated first. An empty item that is destroyed on empty, or cannot be
			// used, keeps whatever prefixes it already has.
			CheckSpoiled();

			if (Servings > 0)
			{
				DisplayNamePrefixes.Remove("ITEM_DISPLAY_NAME_PREFIX_EMPTY");
			}
			else if (!_destroyOnEmptyServings && CanUse)
			{
				DisplayNamePrefixes.AddOrIgnore("ITEM_DISPLAY_NAME_PREFIX_EMPTY", -2);
			}
		}

		protected void CheckSpoiled()
		{
			if (_spoilable && !_spoiled)
			{
				// Spoilage pauses while an existing cooking or smoking component is in progress.
				// The strict comparison means exactly one elapsed day is not yet spoiled.
				if (_cooking && _cooking.IsBeingCooked)
				{
					return;
				}
				if (_smoking && _smoking.IsBeingSmoked)
				{
					return;
				}

				if (GameTime.GetDaysSince(TimePicked) > DAYS_TO_SPOIL)
				{
					Spoil();
				}
			}
		}

		public void Spoil()
		{
			// The side effects run only once: the prefixes are reset to just the spoiled one,
			// cooking is spoiled and a particle is spawned. Later calls only keep _spoiled true.
			if (!_spoiled)
			{
				DisplayNamePrefixes.Clear();
				DisplayNamePrefixes.AddOrIgnore("ITEM_DISPLAY_NAME_PREFIX_SPOILED", 0);
				if (_cooking != null)
				{
					_cooking.SpoilManual();
				}
				ParticleManager.CreateParticle(Singleton<ParticleManager>.Instance.PARTICLE_FOOD_SPOIL, transform);
			}
			_spoiled = true;
		}

		public override bool ValidatePrimary(IBase obj)
		{
			// Aloe is valid only while the owner has Sunburn, whose exposure is reset here during
			// validation. Other food needs at least one serving and an owner who can eat.
			if (CraftingType.InteractiveType == InteractiveType.MEDICAL_ALOE)
			{
				Sunburn sunburn = Owner.Statistics.GetPlayerEffect<Sunburn>();
				if (sunburn != null)
				{
					sunburn.ResetExposure();
					return base.ValidatePrimary(obj);
				}
			}
			else if (_servings > 0 && Owner.Statistics.CanEat)
			{
				return base.ValidatePrimary(obj);
			}
			return false;
		}

		public override void Use()
		{
			if (Owner.IsNullOrDestroyed())
			{
				return;
			}

			if (_servings > 0)
			{
				CheckSpoiled();

				// Precedence: the base chance is overwritten by cooking progress when a Cooking
				// component exists, zeroed if the item is smoked, then forced to 100 for poisonous
				// or spoiled food, so a smoked and spoiled item gives 100.
				float vomitChance = _vomitChance;
				if (_cooking != null)
				{
					vomitChance = Cooking.GetCookingProgress();

				}
				if (_smoking != null)
				{
					if (_smoking.IsSmoked)
					{
						vomitChance = 0f;
					}
				}
				if (_isPoisonous || _spoiled)
				{
					vomitChance = 100f;
				}

				if (_isPoisonous)
				{
					Owner.Statistics.ApplyStatusEffect(StatusEffect.POISON);
				}

				bool diarrhoeaChance = false;

				if (_diarrhoeaType != DiarrhoeaType.None)
				{
					// Only the Raw type can cause diarrhoea, and only when there is no Cooking
					// component or the food is not cooked.
					diarrhoeaChance = _diarrhoeaType == DiarrhoeaType.Raw && (Cooking == null || !Cooking.IsCooked);
				}

				// Calories and hydration are passed per serving, while fibres, fats and proteins
				// are passed as stored totals; each value is clamped to at least zero.
				Owner.Statistics.Eat(CraftingType.InteractiveType, Provenance, Mathf.Max(0, _caloriesPerServe), Mathf.Max(0, _fibres), Mathf.Max(0, _fats), Mathf.Max(0, _proteins), Mathf.Max(0, _hydrationPerServe), vomitChance, diarrhoeaChance);

				base.Use();

				_servings--;

				// The item is destroyed only when servings land exactly on zero and
				// destroy-on-empty is set; otherwise it stays as an empty item.
				if (_servings == 0 && _destroyOnEmptyServings)
				{
					Owner.Holder.ReleaseAndDestroy(this);
				}
			}
		}

		public virtual void Kill()
		{
			// Only restarts the spoil clock from the current game time.
			TimePicked = GameTime.Now;
		}

		public override bool Store()
		{
			// Detaching first fires DetachedEvent and Severed and restarts the spoil clock, then
			// the stored event runs.
			Detach();
			OnStored?.Invoke();
			return base.Store();
		}

		public virtual void Attach(IAttachingAnchor anchor)
		{
			// The anchor argument is not used, and a repeated call does nothing. Physics stays off
			// until DetachFromImpact turns it back on.
			if (!_isAttached)
			{
				_isAttached = true;
				DisablePhysics();
				CanDrag = false;
			}
		}

		public virtual void Detach()
		{
			if (_isAttached)
			{
				// The order is: detach listeners run and are cleared, Severed receives freshly
				// populated action data, then dragging is restored and the clock restarts. Physics
				// is not re-enabled here.
				_isAttached = false;
				OnDetached(this);

				BaseActionUtilities.Populate(ActionEventData, this);
				Severed?.Invoke(this, ActionEventData);

				CanDrag = true;
				TimePicked = GameTime.Now;
			}
		}

		public void DetachFromImpact()
		{
			Detach();
			EnablePhysics();
		}

		public override void Damage(float damage, IBase damager)
		{
			// A hit on an attached item only knocks it loose with physics on; that hit deals no
			// damage.
			if (_isAttached)
			{
				DetachFromImpact();
				return;
			}

			base.Damage(damage, damager);
		}

		public override void Destroy()
		{
			transform.CheckForProjectilesInChildren();

			if (_splitting != null)
			{
				// A successful split schedules this object's removal itself, so base.Destroy is
				// skipped. Split returns false in Force mode or after a split has already
				// happened.
				if (_splitting.Split())
				{
					return;
				}
			}

			base.Destroy();
		}

		public override void OnDestroy()
		{
			DetachedEvent = null;
			base.OnDestroy();
		}

		public override string GetDisplayName()
		{
			CheckDisplayName();
			return base.GetDisplayName();
		}

		public override string GetHealthTerm()
		{
			if (!CanUse) { return string.Empty; }

			return "ITEM_DISPLAY_HEALTH_SERVINGS_LABEL";
		}

		public override float GetHealthUnits()
		{
			// Remaining servings over original servings, clamped to 0..1, e.g. 1 of 4 gives 0.25.
			// Zero servings return 0 directly, which avoids 0/0 when OriginalServings is also
			// zero.
			return (_servings == 0) ? 0.0f : Mathf.Clamp01(_servings / (float)OriginalServings);
		}

		public override float GetHealthRange()
		{
			return OriginalServings;
		}

		public override JObject Save()
		{
			JObject result = base.Save();
			// These keys must match the ones Load reads.
			result.AddField("servings", JSerializer.Serialize(_servings));
			result.AddField("isAttached", JSerializer.Serialize(_isAttached));
			result.AddField("TimePicked", JSerializer.Serialize(TimePicked));
			result.AddField("Spoilable", JSerializer.Serialize(_spoilable));
			result.AddField("Spoiled", JSerializer.Serialize(_spoiled));
			result.AddField("Provenance", JSerializer.Serialize(Provenance));
			if (_cooking != null)
			{
				JObject cookingData = _cooking.Save();
				result.AddField("Cooking", cookingData);
			}
			if (_smoking != null)
			{
				JObject smokingData = _smoking.Save();
				result.AddField("Smoking", smokingData);
			}
			return result;
		}

		public override void Load(JObject data)
		{
			// Attachment, Spoilable and TimePicked are restored before CheckSpoiled, so the
			// elapsed-time test uses the saved pick time. base.Load runs afterwards, and servings
			// are read after it.
			if (data.GetField("isAttached").GetValue<bool>())
			{
				Attach(new StaticAttachingAnchor(transform.position, transform.rotation));
			}
			JObject spoilableField = data.GetField("Spoilable");
			_spoilable = spoilableField.GetValue<bool>();
			JObject timePickedField = data.GetField("TimePicked");
			TimePicked = JSerializer.Deserialize<DateTime>(timePickedField);
			CheckSpoiled();
			if (_spoiled && GameTime.GetDaysSince(TimePicked) > DAYS_TO_DESTROY)
			{
				((ICollection<Action>)LevelLoader.CurrentLoader.PostLoading).Add(delegate
				{
					if (!IsPickedUp)
					{
						MultiplayerMng.Destroy(this, DestroyDelay.LATE);
					}
				});
			}
			base.Load(data);
			JObject servingsField = data.GetField("servings");
			int value = servingsField.GetValue<int>();
			_servings = value;
			// The saved flag reapplies Spoil even when the clock alone would not, restoring the
			// prefix and the particle.
			if (data.GetField("Spoiled").GetValue<bool>())
			{
				Spoil();
			}
			JObject provenanceData = data.GetField("Provenance");
			// Provenance may be absent from the data; setting it through the property also
			// rebuilds the display name.
			if (provenanceData != null)
			{
				Provenance = JSerializer.Deserialize<MeatProvenance>(provenanceData);
			}
			// Green coconuts are made usable with one serving on every load, whatever was saved.
			if (CraftingType.InteractiveType == InteractiveType.FOOD_COCONUT_GREEN)
			{
				CanUse = true;
				_servings = 1;
			}
			// Sub-state is loaded only when the component exists, matching how Save wrote it.
			if (_cooking != null)
			{
				JObject cookingData = data.GetField("Cooking");
				_cooking.Load(cookingData);
			}
			if (_smoking != null)
			{
				JObject smokingData = data.GetField("Smoking");
				_smoking.Load(smokingData);
			}
		}

		enum DiarrhoeaType
		{
			None,
			Raw
		}
	}
}
