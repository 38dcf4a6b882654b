/*
 * A placeable storage object that holds pickupable items in a slot storage and can be attached to
 * an anchor. The first time it is opened it may fill itself with fixed or weighted random loot.
 * Opening records a looted stat and replicates the open to every peer. On each peer the open
 * either streams in saved contents, or, on the master only, spawns loot once and marks this in the
 * replicated state. For saved contents, StorageUtilities swaps in a StorageLoader and runs its
 * deferred, post and physical actions in that order. Save and Load persist the contents and a
 * crafted flag, and damage from a held item is refused while items are inside.
 */
using Prinelix.Events;
using Prinelix.Serialization;
using Prinelix.Serialization.Json;
using Prinelix.Utilities;
using Renmelia;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Prinelix.Crafting
{
	/// <summary>
	/// General Interactive that can store Item prefabs.
	/// </summary>
	public class Interactive_STORAGE : ConstructionObject, IAttachable, ISlotStorageProvider<IPickupable>, IMultiplayerState<Photon.Bolt.IInteractive_STORAGEState>
	{
		#region Inspector
		/// <summary>
		/// Shown only while the object has a custom display name.
		/// </summary>
		[SerializeField] GameObject	_label;
		[Header( "ATTACHING" )]
		[SerializeField] bool				_canAttach;
		#endregion
		#region Private members
		bool								_isAttached;
		IAttachingAnchor			_attachedAnchor;
		[SerializeField] StaticAttachingAnchor			_attachingAnchor;
		[SerializeField] SlotStorage	_slotStorage;
		[SerializeField] bool				_spawnItemLoot;
		[SerializeField] GameObject[] _startingLoot;
		[SerializeField] LootSpawn.LootItem[] _itemLoot;
		/// <summary>
		/// Raw storage JSON from the last Load. It is kept until an open actually loads the items,
		/// and Save writes it back unchanged while the slot storage is unmodified.
		/// </summary>
		JObject _storageData;
		/// <summary>
		/// True once the object has been crafted or loaded with a true Crafted field. Crafted
		/// storages never spawn loot.
		/// </summary>
		bool _created;
		#endregion
		#region ISlotStorageProvider implementation
		public ISlotStorage<IPickupable> GetSlotStorage()
		{
			return _slotStorage;
		}
		#endregion
		#region IAttachable implementation
		public bool CanAttach
		{
			get { return _canAttach; }
			set { _canAttach = value; }
		}
		public bool IsAttached
		{
			get { return _isAttached; }
		}
		public event AttachableEventHandler<IAttachable> DetachedEvent;
		/// <summary>
		/// Subscribers are removed after firing, so each handler hears at most one detach.
		/// </summary>
		protected virtual void OnDetached( IAttachable sender )
		{
			DetachedEvent?.Invoke( sender );
			DetachedEvent = null;
		}
		public IAttachingAnchor AttachingAnchor
		{
			get { return _attachingAnchor; }
		}
		#endregion
		protected bool LootSpawned
		{
			get { return MultiplayerState.LootSpawned; }
			// Only the owning entity writes the replicated flag. On other peers the assignment is
			// dropped and the value comes from network state.
			set
			{
				if( entity.IsOwner )
				{
					MultiplayerState.LootSpawned = value;
				}
			}
		}
		#region IMultiplayerState implementation
		public Photon.Bolt.IInteractive_STORAGEState MultiplayerState
		{
			get { return this.GetMultiplayerState<Photon.Bolt.IInteractive_STORAGEState>(); }
		}
		#endregion
		public event Action<Interactive_STORAGE> Opened;
		protected virtual void OnOpened( Interactive_STORAGE storage )
		{
			Opened?.Invoke( this );
		}
		public event Action<string> StorageNameChanged;
		protected virtual void OnStorageNameChanged()
		{
			StorageNameChanged?.Invoke( DisplayName );
		}
		protected bool HasStoredItems
		{
			// Also counts as holding items when loot is still due or saved data is not yet loaded.
			// This lets the damage guard protect unopened containers.
			get
			{
				if( !_created && _spawnItemLoot && !LootSpawned )
				{
					return true; // Spawning loot assumes storage has items
				}

				if( _storageData != null && !_storageData.IsNull() && !_slotStorage.LoadState.IsLoaded() )
				{
					return true; // Storage data is waiting to be loaded
				}

				return _slotStorage.GetStored().Any_NonAlloc();
			}
		}
		protected override void OnDisplayNameChanged()
		{
			base.OnDisplayNameChanged();
			try
			{
				_label.SetActive( HasCustomDisplayName() );
			}
			catch( Exception )
			{
				// Ignore errors prefab setup.
			}
			// Keeps the slot storage name in step with the display name before notifying
			// listeners.
			_slotStorage.Name = DisplayName;
			OnStorageNameChanged();
		}
		protected override void Awake()
		{
			base.Awake();
			_slotStorage.Name = DisplayName;
			// Wiring happens in Awake so the slot storage is named, hooked and registered before
			// any network attach. OnDestroy undoes the registry link.
			_slotStorage.Opened += SlotStorage_Opened;
			_slotStorage.Initialize();
			StorageRegistry.Link( _slotStorage );
		}
		public override void Attached()
		{
			base.Attached();
            // Derives the slot storage id from the entity's packed network id rather than from a
            // random guid.
            _slotStorage.ReferenceId = new MiniGuid( entity.NetworkId.PackedValue );
		}
		public override void Damage( float damage, IBase damager )
		{
			if( HasStoredItems )
			{
				// Only a live pickupable damager is blocked. Any other damager passes through to
				// base.Damage even when items are inside.
				if( damager is IPickupable picker && !picker.IsNullOrDestroyed() )
				{
					var ntfStorage = new Prinelix.UI.LocalizedNotification( new Prinelix.UI.Notification
					{
						Priority = Prinelix.UI.NotificationPriority.Low,
						Duration = 4f,
						PlayerId = picker.PreviousOwnerId
					} );
					ntfStorage.MessageText.SetTerm( "STORAGE_NTF_CANT_DESTROY_ITEMS_INSIDE" );
					ntfStorage.Raise();
					return;
				}
			}
			base.Damage( damage, damager );
		}
		public override void OnDestroy()
		{
			try
			{
				// Wrapped so a failing Detach still lets the cleanup below run.
				Detach();
			}
			catch( Exception e )
			{
				Debug.LogException( e );
			}
			_slotStorage.ClearEventSubscribers();
			StorageNameChanged = null;
			Opened = null;
			DetachedEvent = null;
			StorageRegistry.Unlink( _slotStorage );
			base.OnDestroy();
		}
		public override void OnCrafted( IPlayer player )
		{
			// Marks the storage as crafted. This disables loot spawning and is saved under
			// Crafted.
			_created = true;
			base.OnCrafted( player );
		}
		void SlotStorage_Opened()
		{
			// Counts one looted item in the stats, and only on the peer that opened the storage.
			EventManager.RaiseEvent( new Prinelix.Obfuscated.Users.AddStatsEvent( 0, new Prinelix.Obfuscated.Users.Stats() { ItemsLooted = 1 } ) );
			ReplicatedOnSlotStorageOpen();
		}
		/* @Multiplayer :: Should be run on all peers,
		 * always expect storage RPCs before storage loot loading to avoid race conditions. */
		void OnSlotStorageOpen()
		{
			// Saved data takes priority over loot. Loading starts only while the load state is
			// idle, so opening again during a load does not start a second one.
			if( _storageData != null && !_storageData.IsNull() && !_slotStorage.LoadState.IsLoaded() )
			{
				// Loading of these items should be streamlined across all clients
				if( _slotStorage.LoadState.IsIdle() )
				{
					StorageUtilities.LoadStorage( _slotStorage, _storageData );
				}
			}
			else if( MPExtensions.IsMaster( Game.Mode )
					&& !_created
					&& _spawnItemLoot
					&& !LootSpawned )
			{
				// Set before spawning so a repeated open cannot produce a second batch.
				LootSpawned = true;
				if( _startingLoot.Length > 0 )
				{
					for( int i = 0; i < _startingLoot.Length; i++ )
					{
						var item = MultiplayerMng.Instantiate<InteractiveObject>(
								_startingLoot[i].GetComponent<ISaveablePrefab>().PrefabId, MiniGuid.New() );

						if( item != null && item.CanPickUp )
						{
							// ReplicatedPush adds the item on every peer, not only the master.
							_slotStorage.ReplicatedPush( item );
						}
						else
						{
							// Items that failed to spawn or cannot be picked up are logged and
							// destroyed.
							Debug.LogWarning("Interactive Storage :: Failed to generate Item - " + ( item != null ? item.gameObject.name : _startingLoot[i].name ));
							MultiplayerMng.Destroy( item, DestroyDelay.SAFE );
						}
					}
				}
				if( _itemLoot.Length > 0 )
				{
					// Try to fill to the limit
					for( int i = 0; i < _slotStorage.SlotCount; i++ )
					{
						// Random.value lies in the 0–1 range that ChooseItem scales by the total
						// weight.
						float loot = UnityEngine.Random.value;
						GameObject type = LootSpawn.ChooseItem( _itemLoot, loot ).Item;
						if( type != null )
						{
							var item = MultiplayerMng.Instantiate<InteractiveObject>(
									type.GetComponent<ISaveablePrefab>().PrefabId, MiniGuid.New() );

							if( item != null && item.CanPickUp )
							{
								_slotStorage.ReplicatedPush( item );
							}
							else
							{
								Debug.LogWarning("Interactive Storage :: Failed to generate Item - " + ( item != null ? item.gameObject.name : type.name ));
								MultiplayerMng.Destroy( item, DestroyDelay.SAFE );
							}
						}
					}
				}
			}
			// Fires on every peer after either branch, or when neither applies.
			OnOpened( this );
		}
        public override bool Store()
        {
            // Detaching first fires detach listeners before the object goes into storage.
            Detach();
            return base.Store();
        }
        #region IAttachable implementation
        public void Attach( IAttachingAnchor anchor )
		{
			// Acts only on the first call while detached. It disables physics and dragging, and
			// Detach restores dragging.
			if( !_isAttached )
			{
				_isAttached = true;
				DisablePhysics();
				CanDrag = false;
			}
		}
		public void Detach()
		{
			if( _isAttached )
			{
				_isAttached = false;
				OnDetached( this );
				CanDrag = true;
			}
		}
		#endregion
		#region ReplicateOnSlotStorageOpen command
		/// <summary>
		/// Network message naming this storage. Each receiving peer runs the same open logic as the
		/// sender.
		/// </summary>
		class ReplicateOnSlotStorageOpen : MultiplayerMessage
		{
			[Replicate] public Interactive_STORAGE Storage;

			public override void OnPeer()
			{
				Storage.OnSlotStorageOpen();
			}
		}
		void ReplicatedOnSlotStorageOpen()
		{
			// In multiplayer the open is posted to peers first and then run locally, so the opener
			// takes the same path.
			if( MPExtensions.IsMultiplayer( Game.Mode ) )
			{
				new ReplicateOnSlotStorageOpen() { Storage = this }.Post();
			}
			OnSlotStorageOpen();
		}
        #endregion
        #region ISaveablePrefab implementation
        public override JObject Save()
        {
            var data = base.Save();

            // An unmodified storage writes back its originally loaded JSON, so its contents
            // survive a save without being instantiated.
            var storageData = _slotStorage.Modified
                ? _slotStorage.Save()
                : _storageData;
            if( storageData != null )
            {
                data.AddField( "Storage", storageData );
            }
            data.AddField( "Crafted", _created );
			// For server JIP examine list of all stored items.
			if( MPExtensions.IsServer( Game.Mode )
				&& LevelLoader.IsServerJoinInProgress
				&& _slotStorage.GetStored().Any_NonAlloc() )
			{
				data.AddField( "serverJIPHasItems", true );
			}
			return data;
        }
		public override void Load( JObject data )
		{
			base.Load( data );
			// A non-null Storage field means contents were saved. Even an empty one suppresses
			// loot below.
			_storageData = data.GetField( "Storage" );
			// Don't spawn loot if loaded from save
			if( _storageData != null )
			{
				LootSpawned = true;
			}
			var createdField = data.GetField( "Crafted" );
			if( createdField != null )
			{
				_created = createdField.GetValue<bool>();
			}
			// A client joining a running game loads flagged storage immediately instead of waiting
			// for an open.
			if( MPExtensions.IsClient( Game.Mode )
				&& MPExtensions.IsGame( MultiplayerMng.ServerGameState )
				&& _storageData.IsValid()
				&& !_storageData.IsNull()
				&& _slotStorage.LoadState.IsIdle()
				&& data.GetField("serverJIPHasItems").IsValid() )
			{
				_slotStorage.Load( _storageData );
			}
		}
		#endregion
	}

	/// <summary>
	/// Provides utility methods for storage objects.
	/// </summary>
	public static class StorageUtilities
	{
		/// <summary>
		/// Load a storage.
		/// </summary>
		public static void LoadStorage( SlotStorage storage, JObject data )
		{
			// Starts Load_Sequence as an MEC coroutine and returns before the items are loaded.
			MEC.Timing.RunCoroutine( Load_Sequence( storage, data ) );
		}
		static System.Collections.Generic.IEnumerator<float> Load_Sequence( SlotStorage storage, JObject data )
		{
			// Wait for other load jobs before starting.
			while( LevelLoader.IsLoading() )
			{
				yield return 0f;
			}
			// The current loader is swapped during loading so that actions queued by storage.Load
			// go to this StorageLoader's lists. It is restored at the end.
			var previousLoader = LevelLoader.CurrentLoader;
			var storageLoader = new StorageLoader();
			LevelLoader.CurrentLoader = storageLoader;
			LevelLoader.CurrentLoader.IsLoading = true;

			storage.Load( data );

            if (MPExtensions.IsClient(Game.Mode))
            {
                // Clients also wait for zone sync to link before running the queued actions.
                while (!MultiplayerZoneSync.Instance.IsLinked())
                {
                    yield return 0f;
                }
            }

			// Actions run in a fixed order: deferred first, then post, then physical.
			for( int i = 0; i < storageLoader.DeferredLoading.Count; ++i )
			{
				storageLoader.DeferredLoading[i].ExecuteDeferredAction();
			}

			for( int i = 0; i < storageLoader.PostLoading.Count; ++i )
			{
				storageLoader.PostLoading[i].ExecuteDeferredAction();
			}

			for( int i = 0; i < storageLoader.PhysicalLoading.Count; ++i )
			{
				storageLoader.PhysicalLoading[i].ExecuteDeferredAction();
			}
			LevelLoader.CurrentLoader = previousLoader;
		}
	}
	/// <summary>
	/// Provides a dedicated loader for storage.
	/// </summary>
	public class StorageLoader : ILoader
	{
		public IList<Action> DeferredLoading
		{ get { return _deferredLoading; } }

		public IList<Action> PostLoading
		{ get { return _postLoading; } }

		public IList<Action> PhysicalLoading
		{ get { return _physicalLoading; } }

		public bool IsLoading { get; set; }

		List<Action> _deferredLoading = new List<Action>();
		List<Action> _postLoading = new List<Action>();
		List<Action> _physicalLoading = new List<Action>();
	}
	public static class LootSpawn
	{
		[Serializable]
		public class LootItem
		{
			public float Weight;
			public GameObject Item;
		}

		/// <summary>
		/// Scales the roll by the summed weight and walks the items, subtracting each weight. For
		/// example, with weights 1 and 3 and a roll of 0.5, w is 2: it is not below 1, so w becomes
		/// 1, which is below 3, so the second item wins. A roll of 1 walks past every item and
		/// falls back to Items[0].
		/// </summary>
		public static LootItem ChooseItem( LootItem[] Items, float percentage )
		{
			float totalWeight = 0;

			foreach( var item in Items )
				totalWeight += item.Weight;

			float w = percentage * totalWeight;

			for( int k = 0; k < Items.Length; ++k )
			{
				if( w < Items[k].Weight ) return Items[k];
				w -= Items[k].Weight;
			}
			return Items[0];
		}
	}

}
