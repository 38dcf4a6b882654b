/*
 * A placeable pile keeps items in a PileSlotStorage and offers them both as slot storage and as
 * crafting materials. Awake names the storage, subscribes to its Pushed, Popped and Closed events
 * and links it in StorageRegistry. Start gives the storage an id derived from the pile's own
 * ReferenceId, and OnDestroy undoes these steps. Crafting fills the pile with two copies of the
 * last crafted prefab, and the event handlers keep the display name in step with the stored items.
 * An empty pile is destroyed through MultiplayerMng: at once if its storage is closed, otherwise
 * when the storage is next closed.
 */
using System.Collections.Generic;
using Prinelix.Serialization;
using Prinelix.Serialization.Json;
using Prinelix.Structures;
using UnityEngine;
using Prinelix.Utilities;
using Prinelix.Language;
using Renmelia;

namespace Prinelix.Crafting {
    public class ConstructionObject_ITEM_PILE: ConstructionObject, ISlotStorageProvider<IPickupable>, ICraftingMaterialProvider {
        [SerializeField] private PileSlotStorage _slotStorage;

        public PileSlotStorage SlotStorage { get { return _slotStorage; } }

        public ISlotStorage<IPickupable> GetSlotStorage() {
            return SlotStorage;
        }

        IEnumerable<IPickupable> ICraftingMaterialProvider.GetCraftingMaterials() {
            return _slotStorage.GetStored();
        }

        /// <summary>
        /// The material type is held on the storage slot itself, so reading or writing it here
        /// reads or changes StorageSlot.CraftingType.
        /// </summary>
        CraftingType ICraftingMaterialProvider.MaterialsType {
            get { return _slotStorage.StorageSlot.CraftingType; }
            set {
                _slotStorage.StorageSlot.CraftingType = value;
            }
        }

        protected override void Awake() {
            base.Awake();
            _slotStorage.Name = DisplayName;
            _slotStorage.Closed += SlotStorage_Closed;
            _slotStorage.Pushed += SlotStorage_Pushed;
            _slotStorage.Popped += SlotStorage_Popped;
            StorageRegistry.Link(_slotStorage);
        }

        protected override void Start() {
            base.Start();
            // The id comes from MiniGuid.NewFrom with the pile's ReferenceId and 1, after
            // base.Start has run, so the storage id is derived from the pile's id.
            _slotStorage.ReferenceId = MiniGuid.NewFrom(ReferenceId, 1);
        }

        public override void OnDestroy() {
            // Handlers are detached before Dispose and Unlink, so the pile stops reacting to its
            // storage while it is torn down.
            _slotStorage.Closed -= SlotStorage_Closed;
            _slotStorage.Pushed -= SlotStorage_Pushed;
            _slotStorage.Popped -= SlotStorage_Popped;
            _slotStorage.Dispose();
            StorageRegistry.Unlink(_slotStorage);
            base.OnDestroy();
        }

        public override void OnBeginCrafting() {
            base.OnBeginCrafting();
            // MaterialsType is implemented explicitly, so the next line sets it through a cast to
            // ICraftingMaterialProvider. The value comes from the creator's last crafting info.
            var player = PlayerUtilities.GetPlayerFromId(CreatorId);
            ((ICraftingMaterialProvider)this).MaterialsType = player.Crafter.LastCraftingInfo.CurrentType;
        }

        public override void OnCrafted(IPlayer player) {
            base.OnCrafted(player);
            // Both pushes use the same template for the last crafted prefab, so a new pile starts
            // with two entries. This matches the two materials a dynamic pile combination asks
            // for.
            var pickupable = DummyPickupable.GetTemplate(player.Crafter.LastCraftingInfo.CurrentPrefabId);
            _slotStorage.Push(pickupable);
            _slotStorage.Push(pickupable);
        }

        protected override void OnDisplayNameChanged() {
            base.OnDisplayNameChanged();
            _slotStorage.Name = DisplayName;
        }

        /// <summary>
        /// Update the pile display name when items are pushed.
        /// </summary>
        private void SlotStorage_Pushed(IPickupable pickupable, bool success) {
            if (!success) {
                return;
            }
            // This check passes only while the stored count is 0 or 1.
            if (_slotStorage.GetStoredCount() > 1) {
                // only change the display name when the first item is stored.
                return;
            }
            var pickupableName = pickupable.DisplayName;
            var itemTypeTerm = Localization.GetLanguageHandler().Localize("ITEM_PILE_TYPE_SENTENCE");
            // The localized pile sentence is filled with the item's name as argument 0 and the
            // item-pile type term as argument 1.
            DisplayName = string_safemethods.Format(
                itemTypeTerm,
                /*0*/pickupableName,
                /*1*/"INTERACTIVE_TYPE_CRAFTING_ITEM_PILE"
            );
        }

        /// <summary>
        /// Update item pile display name when items are removed. Destroy item pile if all items are removed while inventory was closed.
        /// </summary>
        private void SlotStorage_Popped(IPickupable pickupable) {
            if (_slotStorage.GetStoredCount() != 0) {
                return;
            }
            var itemTypeTerm = Localization.GetLanguageHandler().Localize("ITEM_PILE_TYPE_SENTENCE");
            // Argument 0 becomes the empty-item prefix term instead of an item name.
            DisplayName = string_safemethods.Format(
                itemTypeTerm,
                /*0*/"ITEM_DISPLAY_NAME_PREFIX_EMPTY",
                /*1*/"INTERACTIVE_TYPE_CRAFTING_ITEM_PILE"
            );
            // While the storage is open the pile is kept, and SlotStorage_Closed destroys it later
            // if it is still empty.
            if (_slotStorage.IsOpened) {
                return;
            }
            MultiplayerMng.Destroy(this, DestroyDelay.SAFE);
        }

        private void SlotStorage_Closed() {
            // This also covers a pile emptied while open. Destruction waits until close and is
            // skipped if items were put back in the meantime.
            if (_slotStorage.GetStoredCount() != 0) {
                return;
            }
            MultiplayerMng.Destroy(this, DestroyDelay.SAFE);
        }

        public override JObject Save() {
            var data = base.Save();
            // The Storage field is written only when SavingUtilities.Save returns a non-null
            // object. Load passes whatever GetField returns for it.
            var storage = SavingUtilities.Save(_slotStorage);
            if (storage != null)
                data.AddField("Storage", storage);
            return data;
        }

        public override void Load(JObject data) {
            base.Load(data);
            var storage = data.GetField("Storage");
            SavingUtilities.Load(_slotStorage, storage);
        }
    }
}
