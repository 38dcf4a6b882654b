/*
 * Holds pickupable items in a fixed number of slots, where each slot stacks items of one matching
 * crafting type up to a per-type limit. Push checks the item with CanPush, finds or claims a slot
 * through GetSlot, moves the item under the storage container and raises Pushed. Pop removes an
 * item, and a slot left empty has its type reset. The Replicated* methods post a
 * ReplicateStorageCommand in multiplayer and then make the same change locally, and a receiving
 * peer applies it in OnPeer. Initialize must run before any slot access, because it builds
 * _slotData and _temp. Save writes the items of non-empty slots as JSON, and Load spawns them
 * asynchronously before OrderedPush stores them again in their saved order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Prinelix.Crafting;
using Prinelix.Serialization;
using Prinelix.Serialization.Json;
using Prinelix.Utilities;
using Renmelia;
using UnityEngine;

namespace Prinelix {
	[Serializable]
	public class SlotStorage : ISlotStorage<IPickupable>, IMultiplayerStorage<IPickupable>, IStorage<IPickupable>, IMultiplayerStorageReference {
		#region Consts

		/// <summary>
		/// Stack limit for any interactive type missing from STACK_SIZES; GetStackSize falls back
		/// to it.
		/// </summary>
		private const int DEFAULT_STACK_SIZE = 4;

		/// <summary>
		/// Per-interactive-type stack limits. CONTAINER and CRAFTING_LOG are set to 1, so each of
		/// those items takes a whole slot.
		/// </summary>
		private static readonly Dictionary<InteractiveType, int> STACK_SIZES =
			new Dictionary<InteractiveType, int>() {
				[InteractiveType.CONTAINER] = 1,
				[InteractiveType.CRAFTING_LEAVES] = 24,
				[InteractiveType.CRAFTING_LOG] = 1,
				[InteractiveType.TOOLS_ARROW] = 24,
				[InteractiveType.TOOLS_SPEARGUN_ARROW] = 24,
				[InteractiveType.ANIMALS_FISH] = 8,
				[InteractiveType.FOOD_MEAT] = 8,
				[InteractiveType.FOOD_FRUIT] = 8,
			};

		/// <summary>
		/// CheckTypesMatch compares these query types by interactive type alone and ignores the
		/// attribute type.
		/// </summary>
		private static readonly List<InteractiveType> INTERACTIVE_ONLY_STACK_TYPES =
			new List<InteractiveType>() { InteractiveType.ANIMALS_FISH, InteractiveType.TROPHY };

		#endregion

		#region Replication

		/// <summary>
		/// Message that carries one storage operation. The [Replicate] fields travel through the
		/// base Write/Read, and Cmd is written separately as a single byte.
		/// </summary>
		private class ReplicateStorageCommand : I_MultiplayerMessage {
			public enum Command {
				Open,
				Close,
				Select,
				Push,
				Pop
			}

			[Replicate] public SlotStorage Storage;
			[I_Replicate] public IPickupable Pickupable;
			[Replicate] public int OpenPlayerId;

			public Command Cmd;

			public override void Write(UdpKit.UdpPacket packet) {
				base.Write(packet);
				// Cmd is written after the base fields, so Read has to read it in the same
				// position.
				packet.WriteByte((byte)Cmd);
			}

			public override void Read(UdpKit.UdpPacket packet) {
				base.Read(packet);
				Cmd = (Command)packet.ReadByte();
			}

			/// <summary>
			/// Runs on the receiving side. It calls the plain methods rather than the Replicated*
			/// ones, so the command is not posted again.
			/// </summary>
			public override void OnPeer() {
				switch(Cmd) {
					case Command.Open:
						Storage.Open(OpenPlayerId);
						break;
					case Command.Close:
						Storage.Close();
						break;
					case Command.Select:
						Storage.Select(Pickupable);
						break;
					case Command.Push:
						Storage.Push(Pickupable);
						break;
					case Command.Pop:
						Storage.Pop(Pickupable);
						break;
					// A byte that matches no command is ignored.
					default:
						break;
				}
			}

			public override string ToString() {
				return base.ToString() + $"({Cmd},{Pickupable})";
			}
		}

		#endregion

		#region Properties

		public Renmelia.MiniGuid _referenceId;
		public Renmelia.MiniGuid ReferenceId { get => _referenceId; set => _referenceId = value; }

		public int SlotCount => _slotCount;

		[SerializeField] private int _slotCount = 3;

		[SerializeField] private Transform _storageContainer;
		[SerializeField] private bool _sort = false;
		[SerializeField] private bool _storeOtherStorage = false;

		/// <summary>
		/// A value of -1 means nobody has the storage open, and IsOpened tests against it.
		/// </summary>
		private int _openPlayerId = -1;

		private List<StorageSlot<IPickupable>> _slotData;
		/// <summary>
		/// Scratch list of the same length as _slotData. GetSlots sorts this copy so that the real
		/// slot order, which GetSlot and SortSlots depend on, never changes.
		/// </summary>
		private List<StorageSlot<IPickupable>> _temp;

		private LoadState _loadState;

		/// <summary>
		/// Set by every successful Push and Pop. Nothing in this class clears it.
		/// </summary>
		private bool _modified = false;

		public string Name { get; set; } = "Storage";

		/// <summary>
		/// Slot that PopNext reads from. It is set by Select and PopNext and may point at a slot
		/// that has since emptied.
		/// </summary>
		private StorageSlot<IPickupable> _selectedSlot;

		/// <summary>
		/// Runs lazily: on first enumeration it copies the slot references into the shared _temp
		/// buffer, sorts that copy if a comparer is given, and yields the result.
		/// </summary>
		public IEnumerable<StorageSlot<IPickupable>> GetSlots(IComparer<StorageSlot<IPickupable>> comparer = null) {
			for(int i = 0; i < _slotData.Count; i++) {
				_temp[i] = _slotData[i];
			}

			if(comparer != null) {
				_temp.Sort(comparer);
			}

			for(int i = 0; i < _temp.Count; i++) {
				yield return _temp[i];
			}
		}

		public bool IsOpened => _openPlayerId != -1;

		public IEnumerable<IPickupable> GetStored() {
			foreach(var slot in _slotData) {
				foreach(var item in slot.Objects) {
					yield return item;
				}
			}
		}

		public LoadState LoadState => _loadState;
		public bool Modified => _modified;
		#endregion

		#region Events

		public event Action<IPickupable> SelectionChanged;
		protected virtual void OnSelectionChanged(IPickupable pickupable) => SelectionChanged?.Invoke(pickupable);

		public event Action<IPickupable, bool> Pushed;
		protected virtual void OnPushed(IPickupable pickupable, bool success) => Pushed?.Invoke(pickupable, success);

		public event Action<IPickupable> Popped;
		protected virtual void OnPopped(IPickupable pickupable) => Popped?.Invoke(pickupable);

		public event Action Opened;
		protected virtual void OnOpened() => Opened?.Invoke();

		public event Action Closed;
		protected virtual void OnClosed() => Closed?.Invoke();
		#endregion

		#region Init/Destroy

		/// <summary>
		/// Builds _slotCount empty slots numbered from 0. It pads _temp with nulls to the same
		/// length so GetSlots can assign into it by index.
		/// </summary>
		public void Initialize() {
			_slotData = new List<StorageSlot<IPickupable>>(_slotCount);
			for(int i = 0; i < _slotCount; i++) {
				_slotData.Add(new StorageSlot<IPickupable>(i));
			}

			_temp = new List<StorageSlot<IPickupable>>(_slotCount);
			for(int i = 0; i < _slotCount; i++) {
				_temp.Add(null);
			}
		}

		public void ClearEventSubscribers() {
			SelectionChanged = null;
			Pushed = null;
			Popped = null;
			Opened = null;
			Closed = null;
		}

		#endregion

		#region IStorage

		/// <summary>
		/// Records the owner without raising Opened. IsOpened becomes true, but listeners are not
		/// told.
		/// </summary>
		public void ReserveFor(int playerId) => _openPlayerId = playerId;
		public void Open(int playerId) {
			_openPlayerId = playerId;
			OnOpened();
		}

		public void Close() {
			_openPlayerId = -1;
			OnClosed();
		}

		/// <summary>
		/// Only closes when the disconnecting player is the one holding the storage open.
		/// </summary>
		public void OnDisconnect(PlayerDisconnectedEvent @event) {
			if(_openPlayerId != @event.PlayerId) return;
			Close();
		}

		/// <summary>
		/// The public form never forces, so the item must report CanPickUp.
		/// </summary>
		public bool CanPush(IPickupable pickupable, bool notification = true) => CanPush(pickupable, false, notification);

		/// <summary>
		/// The first three rejections (null or destroyed, not pickable unless forced, already
		/// stored) raise no event. The container and no-slot rejections raise Pushed(false) when
		/// notification is set. GetSlot is called with assign false, so checking does not claim an
		/// empty slot.
		/// </summary>
		private bool CanPush(IPickupable pickupable, bool force, bool notification) {
			if(pickupable.IsNullOrDestroyed() ||
				 !force && !pickupable.CanPickUp ||
				 Has(pickupable)) return false;
			if(!_storeOtherStorage && pickupable.CraftingType.InteractiveType == InteractiveType.CONTAINER) {
				if(notification) OnPushed(pickupable, false);
				return false;
			}
			var slot = GetSlot(pickupable.CraftingType, false);
			if(slot == null) {
				if(notification) OnPushed(pickupable, false);
				return false;
			}

			return true;
		}

		/// <summary>
		/// Matches by ReferenceId, so a different instance carrying the same id counts as already
		/// stored.
		/// </summary>
		public bool Has(IPickupable pickupable) {
			if(pickupable.IsNullOrDestroyed()) return false;
			foreach(var candidate in GetStored()) {
				if(pickupable.ReferenceId.Equals(candidate.ReferenceId))
					return true;
			}

			return false;
		}

		/// <summary>
		/// Finds the slot by instance rather than by id. When the last item leaves a slot, the
		/// slot's type is reset to None so any type can claim it again, and slots are re-sorted.
		/// </summary>
		public void Pop(IPickupable pickupable) {
			var slot = FindSlot(pickupable);
			if(slot == null) return;

			pickupable.Release();
			slot.Objects.Remove(pickupable);
			if(slot.Objects.Count == 0) {
				slot.CraftingType = new CraftingType(AttributeType.None, InteractiveType.None);
				SortSlots();
			}

			OnPopped(pickupable);

			_modified = true;
		}

		/// <summary>
		/// Does not remove anything; it only re-targets the selection. If no selected slot has
		/// items, it first tries a slot with the exact crafting type. Otherwise it passes
		/// AttributeType.None, which makes CheckTypesMatch compare interactive types only. For
		/// example, a FOOD_FRUIT item with attribute X can select a slot holding FOOD_FRUIT with
		/// attribute Y.
		/// </summary>
		public void PopNext(IPickupable pickupable) {
			if(_selectedSlot == null || _selectedSlot.Objects.Count == 0) {
				StorageSlot<IPickupable> slot = FindSlot(pickupable.CraftingType);

				if(slot == null) {
					slot = FindSlot(pickupable.CraftingType.InteractiveType, AttributeType.None);
				}

				if(slot != null) {
					_selectedSlot = slot;
				}
			}

			IPickupable item = null;
			// If _selectedSlot is null, the lifted comparison null > 0 is false, so item stays
			// null.
			if(_selectedSlot?.Objects.Count > 0) {
				item = _selectedSlot.Objects[0];
			}

			OnSelectionChanged(item);
		}

		public bool Push(IPickupable pickupable) => Push(pickupable, false);

		/// <summary>
		/// CanPush succeeding means a slot exists. This time GetSlot runs with assign true, so it
		/// may claim an empty slot by writing the item's type into it.
		/// </summary>
		private bool Push(IPickupable pickupable, bool force) {
			if(CanPush(pickupable, force, true)) {
				var slot = GetSlot(pickupable.CraftingType);
				if(slot != null) {
					pickupable.transform.CheckForProjectilesInChildren();
					// Clears the current parent first, then hands the storage container to the
					// item's own Parent() and resets its local pose so it sits at the container
					// origin.
					pickupable.transform.parent = null;
					pickupable.TransformParent = _storageContainer;
					pickupable.Parent();
					pickupable.transform.localPosition = Vector3.zero;
					pickupable.transform.localRotation = Quaternion.identity;
					pickupable.transform.localScale = Vector3.one;
					_modified = true;
					// The item is added to the slot before Pushed is raised and before Store() is
					// called on it.
					slot.Objects.Add(pickupable);
					OnPushed(pickupable, true);
					pickupable.Store();
					return true;
				}
			}

			return false;
		}

		public void Select(IPickupable pickupable) {
			// If no slot contains the item, the selection becomes null, but the event still
			// reports the item passed in.
			_selectedSlot = _slotData.FirstOrDefault(slot => slot.Objects.Contains(pickupable));
			OnSelectionChanged(pickupable);
		}

		public void Select(int index) {
			// Indices at or above _slotCount are ignored. A negative index reaches the list
			// indexer and throws ArgumentOutOfRangeException.
			if(index < _slotCount) {
				_selectedSlot = _slotData[index];

				if(_selectedSlot.Objects?.Count > 0)
					OnSelectionChanged(_selectedSlot.Objects[0]);
				else
					OnSelectionChanged(null);
			}
		} 

		/// <summary>
		/// Returns the first stored item that matches the predicate, cast with as. That gives null
		/// if the match is not a T.
		/// </summary>
		private T Get<T>(Func<IPickupable, bool> predicate) where T : class, IPickupable {
			foreach(var item in GetStored()) {
				if(predicate(item)) return item as T;
			}

			return null;
		}

		/// <summary>
		/// Requires the exact runtime type, so stored subclasses of T are not returned.
		/// </summary>
		public T Get<T>() where T : class, IPickupable => Get<T>(obj => obj.GetType() == typeof(T));
		public T Get<T>(CraftingType craftingType) where T : class, IPickupable =>
			Get<T>(
				obj => obj.CraftingType == craftingType);
		public T Get<T>(MiniGuid referenceId) where T : class, IPickupable =>
			Get<T>(
				obj => obj.ReferenceId.Equals(referenceId));

		public StorageSlot<IPickupable> FindSlot(CraftingType type) => FindSlot(type.InteractiveType, type.AttributeType);

		/// <summary>
		/// Looks only at non-empty slots and returns the first match in slot order, whether or not
		/// that slot is full.
		/// </summary>
		public StorageSlot<IPickupable> FindSlot(InteractiveType iType, AttributeType mType) {
			for(var i = 0; i < _slotData.Count; i++) {
				var slot = _slotData[i];
				if(slot.Objects.Count > 0) {
					var slotType = slot.CraftingType;
					if(CheckTypesMatch(slotType, iType, mType)) {
						return slot;
					}
				}
			}

			return null;
		}

		public StorageSlot<IPickupable> FindSlot(IPickupable pickupable) {
			for(var i = 0; i < _slotData.Count; i++) {
				var slot = _slotData[i];
				if(slot.Objects.Contains(pickupable))
					return slot;
			}

			return null;
		}

		/// <summary>
		/// Works in two passes. The first looks for a non-empty slot of matching type that still
		/// has room below its stack limit. If none is found, the second takes the first empty slot.
		/// For example, with 8 fruit in slot 0 and slot 1 empty, slot 0 fails the check 8 &lt; 8,
		/// so slot 1 is returned and typed as fruit. Returns null when every slot is either full or
		/// of another type.
		/// </summary>
		public StorageSlot<IPickupable> GetSlot(InteractiveType interactiveType, AttributeType attributeType, bool assign = true) {
			for(var i = 0; i < _slotData.Count; i++) {
				var slot = _slotData[i];
				if(slot.Objects.Count > 0) {
					var slotType = slot.CraftingType;
					if(slot.Objects.Count < GetStackSize(slotType) &&
						 CheckTypesMatch(slotType, interactiveType, attributeType)) {
						return slot;
					}
				}
			}

			for(var i = 0; i < _slotData.Count; i++) {
				var slot = _slotData[i];
				if(slot.Objects.Count == 0) {
					// The CraftingType constructor takes the attribute first, matching the reset
					// in Pop.
					if(assign) slot.CraftingType = new CraftingType(attributeType, interactiveType);
					return slot;
				}
			}

			return null;
		}

		public StorageSlot<IPickupable> GetSlot(CraftingType type, bool assign = true) => GetSlot(type.InteractiveType, type.AttributeType, assign);

		/// <summary>
		/// Runs only when _sort is set. It makes one forward pass that swaps each empty slot with
		/// the next one, pushing empties toward the end. For example, [empty, A, B] becomes [A,
		/// empty, B] at i=0 and then [A, B, empty] at i=1.
		/// </summary>
		public void SortSlots() {
			if(!_sort) return;
			for(var i = 0; i < _slotCount; i++) {
				if(_slotData[i].Objects.Count == 0 &&
					 i + 1 < _slotCount) {
					var temp = _slotData[i];
					_slotData[i] = _slotData[i + 1];
					_slotData[i + 1] = temp;
				}
			}
		}

		/// <summary>
		/// Stack size depends only on the interactive type and ignores the attribute.
		/// </summary>
		private int GetStackSize(CraftingType type) {
			if(STACK_SIZES.TryGetValue(type.InteractiveType, out var size))
				return size;
			return DEFAULT_STACK_SIZE;
		}

		/// <summary>
		/// The loose branch applies when the slot has an interactive type but no attribute, when
		/// the query has no attribute, or when the query type is listed in
		/// INTERACTIVE_ONLY_STACK_TYPES. In that branch only interactive types are compared. A
		/// fishing-spear slot accepts spears or fishing spears, and a fishing-spear query matches a
		/// spear slot. Otherwise both the attribute and the interactive type must be equal. For
		/// example, a FOOD_MEAT/None slot accepts FOOD_MEAT/X.
		/// </summary>
		private bool CheckTypesMatch(CraftingType craftingType, InteractiveType interactiveType, AttributeType attributeType) {
			if(craftingType.AttributeType == AttributeType.None && craftingType.InteractiveType != InteractiveType.None ||
				 attributeType == AttributeType.None && interactiveType != InteractiveType.None ||
				 INTERACTIVE_ONLY_STACK_TYPES.Contains(interactiveType)) {
				if(craftingType.InteractiveType == InteractiveType.TOOLS_FISHING_SPEAR)
					return interactiveType == InteractiveType.TOOLS_SPEAR ||
						interactiveType == InteractiveType.TOOLS_FISHING_SPEAR;
				if(interactiveType == InteractiveType.TOOLS_FISHING_SPEAR)
					return craftingType.InteractiveType == InteractiveType.TOOLS_SPEAR;
				return craftingType.InteractiveType == interactiveType;
			}
			else
				return craftingType.AttributeType == attributeType &&
					craftingType.InteractiveType == interactiveType;

		}


		#endregion

		#region Replication

		/// <summary>
		/// Each Replicated* method posts the command only when Game.Mode is multiplayer, and in
		/// every mode it then applies the change locally.
		/// </summary>
		public void ReplicatedOpen(int playerId) {
			if(Game.Mode.IsMultiplayer()) {
				var replication = new ReplicateStorageCommand {
					Storage = this,
					OpenPlayerId = playerId,
					Cmd = ReplicateStorageCommand.Command.Open,
				};
				replication.Post();
			}
			Open(playerId);
		}

		public void ReplicatedClose() {
			if(Game.Mode.IsMultiplayer()) {
				var replication = new ReplicateStorageCommand {
					Storage = this,
					Cmd = ReplicateStorageCommand.Command.Close,
				};
				replication.Post();
			}
			Close();
		}

		public void ReplicatedPop(IPickupable pickupable) {
			if(Game.Mode.IsMultiplayer()) {
				var replication = new ReplicateStorageCommand {
					Storage = this,
					Pickupable = pickupable,
					Cmd = ReplicateStorageCommand.Command.Pop,
				};
				replication.Post();
			}
			Pop(pickupable);
		}

		public void ReplicatedPush(IPickupable pickupable) {
			if(Game.Mode.IsMultiplayer()) {
				var replication = new ReplicateStorageCommand {
					Storage = this,
					Pickupable = pickupable,
					Cmd = ReplicateStorageCommand.Command.Push,
				};
				replication.Post();
			}
			Push(pickupable);
		}

		public void ReplicatedSelect(IPickupable pickupable) {
			if(Game.Mode.IsMultiplayer()) {
				var replication = new ReplicateStorageCommand {
					Storage = this,
					Pickupable = pickupable,
					Cmd = ReplicateStorageCommand.Command.Select,
				};
				replication.Post();
			}
			Select(pickupable);
		}

		#endregion

		#region Load/Save

		/// <summary>
		/// Writes a "Slots" array with one entry per non-empty slot, each entry holding its items'
		/// prefab JSON. Empty slots are left out, so slot positions are not kept. An item that
		/// fails to serialize is logged and omitted.
		/// </summary>
		public JObject Save() {
			var root = new JObject();
			var slotsData = new JObject();
			for(var i = 0; i < _slotData.Count; i++) {
				var slot = _slotData[i];
				if(slot.Objects.Count == 0) continue;
				var singleSlotData = new JObject();
				var stackSize = slot.Objects.Count;
				for(var j = 0; j < stackSize; j++) {
					var jsonData = slot.Objects[j].SavePrefabToJObject();
					if(jsonData != null) {
						singleSlotData.Add(jsonData);
					}
					else {
						Debug.LogError(
							$"Inventory::Save:: Error saving an inventory object for slot: [{i}, {j}] {slot.CraftingType}");
					}
				}

				slotsData.Add(singleSlotData);
			}

			root.AddField("Slots", slotsData);

			return root;
		}

		/// <summary>
		/// Stays in Loading until OrderedPush finishes. A missing or null "Slots" field, or zero
		/// saved items, marks the storage Loaded immediately.
		/// </summary>
		public void Load(JObject data) {
			_loadState = LoadState.Loading;

			var slotsData = data.GetField("Slots");
			if(slotsData != null && !slotsData.IsNull()) {
				// Counts all items first so that postLoad can tell when the last asynchronous load
				// has arrived.
				var numItems = 0;
				for(int j = 0; j < slotsData.Children.Count; j++) {
					var slotData = slotsData.Children[j];
					if(slotData.IsValid() && !slotData.IsNull()) {
						numItems += slotData.Children.Count;
					}
				}

				if(numItems == 0) {
					_loadState = LoadState.Loaded;
					return;
				}

				var items = new List<IPickupable>(numItems);

				for(var i = 0; i < slotsData.Children.Count; i++) {
					var slotData = slotsData.Children[i];
					if(slotData.IsValid() && !slotData.IsNull()) {
						var stackSize = slotData.Children.Count;
						for(var j = 0; j < stackSize; j++) {
							var usage = Renmelia.MultiplayerZoneSync.Usage.Attachment;
							var itemData = slotData.Children[j];
							var preLoad = new Action<SaveablePrefab>((instance) => {
								// De-parent while loading async
								instance?.transform?.SetParent(null);
							});

							// Sets CanPickUp so the unforced Push in OrderedPush accepts the item.
							// Once numItems instances have arrived, it defers OrderedPush. Items
							// arrive in load-completion order, so OrderedPush matches them back to
							// the saved order by ReferenceId.
							var postLoad = new Action<SaveablePrefab>((instance) => {
								var pickupable = instance.GetInterface<IPickupable>();
								pickupable.CanPickUp = true;
								items.Add(pickupable);

								if(items.Count == numItems) {
									LevelLoader.CurrentLoader.DeferredLoading.Add(
										 () => OrderedPush(items, slotsData));
								}
							});

							SavingUtilities.LoadPrefabFromJData(usage, itemData, preLoad, postLoad);
						}
					}
				}
			} else {
				_loadState = LoadState.Loaded;
			}
		}

		/// <summary>
		/// Walks the saved data in order and pushes each item looked up by ReferenceId. CanPush
		/// rejects a null or destroyed item, so a missing item is logged and left out of the
		/// storage.
		/// </summary>
		private void OrderedPush(List<IPickupable> items, JObject slotsData) {
			for(var i = 0; i < slotsData.Children.Count; i++) {
				var slotData = slotsData.Children[i];
				if(slotData.IsValid() && !slotData.IsNull()) {
					var stackSize = slotData.Children.Count;
					for(var j = 0; j < stackSize; j++) {
						var pickupable = items.FirstOrDefault_NonAlloc((itm, referenceId) => itm.ReferenceId.Equals(referenceId), slotData.Children[j].GetReferenceId());
						if(pickupable.IsNullOrDestroyed()) {
							Debug.LogError($"Slot Storage {ReferenceId} Load - Unable to find reference item {slotData.Children[j].GetReferenceId()}");
						}
						Push(pickupable);
					}
				}
			}

			_loadState = LoadState.Loaded;
		}

		#endregion
	}
}
