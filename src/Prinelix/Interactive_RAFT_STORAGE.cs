using Prinelix.Utilities;
using Renmelia;
using MEC;
using UnityEngine;

namespace Prinelix
{
   /// <summary>
   /// Container for the LIFERAFT.
   /// </summary>
   public class Interactive_RAFT_STORAGE : Renmelia.MultiplayerBehaviour, ISelectable, IBase, IHasCraftingType, Crafting.ISlotStorageProvider<IPickupable>, ISaveable, Renmelia.IMultiplayerState<Photon.Bolt.IInteractiveObject_LIFERAFTState>
   {
      #region SERIALIZED_FIELDS
#if UNITY_EDITOR

      [Unity.Prefab.Inspector.DisableInInspector]
#endif

      [SerializeField, Language.LocalizationTermDropdown, Language.LocalizationTermPreview]
      private string _displayName = null;

#if UNITY_EDITOR
      [Unity.Prefab.Inspector.DisableInInspector, PREFAB_PROCESSOR_GetComponent]
#endif

      [SerializeField]
      private Selecting _selecting = null;

      [SerializeField]
      private SlotStorage _slotStorage = null;

#if UNITY_EDITOR
      [Unity.Prefab.Inspector.DisableInInspector]
#endif
      [SerializeField]
      private InteractiveObject[] _startingPrefabs = null;
      #endregion

      private Prinelix.Serialization.Json.JObject _storageData;

      #region REQUIRED_FIELDS
      public Crafting.CraftingType CraftingType => new Crafting.CraftingType(AttributeType.None, InteractiveType.CONTAINER);
      #endregion

      #region EXPRESSIONS
      public ISlotStorage<IPickupable> GetSlotStorage() => _slotStorage;

      #endregion

      #region INTERFACE_IMPLEMENTATIONS
      public string DisplayName => _displayName;
      public Selecting Selecting => _selecting;
      
      public RaycastMode RaycastMode => RaycastMode.Collider;

      public Transform TransformParent { get; set; }
      public bool CanParent { get; set; }

      public bool IsDamageable => false;
      #endregion

      public Photon.Bolt.IInteractiveObject_LIFERAFTState MultiplayerState => this.GetMultiplayerState<Photon.Bolt.IInteractiveObject_LIFERAFTState>();

      private bool CreatedItems
      {
         get => MultiplayerState.CreatedItems;
         set
         {
            if (this.entity.IsOwner)
            {
               MultiplayerState.CreatedItems = value;
            }
         }
      }

      private void Awake()
      {
         _slotStorage.Name = this.DisplayName;

         _slotStorage.Opened += SlotStorage_Opened;

         _slotStorage.Initialize(); // Must initialize before grabbing reference
         _slotStorage.ReferenceId = Renmelia.MiniGuid.VEHICLE_LIFERAFT_STORAGE;

         StorageRegistry.Link(_slotStorage);
      }

      private void OnDestroy()
      {
         _slotStorage.ClearEventSubscribers();
         StorageRegistry.Unlink(_slotStorage);
      }

      private void SlotStorage_Opened() => ReplicatedOnSlotStorageOpen();

      private void OnSlotStorageOpen()
      {
         // If loading a store, process the stored data
         if (_storageData != null && !_storageData.IsNull() && !_slotStorage.LoadState.IsLoaded())
         {
            if (_slotStorage.LoadState.IsIdle())
            {
               Crafting.StorageUtilities.LoadStorage(_slotStorage, _storageData);
            }
         }
         else if (Game.Mode.IsMaster() && !CreatedItems)
         {
            for (int i = 0; i < _startingPrefabs.Length; ++i)
            {
               var instantiated = Renmelia.MultiplayerMng.Instantiate<InteractiveObject>(_startingPrefabs[i].PrefabId, Renmelia.MiniGuid.New(), null);
               _slotStorage.ReplicatedPush(instantiated);
            }

            CreatedItems = true;
         }
      }

      public void Damage(float damage, IBase damager1)
      {

      }

      public void Destroy()
      {

      }

      public void Parent()
      {

      }

      private void ReplicatedOnSlotStorageOpen()
      {
         if (Game.Mode.IsMultiplayer())
         {
            new ReplicateOnSlotStorageOpen() { Entity = this.entity }.Post();
         }

         OnSlotStorageOpen();
      }

      public Serialization.Json.JObject Save()
      {
         var data = new Serialization.Json.JObject();

         // Only save form/storage if it's been generated/modified
         var saveData = _slotStorage.Modified ? _slotStorage.Save() : _storageData;
         if (saveData != null && !saveData.IsNull())
         {
            data.AddField("Storage", saveData);
         }

         // Add a check so the client knows they need to apply the data when JIPing
         if (Game.Mode.IsServer() && global::LevelLoader.IsServerJoinInProgress && _slotStorage.GetStored().Any_NonAlloc())
         {
            data.AddField("serverJIPHasItems", true);
         }

         return data;
      }

      public void Load(Serialization.Json.JObject data)
      {
         _storageData = data.GetField("Storage");

         if (_storageData != null)
         {
            CreatedItems = true;
         }

         // JIP - Don't apply storage if data doesn't exist, some RAFT_STORAGE in old saves aren't saved and need to remain empty on server
         if (Game.Mode.IsClient() && Renmelia.MultiplayerMng.ServerGameState.IsGame() && BravaNia.IsValid(_storageData) && !_storageData.IsNull() && _slotStorage.LoadState.IsIdle() && BravaNia.IsValid(data.GetField("serverJIPHasItems")))
         {
            _slotStorage.Load(_storageData);
         }
      }

      private class ReplicateOnSlotStorageOpen : Renmelia.MultiplayerMessage
      {
         [Renmelia.Replicate]
         public Photon.Bolt.BoltEntity Entity;

         public override void OnPeer()
         {
            Entity.GetComponentInChildren<Interactive_RAFT_STORAGE>().OnSlotStorageOpen();
         }
      }
   }
}
