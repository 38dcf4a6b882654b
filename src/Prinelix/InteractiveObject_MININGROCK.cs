/*
 * Makes a minable rock whose model switches through a series of stage objects as health falls,
 * spawning a resource and optional debris each time a hit moves it past a stage. PickMine applies
 * harvesting multipliers, lowers health through the base logic and then calls CheckHealth. Awake
 * and Load call CheckHealth without a hit, so the right stage shows but no rewards are given.
 * Hiding the last stage destroys the game object.
 */
using Prinelix.Serialization.Json;
using Renmelia;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;

namespace Prinelix
{
	/// <summary>
	/// This class handles stages and harvesting of rock and iron ore.
	/// </summary>
	public class InteractiveObject_MININGROCK : InteractiveObject
	{
		[SerializeField]
		private GameObject _spawnPrefab;

		/// <summary>
		/// When comparing to health for switching stages. Do stages where i = 0 should be only displaying when health is 100%
		/// </summary>
		[SerializeField]
		private RockStage[] _STAGES;

		[SerializeField]
		private GameObject _mineGib;

		[SerializeField]
		private bool _requirePick = false;

		[HideInInspector]
		public BaseActionUnityEvent Harvested;

		public bool RequirePick
		{
			get { return _requirePick; }
		}

		#region MonoBehaviour implementation

		protected override void Awake()
		{
			base.Awake();
			CheckHealth(false);
		}

		public override void Damage( float damage, IBase damager )
		{
			// When a pick is required, plain damage is ignored, and only a direct PickMine call
			// lowers health.
			if (_requirePick == true)
			{
				return;
			}

			PickMine( damage, damager );
		}

		#endregion //MonoBehaviour implementation

		#region InteractiveObject implementation

		public void PickMine(float damage, IBase damager)
		{
			IPickupable damagee = damager as IPickupable;
			if (!damagee.IsNullOrDestroyed())
			{
				BaseUtilities.DoPlayerDamageMultipliers_Harvesting(ref damage, damagee);
			}

			base.Damage(damage, damager);
			CheckHealth(true);
		}

		public virtual void CheckHealth(bool hit = false)
		{
			if (_STAGES == null || _STAGES.Length == 0)
			{
				return;
			}

			HealthPoints = Mathf.Min(HealthPoints, OriginalHealthPoints);
			// Example with 4 stages and 100 original health: at 60 health, 0.6 / 0.25 = 2.4 rounds
			// up to 3, giving stage 4 - 3 = 1. Full health gives stage 0, and 0 health gives stage
			// 4, so no stage object stays active.
			int stage = Mathf.CeilToInt(HealthPoints / OriginalHealthPoints / (1f / _STAGES.Length));
			stage = _STAGES.Length - Mathf.Max(0, Mathf.Min(stage, _STAGES.Length));

			int oldStage = -1;
			for (int i = 0; i < _STAGES.Length; i++)
			{
				RockStage rock = _STAGES[i];

				// oldStage ends as a stage that was showing and is now hidden, and it stays -1
				// when the shown stage did not change.
				bool active = i == stage;

				if (!active && rock.obj.activeSelf)
				{
					oldStage = i;
				}

				rock.obj.SetActive(active);
			}

			if (oldStage >= 0 && hit)
			{
				// Each passed stage grants experience for an equal share of the original health.
				BaseUtilities.DoPlayerDamageExperience_Harvesting(OriginalHealthPoints / _STAGES.Length, LastPlayerIdToDamageThis);
				HarvestResource(_STAGES[oldStage].trans);

				// Hiding the last stage object ends the rock, which is then removed.
				if (oldStage == _STAGES.Length - 1)
				{
					Destroy(gameObject);
				}
			}
		}

		private void HarvestResource(Transform pos)
		{
			if (Game.Mode.IsMaster())
			{
				MultiplayerMng.Instantiate<SaveablePrefab>(_spawnPrefab.GetComponent<ISaveablePrefab>().PrefabId,
					pos.position,
					pos.rotation,
					MiniGuid.New());
			}

			if (_mineGib != null)
			{
				Instantiate(_mineGib, pos.position, pos.rotation);
			}

			BaseActionUtilities.Populate(ActionEventData, this);
			Harvested?.Invoke(this, ActionEventData);
		}

		public override void Load(JObject data)
		{
			base.Load(data);
			CheckHealth(false);
		}

		#endregion //InteractiveObject implementation

		[System.Serializable]
		public class RockStage
		{
			public GameObject obj;
			public Transform trans;
		}
	}
}
