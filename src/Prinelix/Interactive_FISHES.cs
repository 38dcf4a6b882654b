/*
 * Makes a fish group selectable, spearable and damageable: damage reduces health points, and once
 * they run out a killed fish object is spawned with the projectiles stuck in this object attached
 * to it, and the group is caught. A non-master posts ReplicateCreateKilledFishOnMaster; the master
 * spawns and kills the fish, attaches projectiles, and in multiplayer broadcasts
 * ReplicateKillFishAndAttachProjectiles so peers do the same. Health is restored when the group
 * raises Freed.
 */
using Prinelix.Crafting;
using Prinelix.Serialization.Json;
using Prinelix.Utilities;
using Renmelia;
using UnityEngine;

namespace Prinelix
{
	public class Interactive_FISHES : MonoBehaviour, IBase, IHasCraftingType, ISelectable, ISpearable
	{
		[SerializeField, Prinelix.Language.LocalizationTermDropdown, Prinelix.Language.LocalizationTermPreview]
		private string _displayName;

		[PREFAB_PROCESSOR_GetComponent]
		[SerializeField]
		private Selecting _selecting;

		[SerializeField]
		private RaycastMode _raycastMode;

		[Tooltip("Health points used for spearing and shooting damage. 0=insta-kill")]
		[SerializeField]
		private float _healthPoints;
		/// <summary>
		/// Saved in Awake and restored when the group is freed.
		/// </summary>
		private float _originalHealthPoints;

		[SerializeField]
		private FishBase _fishes;

		/// <summary>
		/// Stays -1 until a damager that is a pickupable reports a previous owner.
		/// </summary>
		private int _lastPlayerIdToDamageThis = -1;

		public Transform TransformParent { get; set; }
		public bool CanParent { get; set; }
		/// <summary>
		/// With zero health the object is not damageable; per the tooltip, zero means a kill on the
		/// first hit.
		/// </summary>
		public bool IsDamageable { get { return _healthPoints > 0; } }
		public string DisplayName { get { return _displayName; } }
		public Selecting Selecting { get { return _selecting; } }
		public RaycastMode RaycastMode { get { return _raycastMode; } }
		public CraftingType CraftingType { get; } = new CraftingType( AttributeType.None, InteractiveType.ANIMALS_FISH );
		InteractiveType ISpearable.Type { get { return CraftingType.InteractiveType; } }
		/// <summary>
		/// Extra-large fish cannot be speared.
		/// </summary>
		bool ISpearable.CanSpear { get { return _fishes.FishingData.FishType != FishSize.ExtraLarge; } }

		bool ISpearable.IsLocalFauna { get { return true; } }
		bool ISpearable.LocalFaunaCheckHit( Vector3 postion ) { return true; }
		void ISpearable.LocalFaunaRelease() { _fishes.Catch(); }
		uint ISpearable.LocalFaunaSpearedInstancePrefabId { get { return _fishes.FishingData.FishPrefab.PrefabId; } }
		ISpearedInstance ISpearable.GetSpearedInstance( Vector3 position ) { return null; }

		private void Awake()
		{
			_fishes.Freed += Fish_Freed;
			_originalHealthPoints = _healthPoints;
		}

		private void Fish_Freed( ICellObject obj )
		{
			_healthPoints = _originalHealthPoints;
		}

		public void Damage( float damage, IBase damager )
		{
			if(!(damager as IPickupable).IsNullOrDestroyed())
			{
				_lastPlayerIdToDamageThis = (damager as IPickupable).PreviousOwnerId;
			}

			BaseUtilities.DoPlayerDamageExperience_Hunting( damager as IPickupable );
			BaseUtilities.DoPlayerDamageMultipliers_Hunting( ref damage, damager as IPickupable );

			// Example: 10 health with 4 damage after multipliers leaves 6 and returns; a later hit
			// of 6 reaches zero and kills.
			_healthPoints -= damage;
			if(_healthPoints > 0)
			{
				return;
			}

			// The killed fish is spawned before Catch is called on the group.
			CreateKilledFishAndAttachProjectilesOnMaster();
			_fishes.Catch();
		}

