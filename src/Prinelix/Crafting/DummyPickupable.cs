using Prinelix.Serialization;
using Prinelix.Serialization.Json;
using Prinelix.Utilities;
using Renmelia;
using System;
using UnityEngine;

namespace Prinelix.Crafting
{
	/// <summary>
	/// Provides a dummy pickupable.
	/// This should be lightweight, no game objects, but just enough data to represent it.
	/// </summary>
	public class DummyPickupable : IPickupable, ISaveablePrefab, IDisposable
	{
		/// <summary>
		/// Copied from the template at construction and returned by the explicit
		/// IDisplayableStorable.GetDescription.
		/// </summary>
		string _description;
		InteractiveObjectClassification _classification;
		#region IPrefab implementation
		public uint PrefabId { get; set; }
		#endregion
		#region IMultiplayerReference implementation
		public MiniGuid ReferenceId { get; set; }
		#endregion
		#region ICraftingMaterial implementation
		public CraftingType CraftingType { get; set; }
		#endregion
		#region IBase implementation
		public GameObject gameObject
		{
			// Returns null rather than throwing. Code that tests gameObject for null, such as
			// PileSlotStorage.Push, can then skip scene handling for this dummy.
			get { return null; } // provide a null game object
		}
		public Transform transform
		{
			get { throw new NotSupportedException(); }
		}
		public Transform TransformParent
		{
			get { throw new NotSupportedException(); }
			set { throw new NotSupportedException(); }
		}
		public string DisplayName { get; private set; }
		public RaycastMode RaycastMode
		{
			get { throw new NotSupportedException(); }
		}
		public bool CanParent
		{
			get { throw new NotSupportedException(); }
			set { throw new NotSupportedException(); }
		}
		public bool IsDamageable
		{
			get { throw new NotSupportedException(); }
		}
		#endregion
		#region IPickupable implementation
		/// <summary>
		/// Always reports true. Setting it is not supported.
		/// </summary>
		public bool CanPickUp
		{
			get { return true; }
			set { throw new NotSupportedException(); }
		}
		/// <summary>
		/// Always reports true, so the dummy counts as already held. Setting it is not supported.
		/// </summary>
		public bool IsPickedUp
		{
			get { return true; }
			set { throw new NotSupportedException(); }
		}
		public Collider[] AllColliders
		{
			get { throw new NotSupportedException(); }
		}
		public Vector3 LocalHoldingPosition
		{
			get { throw new NotSupportedException(); }
		}
		public Vector3 LocalHoldingRotation
		{
			get { throw new NotSupportedException(); }
		}
		public int OwnerId
		{
			get { throw new NotSupportedException(); }
		}
		public int PreviousOwnerId
		{
			get { throw new NotSupportedException(); }
		}
		public event Action<IPickupable> PickedUp;
		public void Damage( float damage, IBase damager )
		{
			throw new NotSupportedException();
		}
		/// <summary>
		/// Does nothing, because there is no scene object to remove.
		/// </summary>
		public void Destroy() { }
		public void Parent()
		{
			throw new NotSupportedException();
		}
		public void SetOwner( IPlayer player )
		{
			throw new NotSupportedException();
		}
		public void Hold( bool holding )
		{
			throw new NotSupportedException();
		}
		public void SetLOD( int level )
		{
			throw new NotSupportedException();
		}
		#endregion
		#region IInteractive implementation
		public AnimationType Idle
		{
			get { throw new NotSupportedException(); }
		}
		public AnimationType Primary
		{
			get { throw new NotSupportedException(); }
		}
		public AnimationType PrimaryOnObject
		{
			get { throw new NotSupportedException(); }
		}
		public bool ValidatePrimary( IBase obj )
		{
			throw new NotSupportedException();
		}
		#endregion
		#region ICraftingDisplayableStorable implementation
		string ICraftingDisplayableStorable.GetHealthTerm()
		{
			return string.Empty;
		}
		/// <summary>
		/// Health units and health range both return 1, so dividing one by the other always gives
		/// 1.
		/// </summary>
		float ICraftingDisplayableStorable.GetHealthUnits()
		{
			return 1f;
		}
		float ICraftingDisplayableStorable.GetHealthRange()
		{
			return 1f;
		}
		InteractiveObjectClassification ICraftingDisplayableStorable.GetClassification()
		{
			return _classification;
		}
		#endregion
		#region IDisplayableStorable implementation
		string IDisplayableStorable.GetDisplayName()
		{
			return DisplayName;
		}
		string IDisplayableStorable.GetDescription()
		{
			return _description;
		}
		#endregion
		#region IStorable implementation
		public bool Store()
		{
			return true;
		}
		public void Release()
		{
		}
		#endregion
		#region ISaveable implementation
		public JObject Save()
		{
			throw new NotSupportedException();
		}
		public void Load( JObject data )
		{
			throw new NotSupportedException();
		}
		#endregion
		/// <summary>
		/// Raised when the proxy object is consumed.
		/// </summary>
		public Action<DummyPickupable> OnConsumed { get; set; }

