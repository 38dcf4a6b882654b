/*
 * Runs a radial menu for browsing the storage the player is aiming at and moving its items into
 * another storage. On a client, Show posts a request. The receiving peer reserves the storage if
 * it is not opened and answers, and the answer handler points the player's raycaster at that
 * storage and runs DoShow. Show(storage) subscribes to Pushed and Popped so that the menu rebuilds
 * on each change; Hide unsubscribes, and Close also issues a replicated close and closes the
 * inventory menu. Clicks move items through MPFriendlyExchange, which on a client hands dummy
 * items to another peer to instantiate.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Prinelix;
using Prinelix.UI;
using Prinelix.Events;
using Prinelix.Crafting;
using Prinelix.Utilities;
using System.Collections;
using Prinelix.Language;
using Renmelia;
using Photon.Bolt;

namespace Prinelix.UI
{
    public class StorageMenuPresenter : MonoBehaviour, IRadialMenuController, INeedPlayerComponent, IGameActionProvider
    {
        #region Fields

        [SerializeField] private StorageRadialMenuPresenter _radialPresenter;
        [SerializeField] private InventoryMenuPresenter _inventoryMenuPresenter;

        /// <summary>
        /// Holds Close, Reserved (while waiting for an answer) or Open. Show(storage) proceeds only
        /// from Close.
        /// </summary>
        private OpenState _openState;

        private IPlayer _player;
        private Raycaster _raycaster;

        /// <summary>
        /// Rebuilt on every OptionsAppliedEvent so that the toggle or rocker scheme follows the
        /// current option.
        /// </summary>
        private RadialMenuInput _input;

        /// <summary>
        /// The storage being shown. Its Pushed and Popped handlers are attached while
        /// _storageRefreshCallbacksAdded is true.
        /// </summary>
        private ISlotStorage<IPickupable> _storage;
        /// <summary>
        /// Guards against subscribing twice; AddRefreshCallbacks throws if this is already set.
        /// </summary>
        private bool _storageRefreshCallbacksAdded;

        #endregion

        #region Properties

        /// <summary>
        /// Clicked items are pushed here. DoShow sets it to the inventory presenter's storage, and
        /// Close clears it.
        /// </summary>
        public ISlotStorage<IPickupable> DestinationStorage
        {
            get;
            set;
        }

        #region INeedPlayerComponent

        public OpenState Open
        {
            get { return _openState; }
        }

        IPlayer INeedPlayerComponent.Player
        {
            get { return _player; }
        }

        #endregion

        #endregion

        #region MonoBehaviour

        private void Start()
        {
            _radialPresenter.ElementClick += RadialPresenter_ElementClick;

            EventManager.AddListener<OptionsAppliedEvent>(EventManager_OptionsAppliedEvent);
        }

        #endregion

        #region INeedPlayerComponent

        public void SetPlayer(IPlayer player)
        {
            _player = player;
            // Cached because DoShow, GetGameActions and ServerValidated_DoShow all read the
            // raycaster's current object.
            _raycaster = _player.GameInput.Raycaster;

            _gameAction.PlayerActionRequiredDescription = "PLAYER_ACTION_PRESS";
            _gameAction.ElementRequiredId = 12;
            _gameAction.ResultingActionDescription = "ITEM_INTERACTION_DESCRIPTION_OPEN";

            // GetGameActions returns this list only while the player aims at an unopened storage.
            _gameActions.Add(_gameAction);

            // Must run after _player is set, because the input scheme is built from the player's
            // Rewired input.
            InitializeInput(_player.Input);
        }

        #endregion

        #region Private Methods

        private void OnDestroy()
        {
            _input.OpenKeyUp -= RadialMenuInput_OpenKeyUp;
            _radialPresenter.ElementClick -= RadialPresenter_ElementClick;
            EventManager.RemoveListener<OptionsAppliedEvent>(EventManager_OptionsAppliedEvent);
        }

        /// <summary>
        /// Create input perpherial based on the current options.
        /// </summary>
        private void InitializeInput(Rewired.Player input)
        {
            // The old input's handler is detached first so that a replaced input object can no
            // longer trigger Close.
            if (_input != null)
                _input.OpenKeyUp -= RadialMenuInput_OpenKeyUp;

            _input = Options.InputSettings.ToggleRadialMenus == ToggleRadialMenusPref.Enable
                   ? (RadialMenuInput)new ToggleRadialMenuInput(this, input)
                   : (RadialMenuInput)new RockerRadialMenuInput(this, input);

            _input.OpenKeyUp += RadialMenuInput_OpenKeyUp;
        }

        private void EventManager_OptionsAppliedEvent(OptionsAppliedEvent e)
        {
            InitializeInput(_player.Input);
        }

        private void Update()
        {
            // While the inventory menu is open, this presenter neither polls its open key nor
            // navigates.
            if (_inventoryMenuPresenter.Open.IsOpen())
                return;

            // Polling runs even while closed, because this is where the open and close keys are
            // detected.
            _input.CheckInput();

            if (!_openState.IsOpen())
                return;

            _radialPresenter.UpdateSelector();

            // The positive direction of the navigation axis moves left and the negative direction
            // moves right.
            if (_player.Input.GetButtonDown(RewiredAction.Radial_Menu_Navigation))
            {
                _radialPresenter.NavigateLeft();
            }
            else if (_player.Input.GetNegativeButtonDown(RewiredAction.Radial_Menu_Navigation))
            {
                _radialPresenter.NavigateRight();
            }
        }

        #region Input

        private void RadialMenuInput_OpenKeyUp()
        {
            Close();
        }

        /// <summary>
        /// Any focus change, whether gained or lost, both closes and hides the menu.
        /// </summary>
        private void OnApplicationFocus(bool hasFocus)
        {
            Close();
            Hide();
        }

        #endregion;

        /// <summary>
        /// Builds one list per slot, each holding an InventoryData for every object in that slot;
        /// for example, slots holding 3 and 0 items give [[a,b,c],[]].
        /// </summary>
        private IList<IList<InventoryData>> GetInventoryData()
        {
            IList<IList<InventoryData>> elementViewData = new List<IList<InventoryData>>();

            foreach (StorageSlot<IPickupable> storageSlot in _storage.GetSlots())
            {
                List<InventoryData> elementData = new List<InventoryData>();
                foreach (IPickupable item in storageSlot.Objects)
                {
                    InventoryData data = new InventoryData(item);
                    elementData.Add(data);
                }
                elementViewData.Add(elementData);
            }

            return elementViewData;
        }

        /// <summary>
        /// Returns the open action only when the aimed object provides a storage that is not
        /// already opened; otherwise it returns null rather than an empty sequence.
        /// </summary>
        IEnumerable<IGameAction> IGameActionProvider.GetGameActions()
        {
            var raycaster = _raycaster.CurrentObject as ISlotStorageProvider<IPickupable>;
            if (!raycaster.IsNullOrDestroyed())
            {
                ISlotStorage<IPickupable> storage = raycaster.GetSlotStorage();
                if (!storage.IsNullOrDestroyed() && !storage.IsOpened)
                    return _gameActions;
            }

            return null;
        }

        List<IGameAction> _gameActions = new List<IGameAction>();
        GameAction _gameAction = new GameAction();

        #endregion

        #region Public Methods

        public void Show()
        {
            // A client does not open directly; it asks another peer to reserve the storage first.
            if (Game.Mode.IsClient())
            {
                ServerValidated_DoShow();
                return;
            }

            DoShow();
        }

        /// <summary>
        /// Opens the aimed storage only if it is not already opened, with the inventory's storage
        /// as the destination.
        /// </summary>
        void DoShow()
        {
            var raycaster = _raycaster.CurrentObject as ISlotStorageProvider<IPickupable>;
            if (!raycaster.IsNullOrDestroyed())
            {
                ISlotStorage<IPickupable> storage = raycaster.GetSlotStorage();
                if (!storage.IsOpened)
                {
                    DestinationStorage = _inventoryMenuPresenter.Storage;
                    Show(storage);
                }
            }
        }

        /// <summary>
        /// Both the saveable prefab and its Bolt entity are replicated so that the receiver can
        /// still find the storage when the prefab reference does not resolve.
        /// </summary>
        class ServerValidated_Request : MultiplayerMessage
        {
            [Replicate]
            public IPlayer Player;
            [Replicate]
            public ISaveablePrefab RaycasterCurrentObject;
            [Replicate]
            public BoltEntity RaycasterCurrentObjectBE;

            public override void OnPeer()
            {
                var raycaster = RaycasterCurrentObject as ISlotStorageProvider<IPickupable>;
                // Fallback: search the entity's children for a storage provider.
                if (raycaster.IsNullOrDestroyed())
                    raycaster = RaycasterCurrentObjectBE?.gameObject.GetComponentInChildren<ISlotStorageProvider<IPickupable>>();
                ISlotStorage<IPickupable> storage = raycaster.GetSlotStorage();
                bool success = false;

                // Only an unopened storage is reserved, for the requesting player's id; an answer
                // is posted either way, carrying the outcome.
                if (!storage.IsOpened)
                {
                    success = true;
                    storage.ReserveFor(Player.Id);
                }

                new ServerValidated_Answer
                {
                    Player = Player,
                    RaycasterCurrentObject = RaycasterCurrentObject,
                    RaycasterCurrentObjectBE = RaycasterCurrentObjectBE,
                    Success = success
                }.Post();
            }
        }

        class ServerValidated_Answer : MultiplayerMessage
        {
            [Replicate]
            public IPlayer Player;
            [Replicate]
            public ISaveablePrefab RaycasterCurrentObject;
            [Replicate] public BoltEntity RaycasterCurrentObjectBE;
            [Replicate]
            public bool Success;

            public override void OnPeer()
            {
                var raycaster = Player.PlayerUI.StoragePresenter;
                // Resetting from Reserved to Close lets DoShow's Show(storage) pass its Close
                // check on success, and leaves the menu closed on failure.
                raycaster._openState = OpenState.Close; // to force local ui do nothing

                if (Success)
                {
                    IBase baseObject = RaycasterCurrentObject as IBase;
                    if (baseObject.IsNullOrDestroyed())
                    {
                        baseObject = RaycasterCurrentObjectBE?.GetComponentInChildren<ISlotStorageProvider<IPickupable>>() as IBase;
                    }
                    // Points the raycaster at the reserved storage so that DoShow, which reads the
                    // raycaster, opens this storage.
                    Player.User.Controller.Raycaster.SetCurrentObject(baseObject);
                    raycaster.DoShow();
                }
            }
        }

        public void Show(ISlotStorage<IPickupable> storage)
        {
            // Refuses while Open or while waiting in Reserved.
            if (_openState != OpenState.Close)
                return;

            _storage = storage;
            // Subscribing before the open call means that every push or pop from then on triggers
            // Refresh.
            AddRefreshCallbacks(_storage);
            _storage.ReplicatedOpen(_player.Id);

            // Enables map category 1 and disables category 0 while the menu is open; Hide swaps
            // the same two flags back.
            _player.Input.SetAndCacheMapsEnabled(true, 1);
            _player.Input.SetAndCacheMapsEnabled(false, 0);
            _player.Input.SetCursorEnabled(false);
            // The UI is cleared on open; Hide uses Refresh mode when closing.
            _player.PlayerUI.Refresh(RefreshUIMode.Clear);

            var elementData = GetInventoryData();

            _radialPresenter.Title = _storage.Name;
            
            _radialPresenter.Initialize(elementData);
            _radialPresenter.Show();
            _openState = OpenState.Open;
        }

        /// <summary>
        /// Asks the receiving peer to create a real instance from a dummy's prefab id and move it
        /// from Src to Dst.
        /// </summary>
        class ReplicateDummyPickupableExchange : MultiplayerMessage
        {
            [Replicate]
            public short DummyPickupablePrefabId;
            [Replicate]
            public IPlayer Player;
            [Replicate]
            public ISlotStorage<IPickupable> Src;
            [Replicate]
            public ISlotStorage<IPickupable> Dst;

            public override void OnPeer()
            {
                // Counts the stored items and looks for a dummy with a matching prefab id. The
                // message is dropped when Src is empty or holds no such dummy.
                int storages_count = 0;
                bool storedInSrc = false;
                foreach (var pickupable in Src.GetStored())
                {
                    ++storages_count;
                    if (!storedInSrc && !pickupable.IsNullOrDestroyed() && pickupable.IsDummy()
                        && (short)((DummyPickupable)pickupable).PrefabId == DummyPickupablePrefabId)
                    {
                        storedInSrc = true;
                    }
                }
                if (storages_count == 0)
                {
                    MultiplayerMng.LogError("Msg overflow guard: Received more messages than items in storage.");
                    return;
                }
                if (!storedInSrc)
                {
                    MultiplayerMng.LogError("Requested item is not stored in the source storage.");
                    return;
                }

                // A fresh instance is made from the prefab id; the dummy found above is only used
                // as proof that the item exists.
                var dummy = new DummyPickupable((uint)DummyPickupablePrefabId);
                Exchange(Player, Src, Dst, dummy.GetInstance());
            }
        }

        private void AddRefreshCallbacks(ISlotStorage<IPickupable> storage)
        {
            // Each Add must be matched by RemoveRefreshCallbacks before the next call, or this
            // throws.
            if (_storageRefreshCallbacksAdded)
                throw new Exception("Refresh callback already added");

            _storageRefreshCallbacksAdded = true;

            storage.Pushed += SlotStorage_Pushed;
            storage.Popped += SlotStorage_Popped;
        }

        private void RemoveRefreshCallbacks(ISlotStorage<IPickupable> storage)
        {
            if (_storageRefreshCallbacksAdded)
            {
                // Unsubscribes from _storage rather than the argument; both callers here pass
                // _storage.
                _storage.Pushed -= SlotStorage_Pushed;
                _storage.Popped -= SlotStorage_Popped;
                _storageRefreshCallbacksAdded = false;
            }
        }

        public void Close()
        {
            // Only a valid storage is closed and unsubscribed; _storage is cleared either way.
            if (_storage.IsValid())
            {
                _storage.ReplicatedClose();
                RemoveRefreshCallbacks(_storage);
            }

            _storage = null;

            // Only when the radial menu was open, the inventory menu is closed and its input is
            // suspended for this frame.
            if (_openState == OpenState.Open)
            {
                _inventoryMenuPresenter.Close();
                _inventoryMenuPresenter.SuspendInputThisFrame();
            }

            DestinationStorage = null;
        }
        
        public void Hide()
        {
            // Acts only when Open; a Reserved state is left unchanged.
            if (_openState != OpenState.Open)
                return;

            RemoveRefreshCallbacks(_storage);

            _player.Input.SetAndCacheMapsEnabled(false, 1);
            _player.Input.SetAndCacheMapsEnabled(true, 0);
            _player.Input.SetCursorEnabled(false);
            _player.PlayerUI.Refresh(RefreshUIMode.Refresh);

            _radialPresenter.Hide();
            _openState = OpenState.Close;
        }

        /// <summary>
        /// Order matters: release from the player's holder, then pop from the source, then push to
        /// the destination.
        /// </summary>
        static void Exchange(IPlayer player, ISlotStorage<IPickupable> src, ISlotStorage<IPickupable> dst, IPickupable pickupable)
        {
            player.Holder.ReplicatedRelease(pickupable);
            src.ReplicatedPop(pickupable);
            dst.ReplicatedPush(pickupable);
        }
        #endregion

        #region Private Methods

        void ServerValidated_DoShow()
        {
            // Requires a raycaster aimed at an object that provides storage; otherwise nothing is
            // sent and the state stays Close.
            if (_raycaster.IsNullOrDestroyed() || _raycaster.CurrentObject.IsNullOrDestroyed())
                return;

            if ((_raycaster.CurrentObject as ISlotStorageProvider<IPickupable>).IsNullOrDestroyed())
                return;

            // Reserved blocks Show(storage) until the answer resets it.
            _openState = OpenState.Reserved;
            new ServerValidated_Request()
            {
                Player = _player,
                RaycasterCurrentObject = _raycaster.CurrentObject as ISaveablePrefab,
                // Multiple bolt entities cannot share saveable prefab requests. We send the required entity explicitly.
                RaycasterCurrentObjectBE = _raycaster.CurrentObject.gameObject.GetComponentInParent<BoltEntity>()
            }.Post();
        }

        /// <summary>
        /// Rebuilds all element data from the storage's current slots after every push or pop.
        /// </summary>
        void Refresh()
        {
            var elementData = GetInventoryData();

            _radialPresenter.Title = _storage.Name;

            _radialPresenter.Initialize(elementData);
            _radialPresenter.Refresh();
        }

        #endregion

        #region Callbacks

        private void SlotStorage_Pushed(IPickupable pickupable, bool success)
        {
            Refresh();
        }

        private void SlotStorage_Popped(IPickupable pickupable)
        {
            Refresh();
        }

        /// <summary>
        /// Req to exchange items between Inventory and Storage.
        /// </summary>
        private void RadialPresenter_ElementClick(IRadialMenuElement<InventoryData> element)
        {
            // Clicks on empty elements are ignored.
            if (element.SelectedValue == null)
                return;

            // The storage element switches to the inventory menu, with this storage as its
            // destination, instead of moving an item.
            if (element as StorageRadialMenuElement != null)
            {
                Hide();
                _inventoryMenuPresenter.DestinationStorage = _storage;
                _inventoryMenuPresenter.Show();
                return;
            }

            IPickupable obj = element.SelectedValue.Value;
            // Items that the destination refuses are not moved.
            if (DestinationStorage.CanPush(obj))
            {
                MPFriendlyExchange(_storage, DestinationStorage, obj);
            }
        }

        /// <summary>
        /// Works for dummies and instances.
        ///  1. CharacterHolder::ReplicatedRelease(pickupable);
        ///  2. storage.ReplicatedPop(pickupable);
        ///  3. destination.ReplicatedPush(pickupable);
        /// </summary>
        void MPFriendlyExchange(ISlotStorage<IPickupable> src, ISlotStorage<IPickupable> dst, IPickupable pickupable)
        {
            // A dummy going to a valid destination is turned into a real instance before moving. A
            // client cannot do this itself, so it posts the prefab id and returns without moving
            // anything locally.
            if (!pickupable.IsNullOrDestroyed() && pickupable.IsDummy()
            && dst.IsValid())
            {
                DummyPickupable dummy = (DummyPickupable)pickupable;
                if (Game.Mode.IsClient())
                {
                    // Create a message for the server, the server has to create the actual instance.
                    new ReplicateDummyPickupableExchange
                    {
                        Player = _player,
                        Src = src,
                        Dst = dst,
                        DummyPickupablePrefabId = (short)dummy.PrefabId
                    }.Post();
                    return;
                }
                pickupable = dummy.GetInstance();
            }

            Exchange(_player, src, dst, pickupable);
        }
        #endregion
    }
}
