/*
 * A player's backpack component wraps a SlotStorage, registers it in StorageRegistry and reacts to
 * items going in and out. Pushed items are given to the player, and the first successful push
 * shows a one-time notification. Popped items are returned to the world parent and lose their
 * owner. SetPlayer must be called for owner assignment and notifications to have a player, and
 * Save and Load pass straight through to the storage.
 */
using System;
using Renmelia;
using Prinelix.Language;
using Prinelix.Serialization;
using Prinelix.Serialization.Json;
using Prinelix.UI;
using UnityEngine;

namespace Prinelix.Crafting {
    public class Inventory : MonoBehaviour, ISlotStorageProvider<IPickupable>, INeedPlayerComponent, ISaveable {
        [SerializeField] private SlotStorage _slotStorage;

        private IPlayer _player;
        
        private IDynamicParentProvider _dynamicParenter;

        public ISlotStorage<IPickupable> GetSlotStorage() {
            return _slotStorage;
        }

        public bool Loaded => _slotStorage.LoadState.IsLoaded();

        IPlayer INeedPlayerComponent.Player { get { return _player; } }

        /// <summary>
        /// This flag belongs to each component instance and is not saved, so the stored-item
        /// notification shows once per instance.
        /// </summary>
        private bool _firstPush = true;

        private void Awake() {
            _slotStorage.Name = "INVENTORY_MENU_BACKPACK_TITLE";
            _slotStorage.Initialize();
            _slotStorage.Pushed += SlotStorage_Pushed;
            _slotStorage.Popped += SlotStorage_Popped;
        }

        private void Start() {
            // The world parent is found in Start rather than Awake, so Popped can only reparent
            // items to the world after Start has run.
            _dynamicParenter = FindObjectOfType<StrandedWorld>();
            StorageRegistry.Link(_slotStorage);
        }

        private void OnDestroy() {
            _slotStorage.Pushed -= SlotStorage_Pushed;
            _slotStorage.Popped -= SlotStorage_Popped;
            StorageRegistry.Unlink(_slotStorage);
        }

        public void SetPlayer(IPlayer player) {
            _slotStorage.ReferenceId = MiniGuid.PLAYER_STORAGE(player);
            _player = player;
        }

        private void SlotStorage_Pushed(IPickupable pickupable, bool success) {
            if (!success) {
                // On a failed push only the not-enough-room notice is shown, and the item's owner
                // and hold state are left untouched.
                LocalizedNotification.Post(_player, NotificationPriority.Low, 4f, "INVENTORY_MENU_NTF_NOT_ENOUGH_ROOM_DESC");
                return;
            }
            pickupable.SetOwner(_player);
            pickupable.Hold(false);
            if (_firstPush) {
                var text = new PlatformLocalizedText();
                text.SetTerm("INVENTORY_MENU_NTF_ITEM_STORED_DESC");
                text.SetArgs(new string[] { pickupable.DisplayName });
                text.SetActions(new[] { (int) PlatformLocalizedText.Action.TextTillCycle });
                LocalizedNotification.Post(_player, NotificationPriority.Immediate, 8f, text, false);
                _firstPush = false;
            }
        }

        private void SlotStorage_Popped(IPickupable pickupable) {
            // The item is unparented first and then Parent is called with the world parent, which
            // moves it out of the player's hierarchy. If no StrandedWorld was found,
            // TransformParent is null.
            pickupable.transform.parent = null;
            pickupable.TransformParent = _dynamicParenter?.GetParent();
            pickupable.Parent();
            pickupable.Hold(false);
            pickupable.SetOwner(null);
        }

        public JObject Save() {
            return _slotStorage.Save();
        }

        public void Load(JObject data) {
            _slotStorage.Load(data);
        }
    }
}