		#region ISaveablePrefab implementation

		/// <summary>
		/// The dummy is not a valid prefab and not a multiplayer entity, but it reports itself as
		/// owner.
		/// </summary>
		bool ISaveablePrefab.IsValidPrefab
		{
			get { return false; }
		}
		bool ISaveablePrefab.IsMultiplayerEntity
		{
			get { return false; }
		}
		bool ISaveablePrefab.IsOwner
		{
			get { return true; }
		}
		Photon.Bolt.BoltEntity ISaveablePrefab.Entity
		{
			get { throw new NotSupportedException(); }
		}
		Collider[] ISaveablePrefab.AllColliders
		{
			get { throw new NotSupportedException(); }
			set { throw new NotSupportedException(); }
		}
		Rigidbody[] ISaveablePrefab.AllRigidbodies
		{
			get { throw new NotSupportedException(); }
			set { throw new NotSupportedException(); }
		}
		int ISaveablePrefab.GetColliderId( Collider collider )
		{
			throw new NotSupportedException();
		}
		int ISaveablePrefab.GetRigidbodyId( Rigidbody rigidbody )
		{
			throw new NotSupportedException();
		}

		#endregion
		/// <summary>
		/// Resolves the template from the prefab registry and then copies its data through the
		/// IPickupable constructor.
		/// </summary>
		public DummyPickupable( uint prefabId ) : this( GetTemplate( prefabId ) )
		{ }

		/// <summary>
		/// Init using stats from an original object.
		/// </summary>
		public DummyPickupable( IPickupable template )
		{
			PrefabId = template.PrefabId;
			// Each dummy gets a new reference id, so two dummies copied from the same template
			// never share one.
			ReferenceId = MiniGuid.New();
			this.CraftingType = template.CraftingType;
			this.DisplayName = template.DisplayName;
			this._description = template.GetDescription();
			this._classification = template.GetClassification();
		}

		/// <summary>
		/// Forwards this instance to the OnConsumed callback. PileSlotStorage sets that callback to
		/// pop one entry from its pile.
		/// </summary>
		public void Consume()
		{
			this.OnConsumed.Invoke( this );
		}
		/// <summary>
		/// Clears the subscribers of PickedUp and OnConsumed. The dummy holds no other resources.
		/// </summary>
		public void Dispose()
		{
			this.PickedUp = null;
			this.OnConsumed = null;
		}
		public IPickupable GetInstance()
		{
			var target = this as IPickupable;
			// Returns null when the prefab registered under PrefabId does not implement
			// IPickupable. Otherwise it spawns a networked instance under a fresh id and casts the
			// result.
			if( Prefabs.GetPrefab( target.PrefabId ) as IPickupable == null )
			{
				return null;
			}
			return MultiplayerMng.Instantiate<SaveablePrefab>(
							target.PrefabId,
							MiniGuid.New() ) as IPickupable;
		}
		/// <summary>
		/// Looks up the registered prefab and returns its IPickupable component. The constructor
		/// that takes a prefab id uses this as its template.
		/// </summary>
		public static IPickupable GetTemplate( uint prefabId )
		{
			return Prefabs.GetPrefab( prefabId ).GetInterface<IPickupable>();
		}
	}
}
