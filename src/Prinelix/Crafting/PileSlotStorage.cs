/*
 * A single-slot storage that holds a pile of one raw resource type, up to a capacity taken from
 * the pile data. Every stored entry is the same shared DummyPickupable handle rather than a real
 * object. Pushing validates the item, adds the handle, fixes the slot type on the first push and
 * destroys the real scene object. Popping removes one entry, and when the pile empties it disposes
 * the handle and resets the slot type. Open, close, select, push and pop each have a replicated
 * variant that posts a command to peers and then runs locally. Save keeps only the prefab id and
 * count, and Load pushes the template that many times.
 */
using Prinelix.Serialization;
using Prinelix.Serialization.Json;
using Prinelix.Utilities;
using Renmelia;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Prinelix.Crafting
{
	public static class PileTypes
	{
		/// <summary>
		/// Only these crafting types, each built with no attribute, pass IsPileType.
		/// </summary>
		static readonly IList<CraftingType> PILE_TYPES = new List<CraftingType>() {
			 new CraftingType( AttributeType.None, InteractiveType.CRAFTING_STICK )
			,new CraftingType( AttributeType.None, InteractiveType.CRAFTING_LOG )
			,new CraftingType( AttributeType.None, InteractiveType.CRAFTING_ROCK )
			,new CraftingType( AttributeType.None, InteractiveType.CRAFTING_LEAVES )
			,new CraftingType( AttributeType.None, InteractiveType.CRAFTING_LASHING )
			,new CraftingType( AttributeType.None, InteractiveType.CRAFTING_CLAY )
			,new CraftingType( AttributeType.None, InteractiveType.CRAFTING_PALM_FROND )
			,new CraftingType( AttributeType.None, InteractiveType.FOOD_COCONUT_GREEN )
			,new CraftingType( AttributeType.None, InteractiveType.FOOD_COCONUT_DRINKABLE )
		};

		public static bool IsPileType( this CraftingType craftingType )
		{
			return PILE_TYPES.Contains( craftingType );
		}
	}

	/// <summary>
	/// Provides a unique storage that keeps the same interaction for one resource.
	/// </summary>
	[Serializable]
	public class PileSlotStorage : ISlotStorage<IPickupable>, ISaveable
	{
		/// <summary>
		/// Defines all the possible results on push attempts.
		/// </summary>
		public enum ECanPushResult
		{
			/// <summary>
			/// CanPush reports the first check that fails, in the order these values are declared.
			/// </summary>
			Success = 0,
			NullOrDestroyed,
			NotPileType,
			NotMatchingType,
			Full
		};
		/// <summary>
		/// Defines all the possible commands on a pile slot storage.
		/// </summary>
		public enum EReplicateStorageCommand
		{
			Open = 0,
			Close,
			Select,
			Push,
			Pop,
		};

		#region Inspector
		[SerializeField] PileData _pileData;

		#endregion
		#region Private members
		public MiniGuid _referenceId;
		DummyPickupable _handle;
		LoadState _loadState;
		/// <summary>
		/// -1 means no player has the storage open.
		/// </summary>
		int _openPlayerId = -1;
		StorageSlot<IPickupable> _storageSlot = new StorageSlot<IPickupable>( 0 );
		#endregion
		#region IMultiplayerStorageReference implementation
		public MiniGuid ReferenceId
		{
			get { return _referenceId; }
			set { _referenceId = value; }
		}
		#endregion
		#region ISlotStorage implementation
		// Provides a unique set of slots defined for this entire storage type
		public int SlotCount
		{
			get { return 1; }
		}
		public bool IsOpened
		{
			get { return _openPlayerId != -1; }
		}
		public LoadState LoadState
		{
			get { return _loadState; }
		}
		public event Action<IPickupable> SelectionChanged;
		public event Action<IPickupable> Popped;
		public event Action<IPickupable,bool> Pushed;
		public event Action Opened;
		public event Action Closed;

		public string Name { get; set; } = "Storage";
		public void Dispose()
		{
			this.SelectionChanged = null;
			this.Pushed = null;
			this.Popped = null;
			this.Opened = null;
			this.Closed = null;
			this._handle?.Dispose();
			this._handle = null;
		}
		/// <summary>
		/// Reserve for the player.
		/// </summary>
		public void ReserveFor( int playerId )
		{
			// Sets the holding player without raising Opened.
			this._openPlayerId = playerId;
		}
		/// <summary>
		/// Implement logic when the player interacts.
		/// </summary>
		public void Open( int playerId )
		{
			this._openPlayerId = playerId;
			this.Opened?.Invoke();
		}
		/// <summary>
		/// Implement logic when the player closes it.
		/// </summary>
		public void Close()
		{
			this._openPlayerId = -1;
			this.Closed?.Invoke();
		}
		public void OnDisconnect( PlayerDisconnectedEvent @event )
		{
			// Closes only when the disconnecting player is the one holding the storage open.
			if( _openPlayerId != @event.PlayerId )
			{
				return;
			}
			this.Close();
		}
		// Provides a full set of slots
		public StorageSlot<IPickupable> StorageSlot
		{
			get { return _storageSlot; }
		}
		public IEnumerable<StorageSlot<IPickupable>> GetSlots( IComparer<StorageSlot<IPickupable>> comparer = null )
		{
			yield return _storageSlot;
		}
		#endregion
		#region IStorage implementation
		// Provides an easy way to select all saved objects
		public IEnumerable<IPickupable> GetStored()
		{
			return _storageSlot.Objects;
		}
		// @return :: returns the number of objects stored.
		public int GetStoredCount()
		{
			return _storageSlot.Objects.Count;
		}
		// @return :: Returns true if object is valid and exists in the slot storage.
		public bool Has( IPickupable obj )
		{
			// Compares only the crafting type and whether the pile is non-empty. Every entry is
			// the same handle, so object identity is not checked.
			return  obj.CraftingType == _storageSlot.CraftingType
					&& _storageSlot.Objects.Count > 0;
		}
		/// <summary>
		/// WARNING :: This should be called act as a reactive method,
		///				This prevents any object consumption configurations.
		/// </summary>
		public void Pop( IPickupable obj )
		{
			if( _storageSlot.Objects.Count > 0 )
			{
				// Removes the last entry whatever obj is. obj is only forwarded to Popped, and the
				// handle's consume callback passes null.
				_storageSlot.Objects.RemoveAt( _storageSlot.Objects.Count - 1 );
			}
			// Once the pile is empty the handle is dropped and the type reset, so the next push
			// can start a different resource.
			if( _storageSlot.Objects.Count == 0 )
			{
				if( _handle != null )
				{
					_handle.Dispose();
					_handle = null;
				}
				_storageSlot.CraftingType = CraftingType.Empty;
			}
			this.Popped?.Invoke( obj );
		}
		/// <summary>
		/// WARNING :: This doesn't store the next item, as it assumes each interactable uses their own Store logic.
		/// </summary>
		public void PopNext( IPickupable obj )
		{
			// For now, this isn't implemented for PileStorage
		}
		public bool CanPush( IPickupable obj, bool notification = true )
		{
			var check = ECanPushResult.Success;
			
			// Checks run in order: null or destroyed, not a pile type, type mismatch with a
			// non-empty slot, then capacity.
			if( obj.IsNullOrDestroyed() )
			{ check = ECanPushResult.NullOrDestroyed;}
			else if( !obj.CraftingType.IsPileType() )
			{ check = ECanPushResult.NotPileType;}
			else if( _storageSlot.CraftingType != CraftingType.Empty
					&& obj.CraftingType != _storageSlot.CraftingType )
			{ check = ECanPushResult.NotMatchingType;}
			else if( _storageSlot.Objects.Count >= _pileData.GetPileCapacity( obj.CraftingType ) )
			{ check = ECanPushResult.Full;}

			if( check != ECanPushResult.Success )
			{
				// Rejections also fire Pushed with false, including those reached through Push.
				this.Pushed?.Invoke( obj, false );
			}

			return check == ECanPushResult.Success;
		}
		public bool Push( IPickupable obj )
		{
			if( !CanPush( obj ) )
			{
				return false;
			}
			// The handle is built from the first pushed item and reused afterwards. Pushing three
			// logs leaves the same handle in the slot three times.
			if( _handle == null )
			{
				_handle = new DummyPickupable( obj );
				_handle.OnConsumed = Proxy_OnConsumedCallback;
			}
			_storageSlot.Objects.Add( _handle );
			if( _storageSlot.CraftingType == CraftingType.Empty )
			{
				_storageSlot.CraftingType = obj.CraftingType;
			}
			Pushed?.Invoke( obj, true );
			// HACK :: do not attempt to destroy a `prefab`
			if( obj.gameObject != null && !obj.gameObject.IsPrefab() )
			{
				MultiplayerMng.Destroy( ( SaveablePrefab )obj, DestroyDelay.LATE );
			}
			return true;
		}
		/// <summary>
		/// Consuming the handle removes one entry from the pile.
		/// </summary>
		void Proxy_OnConsumedCallback( DummyPickupable proxy )
		{
			this.Pop( null );
		}
		public void Select( IPickupable obj )
		{
			this.SelectionChanged?.Invoke( obj );
		}
		public T Get<T>( CraftingType craftingType ) where T : class, IPickupable
		{
			throw new NotSupportedException();
		}
		public T Get<T>( MiniGuid referenceId ) where T : class, IPickupable
		{
			throw new NotSupportedException();
		}
		public T Get<T>() where T : class, IPickupable
		{
			throw new NotSupportedException();
		}
		#endregion
		#region ReplicateStorageCommand command
		/// <summary>
		/// Network command for one storage action. Cmd travels as a single byte after the base
		/// fields, so Read must mirror Write.
		/// </summary>
		class ReplicateStorageCommand : I_MultiplayerMessage
		{
			[Replicate] public IMultiplayerStorage<IPickupable> Storage;
			[I_Replicate]
			public IPickupable Obj;
			public EReplicateStorageCommand Cmd;
			[Replicate]
			public int OpenPlayerId;
			public override void Write( UdpKit.UdpPacket packet )
			{
				base.Write( packet );
				packet.WriteByte( ( byte )Cmd );
			}
			public override void Read( UdpKit.UdpPacket packet )
			{
				base.Read( packet );
				Cmd = ( EReplicateStorageCommand )packet.ReadByte();
			}
			public override void OnPeer()
			{
				switch( Cmd )
				{
				case EReplicateStorageCommand.Open:
					Storage.Open( OpenPlayerId );
					break;
				case EReplicateStorageCommand.Close:
					Storage.Close();
					break;
				case EReplicateStorageCommand.Select:
					Storage.Select( Obj );
					break;
				case EReplicateStorageCommand.Push:
					Storage.Push( Obj );
					break;
				case EReplicateStorageCommand.Pop:
					Storage.Pop( Obj );
					break;
				}
			}
			public override string ToString()
			{
				return base.ToString() + $"({Cmd},{Obj})";
			}
		};
		public void ReplicatedOpen( int playerId )
		{
			// Each replicated variant posts its command to peers only in multiplayer, then always
			// runs the action locally.
			if( MPExtensions.IsMultiplayer( Game.Mode ) )
			{
				new ReplicateStorageCommand()
				{
					Storage = this,
					OpenPlayerId = playerId,
					Cmd = EReplicateStorageCommand.Open,
				}.Post();
			}
			Open( playerId );
		}
		public void ReplicatedClose()
		{
			if( MPExtensions.IsMultiplayer( Game.Mode ) )
			{
				new ReplicateStorageCommand()
				{
					Storage = this,
					Cmd = EReplicateStorageCommand.Close,
				}.Post();
			}
			Close();
		}
		public void ReplicatedPop( IPickupable pickupable )
		{
			if( MPExtensions.IsMultiplayer( Game.Mode ) )
			{
				new ReplicateStorageCommand()
				{
					Storage = this,
					Obj = pickupable,
					Cmd = EReplicateStorageCommand.Pop,
				}.Post();
			}
			Pop( pickupable );
		}
		public void ReplicatedPush( IPickupable pickupable )
		{
			if( MPExtensions.IsMultiplayer( Game.Mode ) )
			{
				new ReplicateStorageCommand()
				{
					Storage = this,
					Obj = pickupable,
					Cmd = EReplicateStorageCommand.Push,
				}.Post();
			}
			Push( pickupable );
		}
		public void ReplicatedSelect( IPickupable pickupable )
		{
			if( MPExtensions.IsMultiplayer( Game.Mode ) )
			{
				new ReplicateStorageCommand()
				{
					Storage = this,
					Obj = pickupable,
					Cmd = EReplicateStorageCommand.Select,
				}.Post();
			}
			Select( pickupable );
		}
		#endregion
		#region ISaveable implementation
		public JObject Save()
		{
			var json = new JObject();
			// An empty pile has no handle and saves Id 0.
			json.AddField( "Id", _handle?.PrefabId ?? 0 );
			json.AddField( "Count", _storageSlot.Objects.Count );
			return json;
		}
		public void Load( JObject data )
		{
			uint prefabId = data.GetField( "Id" ).GetValue<uint>();
			// An Id or Count of 0 loads nothing.
			if( prefabId == 0 )
			{
				return;
			}
			var count = data.GetField( "Count" ).GetValue<int>();
			if( count == 0 )
			{
				return;
			}
			// The template is pushed as-is. Each push still passes CanPush, so type and capacity
			// limits apply.
			var template = Prefabs.GetPrefab( prefabId ).GetInterface<IPickupable>();

			for( int c = 0; c < count; ++c )
			{
				// For example, Count 5 pushes five times, and each push fires Pushed.
				Push( template );
			}
		}
		#endregion
	}
}