		public void Damage( DamageUnityEventArgs args )
		{
			Damage( args.Damage, args.Damager );
		}

		public void Destroy()
		{
			PrinelixTeam.Destroy( gameObject );
		}

		private void OnDestroy()
		{
			if(_fishes != null)
			{
				_fishes.Freed -= Fish_Freed;
			}
		}

		public void Parent()
		{

		}

		/// <summary>
		/// Peers kill the replicated fish and attach projectiles, then apply the master's positions
		/// and rotations.
		/// </summary>
		private class ReplicateKillFishAndAttachProjectiles : I_MultiplayerMessage
		{
			[I_Replicate]
			public Interactive_FISH Fish;

			[Replicate]
			public byte PlayerId;

			[Replicate]
			public ProjectileObject[] Projectiles;

			[Replicate]
			public Vector3[] ProjectilePositions;

			[Replicate]
			public Quaternion[] ProjectileRotations;

			public override void OnPeer()
			{
				KillFish( Fish, PlayerId );
				Projectiles.AttachTo( Fish );
				Projectiles.SetPositions( ProjectilePositions, true );
				Projectiles.SetRotation( ProjectileRotations, true );
			}
		}

		/// <summary>
		/// The master applies projectile transforms with the false flag, then spawns the killed
		/// fish.
		/// </summary>
		private class ReplicateCreateKilledFishOnMaster : MultiplayerMessage
		{
			[Replicate]
			public uint PrefabId;

			[Replicate]
			public Vector3 Position;

			[Replicate]
			public Quaternion Rotation;

			[Replicate] 
			public byte PlayerId;

			[Replicate]
			public ProjectileObject[] Projectiles;

			[Replicate]
			public Vector3[] ProjectilePositions;

			[Replicate]
			public Quaternion[] ProjectileRotations;

			public override void OnPeer()
			{
				Projectiles.SetPositions( ProjectilePositions, false );
				Projectiles.SetRotation( ProjectileRotations, false );

				ReplicatedCreateKilledFishAndAttachProjectiles( PrefabId, Position, Rotation, PlayerId, Projectiles );
			}
		}

		private void CreateKilledFishAndAttachProjectilesOnMaster()
		{
			if(Game.Mode.IsMaster())
			{
				ReplicatedCreateKilledFishAndAttachProjectiles( _fishes.FishingData.FishPrefab.PrefabId, transform.position, transform.rotation, (byte)_lastPlayerIdToDamageThis, transform.GetProjectiles() );
			}
			else
			{
				var projectiles = transform.GetProjectiles();
				new ReplicateCreateKilledFishOnMaster()
				{
					PrefabId = _fishes.FishingData.FishPrefab.PrefabId,
					Position = transform.position,
					Rotation = transform.rotation,
					PlayerId = (byte)_lastPlayerIdToDamageThis,
					Projectiles = projectiles,
					ProjectilePositions = projectiles.GetPositions( false ),
					ProjectileRotations = projectiles.GetRotations( false )
				}.Post();
			}
		}

		private static void KillFish( Interactive_FISH fish, byte playerId )
		{
			fish.Parent();
			fish.Kill( playerId );
		}

		private static void ReplicatedCreateKilledFishAndAttachProjectiles( uint prefabId, Vector3 position, Quaternion rotation, byte playerId, ProjectileObject[] projectiles )
		{
			// The spawned fish gets a new id from MiniGuid.New.
			var fish = MultiplayerMng.Instantiate<Interactive_FISH>( prefabId, position, rotation, MiniGuid.New(), null );

			KillFish( fish, playerId );
			projectiles.AttachTo( fish );

			// Peers are told only in multiplayer.
			if(Game.Mode.IsMultiplayer())
			{
				new ReplicateKillFishAndAttachProjectiles()
				{
					Fish = fish,
					PlayerId = playerId,
					Projectiles = projectiles,
					ProjectilePositions = projectiles.GetPositions( true ),
					ProjectileRotations = projectiles.GetRotations( true )
				}.Post();
			}
		}
	}
}
