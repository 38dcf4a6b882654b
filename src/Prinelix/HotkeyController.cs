/*
 * Keeps ten quick-access hotkey slots for one player, each holding the reference ID and crafting
 * type of an item, and selects or assigns those items from input. SetPlayer wires everything: it
 * finds the view, hooks the player's Rewired actions, the holder's Dropped event and two global
 * events, then applies the options. A short press (released within one second) selects the slot's
 * item, and a long press assigns or unassigns the item shown in the radial menu or currently held.
 * Assignments and level unlocks run locally and are posted to peers in multiplayer. Save writes
 * level, locks and IDs, and Load restores them once inventory and holder have loaded.
 */
using System;
using System.Collections.Generic;
using Prinelix.Crafting;
using Prinelix.Events;
using Prinelix.Gui.Events;
using Prinelix.Serialization;
using Prinelix.Serialization.Json;
using Prinelix.UI;
using Prinelix.Utilities;
using Renmelia;
using static Options;
using Rewired;
using UnityEngine;

namespace Prinelix
{
    /// <summary>
    /// Creates a generic component for an object that needs an easy, simular way to handle hotkeys.
    /// </summary>
    public class HotkeyController : MonoBehaviour, INeedPlayerComponent, ISaveable
    {                
        /// <summary>
        /// Found under the player's UI canvas; when it is missing, SetPlayer returns before any
        /// subscription is made.
        /// </summary>
        private HotkeyView view;
        private IPlayer _player;
        /// <summary>
        /// Ten slots, indexed 0-9 by GetHotkeyNumber, locked by UpdateLevel and filled by
        /// DoHotkeyAssignment or DeferredLoad.
        /// </summary>
        private HotkeyData[] _hotkeys;
        private InventoryRadialMenuPresenter _inventoryRadialMenu;
        /// <summary>
        /// Records whether Show/Hide are attached to the radial menu view, so LoadOptions never
        /// attaches them twice and OnDestroy only detaches them when attached.
        /// </summary>
        private bool _subbedToInventoryEvents;
        /// <summary>
        /// One timestamp shared by all ten actions; the long-press handler and every release reset
        /// it to 0, which cancels a pending short press.
        /// </summary>
        private float _keyPressTime;
        /// <summary>
        /// Unlock level: 0 locks every slot and 4 or more unlocks all of them (see UpdateLevel).
        /// </summary>
        private int _level;
        
        public IPlayer Player => _player;
        
        private void Awake()
        {
            //Create 10 slot structure
            _hotkeys = new HotkeyData[10];
            // The slots must exist before SetPlayer passes them to the view, and before Load or
            // UpdateLevel runs.
            for (var i = 0; i < 10; i++)
            {
                var number = i + 1;
                // Labels follow the number-row order: indexes 0-8 get 1-9, and index 9 gets 0.
                if (number == 10) number = 0;
                _hotkeys[i] = new HotkeyData { Number = number };
            }
        }        
        
        public void SetPlayer(IPlayer player)
        {            
            _player = player;
            // PlayerUI may be null, so the view lookup yields null and the method stops below.
            view = player.PlayerUI?.Canvas.GetComponentInChildren<HotkeyView>();
            if (view == null)
            {
                // Only the owning player logs the error; a missing view on other players'
                // instances is passed over silently.
                if (_player.IsOwner) Debug.LogError($"HotkeyController:: No view component found! for player with id {_player.Id}");
                return;
            }            
            // The view gets the same HotkeyData objects, so later changes to ReferenceId,
            // CraftingType or Locked are the ones it was given.
            view.Initialize(_hotkeys);                        
            _player.Holder.Dropped += Holder_Dropped;
            // Fetched before LoadOptions, which needs it to attach or detach the Show/Hide
            // handlers.
            _inventoryRadialMenu = _player.PlayerUI.GetController<InventoryRadialMenuPresenter>();                        
            SubscribeToInputEvents(_player.Input);
            EventManager.AddListener<QuickAccessSlotUnlockedEvent>(EventManager_QuickAccessSlotUnlocked);
            EventManager.AddListener<OptionsAppliedEvent>(EventManager_OptionsApplied);
            // Runs last so that the view and the radial menu are both set.
            LoadOptions();
        }       

        /// <summary>
        /// Clean-up.
        /// </summary>
        private void OnDestroy()
        {             
            // Without a player, SetPlayer never ran, so there is nothing to detach.
            if (PrinelixTeam.IsNullOrDestroyed(_player)) return;
            if (!PrinelixTeam.IsNullOrDestroyed(_player) && _player.Holder)
                _player.Holder.Dropped -= Holder_Dropped;            
            // The view handlers are only attached while the bar is hidden by default, so they are
            // detached only when the flag says so.
            if (_subbedToInventoryEvents && _inventoryRadialMenu)
            {
                _inventoryRadialMenu.View.ShowView -= Show;
                _inventoryRadialMenu.View.HideView -= Hide;                
            }            
            // Removing delegates that were never added (when SetPlayer stopped early because no
            // view was found) reaches Rewired the same way.
            UnsubscribeFromInputEvents(_player?.Input);
            EventManager.RemoveListener<QuickAccessSlotUnlockedEvent>(EventManager_QuickAccessSlotUnlocked);
            EventManager.RemoveListener<OptionsAppliedEvent>(EventManager_OptionsApplied);
        }
        
        #region Input.

        /// <summary>
        /// Subscribe to rewired input events.
        /// </summary>
        /// <param name="input">The player's input.</param>
        private void SubscribeToInputEvents(Rewired.Player input)
        {
            if (input == null)
            {
                Debug.LogError("HotkeyController:: Null input.");
                return;
            }
            // Each of the ten actions (Hotkey1 and Hotkey3 to Hotkey11, the same ten that
            // GetHotkeyNumber maps) gets three delegates: press, long press and release. All of
            // them share the same three handlers, which tell the slots apart by
            // eventData.actionId.
            input.AddInputEventDelegate(Rewired_HotkeyButtonPressed, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, (int)Actions.Hotkey1);
            input.AddInputEventDelegate(Rewired_HotkeyButtonLongPressed, UpdateLoopType.Update, InputActionEventType.ButtonLongPressed, (int)Actions.Hotkey1);
            input.AddInputEventDelegate(Rewired_HotkeyButtonReleased, UpdateLoopType.Update, InputActionEventType.ButtonJustReleased, (int)Actions.Hotkey1);            
            input.AddInputEventDelegate(Rewired_HotkeyButtonPressed, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, (int)Actions.Hotkey3);
            input.AddInputEventDelegate(Rewired_HotkeyButtonLongPressed, UpdateLoopType.Update, InputActionEventType.ButtonLongPressed, (int)Actions.Hotkey3);
            input.AddInputEventDelegate(Rewired_HotkeyButtonReleased, UpdateLoopType.Update, InputActionEventType.ButtonJustReleased, (int)Actions.Hotkey3);
            input.AddInputEventDelegate(Rewired_HotkeyButtonPressed, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, (int)Actions.Hotkey4);
            input.AddInputEventDelegate(Rewired_HotkeyButtonLongPressed, UpdateLoopType.Update, InputActionEventType.ButtonLongPressed, (int)Actions.Hotkey4);
            input.AddInputEventDelegate(Rewired_HotkeyButtonReleased, UpdateLoopType.Update, InputActionEventType.ButtonJustReleased, (int)Actions.Hotkey4);
            input.AddInputEventDelegate(Rewired_HotkeyButtonPressed, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, (int)Actions.Hotkey5);
            input.AddInputEventDelegate(Rewired_HotkeyButtonLongPressed, UpdateLoopType.Update, InputActionEventType.ButtonLongPressed, (int)Actions.Hotkey5);
            input.AddInputEventDelegate(Rewired_HotkeyButtonReleased, UpdateLoopType.Update, InputActionEventType.ButtonJustReleased, (int)Actions.Hotkey5);
            input.AddInputEventDelegate(Rewired_HotkeyButtonPressed, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, (int)Actions.Hotkey6);
            input.AddInputEventDelegate(Rewired_HotkeyButtonLongPressed, UpdateLoopType.Update, InputActionEventType.ButtonLongPressed, (int)Actions.Hotkey6);
            input.AddInputEventDelegate(Rewired_HotkeyButtonReleased, UpdateLoopType.Update, InputActionEventType.ButtonJustReleased, (int)Actions.Hotkey6);
            input.AddInputEventDelegate(Rewired_HotkeyButtonPressed, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, (int)Actions.Hotkey7);
            input.AddInputEventDelegate(Rewired_HotkeyButtonLongPressed, UpdateLoopType.Update, InputActionEventType.ButtonLongPressed, (int)Actions.Hotkey7);
            input.AddInputEventDelegate(Rewired_HotkeyButtonReleased, UpdateLoopType.Update, InputActionEventType.ButtonJustReleased, (int)Actions.Hotkey7);
            input.AddInputEventDelegate(Rewired_HotkeyButtonPressed, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, (int)Actions.Hotkey8);
            input.AddInputEventDelegate(Rewired_HotkeyButtonLongPressed, UpdateLoopType.Update, InputActionEventType.ButtonLongPressed, (int)Actions.Hotkey8);
            input.AddInputEventDelegate(Rewired_HotkeyButtonReleased, UpdateLoopType.Update, InputActionEventType.ButtonJustReleased, (int)Actions.Hotkey8);
            input.AddInputEventDelegate(Rewired_HotkeyButtonPressed, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, (int)Actions.Hotkey9);
            input.AddInputEventDelegate(Rewired_HotkeyButtonLongPressed, UpdateLoopType.Update, InputActionEventType.ButtonLongPressed, (int)Actions.Hotkey9);
            input.AddInputEventDelegate(Rewired_HotkeyButtonReleased, UpdateLoopType.Update, InputActionEventType.ButtonJustReleased, (int)Actions.Hotkey9);
            input.AddInputEventDelegate(Rewired_HotkeyButtonPressed, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, (int)Actions.Hotkey10);
            input.AddInputEventDelegate(Rewired_HotkeyButtonLongPressed, UpdateLoopType.Update, InputActionEventType.ButtonLongPressed, (int)Actions.Hotkey10);
            input.AddInputEventDelegate(Rewired_HotkeyButtonReleased, UpdateLoopType.Update, InputActionEventType.ButtonJustReleased, (int)Actions.Hotkey10);
            input.AddInputEventDelegate(Rewired_HotkeyButtonPressed, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, (int)Actions.Hotkey11);
            input.AddInputEventDelegate(Rewired_HotkeyButtonLongPressed, UpdateLoopType.Update, InputActionEventType.ButtonLongPressed, (int)Actions.Hotkey11);
            input.AddInputEventDelegate(Rewired_HotkeyButtonReleased, UpdateLoopType.Update, InputActionEventType.ButtonJustReleased, (int)Actions.Hotkey11);
        }
        
        /// <summary>
        /// Unsubscribe to rewired input events.
        /// </summary>
        /// <param name="input">The player's input.</param>
        private void UnsubscribeFromInputEvents(Rewired.Player input)
        {
            if (input == null) return;
            // Each removal must repeat the handler, loop type, event type and action used when
            // subscribing, or the delegate stays registered.
            input.RemoveInputEventDelegate(Rewired_HotkeyButtonPressed, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, (int)Actions.Hotkey1);
            input.RemoveInputEventDelegate(Rewired_HotkeyButtonLongPressed, UpdateLoopType.Update, InputActionEventType.ButtonLongPressed, (int)Actions.Hotkey1);
            input.RemoveInputEventDelegate(Rewired_HotkeyButtonReleased, UpdateLoopType.Update, InputActionEventType.ButtonJustReleased, (int)Actions.Hotkey1);            
            input.RemoveInputEventDelegate(Rewired_HotkeyButtonPressed, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, (int)Actions.Hotkey3);
            input.RemoveInputEventDelegate(Rewired_HotkeyButtonLongPressed, UpdateLoopType.Update, InputActionEventType.ButtonLongPressed, (int)Actions.Hotkey3);
            input.RemoveInputEventDelegate(Rewired_HotkeyButtonReleased, UpdateLoopType.Update, InputActionEventType.ButtonJustReleased, (int)Actions.Hotkey3);
            input.RemoveInputEventDelegate(Rewired_HotkeyButtonPressed, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, (int)Actions.Hotkey4);
            input.RemoveInputEventDelegate(Rewired_HotkeyButtonLongPressed, UpdateLoopType.Update, InputActionEventType.ButtonLongPressed, (int)Actions.Hotkey4);
            input.RemoveInputEventDelegate(Rewired_HotkeyButtonReleased, UpdateLoopType.Update, InputActionEventType.ButtonJustReleased, (int)Actions.Hotkey4);
            input.RemoveInputEventDelegate(Rewired_HotkeyButtonPressed, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, (int)Actions.Hotkey5);
            input.RemoveInputEventDelegate(Rewired_HotkeyButtonLongPressed, UpdateLoopType.Update, InputActionEventType.ButtonLongPressed, (int)Actions.Hotkey5);
            input.RemoveInputEventDelegate(Rewired_HotkeyButtonReleased, UpdateLoopType.Update, InputActionEventType.ButtonJustReleased, (int)Actions.Hotkey5);
            input.RemoveInputEventDelegate(Rewired_HotkeyButtonPressed, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, (int)Actions.Hotkey6);
            input.RemoveInputEventDelegate(Rewired_HotkeyButtonLongPressed, UpdateLoopType.Update, InputActionEventType.ButtonLongPressed, (int)Actions.Hotkey6);
            input.RemoveInputEventDelegate(Rewired_HotkeyButtonReleased, UpdateLoopType.Update, InputActionEventType.ButtonJustReleased, (int)Actions.Hotkey6);
            input.RemoveInputEventDelegate(Rewired_HotkeyButtonPressed, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, (int)Actions.Hotkey7);
            input.RemoveInputEventDelegate(Rewired_HotkeyButtonLongPressed, UpdateLoopType.Update, InputActionEventType.ButtonLongPressed, (int)Actions.Hotkey7);
            input.RemoveInputEventDelegate(Rewired_HotkeyButtonReleased, UpdateLoopType.Update, InputActionEventType.ButtonJustReleased, (int)Actions.Hotkey7);
            input.RemoveInputEventDelegate(Rewired_HotkeyButtonPressed, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, (int)Actions.Hotkey8);
            input.RemoveInputEventDelegate(Rewired_HotkeyButtonLongPressed, UpdateLoopType.Update, InputActionEventType.ButtonLongPressed, (int)Actions.Hotkey8);
            input.RemoveInputEventDelegate(Rewired_HotkeyButtonReleased, UpdateLoopType.Update, InputActionEventType.ButtonJustReleased, (int)Actions.Hotkey8);
            input.RemoveInputEventDelegate(Rewired_HotkeyButtonPressed, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, (int)Actions.Hotkey9);
            input.RemoveInputEventDelegate(Rewired_HotkeyButtonLongPressed, UpdateLoopType.Update, InputActionEventType.ButtonLongPressed, (int)Actions.Hotkey9);
            input.RemoveInputEventDelegate(Rewired_HotkeyButtonReleased, UpdateLoopType.Update, InputActionEventType.ButtonJustReleased, (int)Actions.Hotkey9);
            input.RemoveInputEventDelegate(Rewired_HotkeyButtonPressed, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, (int)Actions.Hotkey10);
            input.RemoveInputEventDelegate(Rewired_HotkeyButtonLongPressed, UpdateLoopType.Update, InputActionEventType.ButtonLongPressed, (int)Actions.Hotkey10);
            input.RemoveInputEventDelegate(Rewired_HotkeyButtonReleased, UpdateLoopType.Update, InputActionEventType.ButtonJustReleased, (int)Actions.Hotkey10);
            input.RemoveInputEventDelegate(Rewired_HotkeyButtonPressed, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, (int)Actions.Hotkey11);
            input.RemoveInputEventDelegate(Rewired_HotkeyButtonLongPressed, UpdateLoopType.Update, InputActionEventType.ButtonLongPressed, (int)Actions.Hotkey11);
            input.RemoveInputEventDelegate(Rewired_HotkeyButtonReleased, UpdateLoopType.Update, InputActionEventType.ButtonJustReleased, (int)Actions.Hotkey11);
        }

        #endregion

        #region Options

        /// <summary>
        /// Load the options from the <seealso cref="GeneralSettings"/> class.
        /// </summary>
        private void LoadOptions()
        {
            // When the bar is always shown, it no longer follows the radial menu, so the handlers
            // are detached and the bar is shown at once.
            if (Options.GeneralSettings.AlwaysShowHotkeyBar)
            {
                if (_subbedToInventoryEvents)
                {
                    _inventoryRadialMenu.View.ShowView -= Show;
                    _inventoryRadialMenu.View.HideView -= Hide;
                    _subbedToInventoryEvents = false;
                }
                view.Show();
            }
            else
            {
                // Otherwise the bar is visible only while the radial menu view is open: the
                // handlers are attached once and the bar starts hidden.
                if (!_subbedToInventoryEvents)
                {
                    _inventoryRadialMenu.View.ShowView += Show;
                    _inventoryRadialMenu.View.HideView += Hide;
                    _subbedToInventoryEvents = true;
                }
                view.Hide();
            }
        }
        #endregion

        #region Events.

        /// <summary>
        /// Subscribes to the event OptionsAppliedEvent.
        /// Reloads the options when they have been applied.
        /// </summary>
        /// <param name="e">The event pointer.</param>
        private void EventManager_OptionsApplied(OptionsAppliedEvent e)
        {
            // Runs on every options apply; the subscription flag keeps repeated calls from
            // stacking handlers.
            LoadOptions();
        }

        /// <summary>
        /// Subscribes to the event QuickAccessSlotUnlockedEvent.
        /// </summary>
        /// <param name="e">The event pointer.</param>
        private void EventManager_QuickAccessSlotUnlocked(QuickAccessSlotUnlockedEvent e)
        {
            // The event is global, so every player's controller receives it; only the matching
            // player's controller acts.
            if (e.PlayerId != _player.Id) return;
            ReplicatedQuickAccessSlotUnlocked(e);
        }

        /// <summary>
        /// Sends the unlocked level to the other peers when in multiplayer, then applies it locally.
        /// </summary>
        /// <param name="e">The event pointer.</param>
        private void ReplicatedQuickAccessSlotUnlocked(QuickAccessSlotUnlockedEvent e)
        {
            // Peers receive the level through the message below, so their copy of this player's
            // slots stays in step; the local copy is updated right after.
            if (Game.Mode.IsMultiplayer())
                new ReplicateQuickAccessSlotUnlocked { Level = e.Level, Player = _player }.Post();
            DoQuickAccessSlotUnloked(e.Level);
        }
        
        /// <summary>
        /// When a peer receives it, the level is applied to the controller of the player it names,
        /// which skips the re-post and applies it directly.
        /// </summary>
        private class ReplicateQuickAccessSlotUnlocked : MultiplayerMessage
        {
            [Replicate] public int Level;
            [Replicate] public IPlayer Player;

            public override void OnPeer()
            {
                Player.Hotkeys.DoQuickAccessSlotUnloked(Level);
            }
        }

        /// <summary>
        /// Sets the new level, updates the locked slots and notifies the player.
        /// </summary>
        /// <param name="level">The new level.</param>
        private void DoQuickAccessSlotUnloked(int level)
        {
            // The level is replaced, not raised, and all ten locks are recomputed from it.
            _level = level;
            UpdateLevel();
            LocalizedNotification.Post(_player, NotificationPriority.Immediate, 4.0f, "HOTKEYS_NTF_NEW_SLOTS_UNLOCKED_DESC");
        }
        
        /// <summary>
        /// Subscribes to the event Dropped.
        /// Checks if a pickupable object has been dropped, to clear the slot from being used if that is the case.
        /// </summary>
        /// <param name="obj">The object of the event that was triggered.</param>
        private void Holder_Dropped(IPickupable obj)
        {
            // A dropped item's ID is cleared from every slot, so no slot points at an item the
            // player no longer carries.
            ClearExistingHotkey(obj.ReferenceId);
        }
        #endregion

        #region Rewired.

        /// <summary>
        /// Subscribes to the event ButtonJustPressed.
        /// For every button press set the press time to current time.
        /// </summary>
        /// <param name="eventData">The event.</param>
        private void Rewired_HotkeyButtonPressed(InputActionEventData eventData)
        {                        
            // realtimeSinceStartup ignores time scale, so the one-second window below holds even
            // when the game is paused or slowed.
            _keyPressTime = Time.realtimeSinceStartup;            
        }

        /// <summary>
        /// Subscribes to the event LongPressed.
        /// For every long button press up to 10 hotkeys can be maped out.
        /// </summary>
        /// <param name="eventData">The event.</param>
        private void Rewired_HotkeyButtonLongPressed(InputActionEventData eventData)
        {            
            // An unmapped action (-1) or a locked slot cancels the press, so the release that
            // follows does nothing either.
            var number = GetHotkeyNumber(eventData.actionId);
            if (number == -1 || _hotkeys[number].Locked.Value)
            {
                _keyPressTime = 0;
                return;
            }

            IHotkeySource source;
            // While the radial menu is open, the item it shows is assigned; otherwise the item in
            // hand is assigned. Both are read through IHotkeySource.CurrentObject.
            if (_inventoryRadialMenu.View.Visible)
                source = _inventoryRadialMenu;
            else
                source = _player.Holder;

            ReplicatedDoHotkeyAssignment(number, source.CurrentObject);
            // Setting 0 makes the later release test realtimeSinceStartup < 1, which is false
            // after the first second, so a long press never also selects.
            _keyPressTime = 0;
        }

        /// <summary>
        /// Sends the hotkey assignment to the other peers when in multiplayer, then applies it locally.
        /// </summary>
        /// <param name="number">The number of the hotkeys from 0 - 9.</param>
        /// <param name="obj">The object that will be assigned if any.</param>
        private void ReplicatedDoHotkeyAssignment(int number, IPickupable obj)
        {
            // Same pattern as the level unlock: post to peers when in multiplayer, then apply
            // locally.
            if (Game.Mode.IsMultiplayer())
                new ReplicateDoHotkeyAssignment { Player = _player, Number = number, Obj = obj }.Post();
            DoHotkeyAssignment(number, obj);
        }

        /// <summary>
        /// On a receiving peer it calls DoHotkeyAssignment on the named player's controller with
        /// the replicated slot number and item.
        /// </summary>
        private class ReplicateDoHotkeyAssignment : MultiplayerMessage
        {
            [Replicate] public IPlayer Player;
            [Replicate] public int Number;
            [Replicate] public IPickupable Obj;

            public override void OnPeer()
            {
                Player.Hotkeys.DoHotkeyAssignment(Number, Obj);
            }
        }
        
        /// <summary>
        /// Subscribes to the event ButtonJustReleased.
        /// Checks if the pressed hotkey was quick to be trigger that event.
        /// </summary>
        /// <param name="eventData">The event.</param>
        private void Rewired_HotkeyButtonReleased(InputActionEventData eventData)
        {
            // Example: pressed at 100.0 and released at 100.4 gives 100.4 < 101.0, so the slot
            // fires; released at 101.2, or after a long press reset the time to 0, it does not.
            if (Time.realtimeSinceStartup < _keyPressTime + 1f)
            {
                // Do hotkey.
                var number = GetHotkeyNumber(eventData.actionId);
                if (number != -1 && !_hotkeys[number].Locked.Value)
                    DoHotkey(number);
            }
            _keyPressTime = 0;
        }

        /// <summary>
        /// Hotkeys are ignored while any game-input handler is active; both selecting and assigning
        /// check this first.
        /// </summary>
        private bool BlockHotkeyInput()
        {
            return _player.GameInput.CurrentHandler != null;
        }
        
        /// <summary>
        /// Selects the object refrenced by the hotkey.
        /// This will only happen it when the player has this object in their inventory or toolbelt.
        /// </summary>
        /// <param name="number">The number of the hotkeys from 0 - 9.</param>
        private void DoHotkey(int number)
        {
            // A slot with a default reference ID counts as empty.
            if (BlockHotkeyInput()) return;
            var referenceId = _hotkeys[number].ReferenceId;
            if (referenceId.IsDefault())
                return; // Do nothing if empty.
            
            // The item is searched in the holder's storage by reference ID; the extra argument
            // passes the ID into the lambda instead of capturing it.
            var obj = _player.Holder.Storage.GetStored().FirstOrDefault_NonAlloc(
                (item, id) => item.ReferenceId.Equals(id),
                referenceId);            

            // If the item is not stored but is already in hand, the press does nothing; only when
            // it is found in neither place does the view show a failure.
            if (obj.IsNullOrDestroyed())
            {
                if (!_player.Holder.CurrentObject.IsNullOrDestroyed())
                {
                    if (_player.Holder.CurrentObject.ReferenceId.Equals(referenceId)) return;
                }
                view.OnAssignmentFailed();
                return;                
            }
            // Selection goes through the holder's replicated path, so selecting is synced by the
            // holder, not by this class.
            _player.Holder.ReplicatedSelect(obj);
        }
        
        /// <summary>
        /// Sets the current carried object to the hotkey.
        /// If the same object assignment will be remove, by doing so no need for the "remove hotkey event".
        /// </summary>
        /// <param name="number">The number of the hotkeys from 0 - 9.</param>
        /// <param name="obj">The object that will be assigned if any.</param>
        private void DoHotkeyAssignment(int number, IPickupable obj)
        {      
            // The check also runs when a peer applies a replicated assignment, on that machine's
            // copy of the player.
            if (BlockHotkeyInput()) return;
            // If there is no object, signal the failed assignment.
            if (obj.IsNullOrDestroyed())
            {
                view?.OnAssignmentFailed();
                return;
            }

            // remove assignment if already set.
            var existing = _hotkeys[number];            
            // Assigning the item that a slot already holds toggles it off, so no separate remove
            // action is needed.
            if (existing.ReferenceId.Equals(obj.ReferenceId))
            {
                ClearHotkey(existing);
                view?.OnAssignmentRemoved();
                return;
            }
            // An item occupies at most one slot: for example, moving an item from slot 2 to slot 5
            // clears slot 2 first, then fills slot 5.
            ClearExistingHotkey(obj.ReferenceId);
            _hotkeys[number].ReferenceId = obj.ReferenceId;
            _hotkeys[number].CraftingType.Value = obj.CraftingType;
            view?.OnAssignmentCreated();
        }
        #endregion
        
        /// <summary>
        /// Shows the view, used in radial menu inventory events.
        /// </summary>
        public void Show() => view.Show();
        
        /// <summary>
        /// Hide the view, used in radial menu inventory events.
        /// </summary>
        public void Hide() => view.Hide();

        /// <summary>
        /// Clears a reference in a hotkey replacing it to an empty (default) hotkey.
        /// </summary>
        /// <param name="hotkeyData">The hotkey to clear it's data from.</param>
        private void ClearHotkey(HotkeyData hotkeyData)
        {            
            // The Locked flag is left as it is; only the reference and the crafting type are
            // reset.
            hotkeyData.ReferenceId = default;
            hotkeyData.CraftingType.Value = CraftingType.Empty;            
        }
        
        /// <summary>
        /// Clears every hotkey that references the given ID.
        /// </summary>
        /// <param name="referenceId">The ID to look for.</param>        
        private void ClearExistingHotkey(MiniGuid referenceId)
        {
            // Every slot is checked, so duplicate references (for example from loaded data) are
            // all cleared.
            foreach(var hotkey in _hotkeys)
            {
                if (hotkey.ReferenceId.Equals(referenceId))
                    ClearHotkey(hotkey);
            }            
        }

        /// <summary>
        /// Based on the level unlock slots.
        /// </summary>
        private void UpdateLevel()
        {
            // The thresholds rise with the index, so unlocked slots always form a prefix: level 1
            // unlocks 1 slot, level 2 unlocks 3, level 3 unlocks 6 and level 4 unlocks 10. For
            // example, level 3 leaves indexes 0-5 open and 6-9 locked.
            _hotkeys[0].Locked.Value = _level < 1;
            _hotkeys[1].Locked.Value = _level < 2;
            _hotkeys[2].Locked.Value = _level < 2;
            _hotkeys[3].Locked.Value = _level < 3;
            _hotkeys[4].Locked.Value = _level < 3;
            _hotkeys[5].Locked.Value = _level < 3;
            _hotkeys[6].Locked.Value = _level < 4;
            _hotkeys[7].Locked.Value = _level < 4;
            _hotkeys[8].Locked.Value = _level < 4;
            _hotkeys[9].Locked.Value = _level < 4;
        }        
        
        /// <summary>
        /// Checking every action container for the one it needs.
        /// </summary>
        /// <param name="actionId">The active id of the action.</param>
        /// <returns>The number belonging to that action or if nothing -1.</returns>
        private int GetHotkeyNumber(int actionId)
        {            
            // Actions map to array indexes in order, skipping Hotkey2: Hotkey1 is index 0, Hotkey3
            // is index 1, and so on up to Hotkey11, which is index 9 (labelled 0 by Awake).
            switch (actionId)
            {
                case (int)Actions.Hotkey1:
                    return 0;
                case (int)Actions.Hotkey3:
                    return 1;
                case (int)Actions.Hotkey4:
                    return 2;
                case (int)Actions.Hotkey5:
                    return 3;
                case (int)Actions.Hotkey6:
                    return 4;
                case (int)Actions.Hotkey7:
                    return 5;
                case (int)Actions.Hotkey8:
                    return 6;
                case (int)Actions.Hotkey9:
                    return 7;
                case (int)Actions.Hotkey10:
                    return 8;
                case (int)Actions.Hotkey11:
                    return 9;
                default:
                    return -1;
            }                        
        }

        #region Saving & Loading.

        /// <summary>
        /// Save the hotkeys to JSON.
        /// </summary>
        public JObject Save()
        {
            // The crafting type is not written; DeferredLoad rebuilds it from the item it finds by
            // ID.
            JObject data = new JObject();
            data.AddField("Level", _level);
            var hotkeysJson = new JObject();
            for (var i = 0; i < _hotkeys.Length; i++)
            {
                var hotkey = _hotkeys[i];
                var hotkeyJson = new JObject();
                hotkeyJson.AddField(nameof(hotkey.Locked), hotkey.Locked.Value);
                // The ID is saved as a string and read back with ToMiniGuid; an empty slot is
                // saved as the default ID.
                hotkeyJson.AddField(nameof(hotkey.ReferenceId), hotkey.ReferenceId.ToString());
                hotkeysJson.Add(hotkeyJson);
            }
            data.AddField("Hotkeys", hotkeysJson);
            return data;
        }

        /// <summary>
        /// Load the hotkeys from JSON.
        /// </summary>
        /// <param name="data">The JSON file with the data.</param>
        public void Load(JObject data)
        {
            // The locks come from the level right away, so they are set even if the deferred slot
            // load times out.
            _level = data.GetField("Level").GetValue<int>();
            UpdateLevel();
            var hotkeysData = data.GetField("Hotkeys");
            // References can only be resolved once the player's items exist, so they are filled in
            // a coroutine that waits for loading.
            MEC.Timing.RunCoroutine(DeferredLoad(hotkeysData));
        }

        /// <summary>
        /// Delayed loading all the holding objects need to be set.
        /// </summary>
        /// <param name="hotkeysData">The JSON hotkeys data.</param>
        private IEnumerator<float> DeferredLoad(JObject hotkeysData)
        {
            // Unscaled time, so the timeout runs even while time scale is zero.
            var startTime = Time.unscaledTime;
            while (!_player.Inventory.Loaded || !_player.Holder.Loaded)
            {
                // After GlobalTimeout seconds the error is logged with the slot storage's load
                // state, and no references are restored.
                if (Time.unscaledTime > startTime + PlayerRegistry.LocalPeer.GlobalTimeout)
                {
                    MultiplayerMng.LogError($"Timeout while waiting for Holder & Inventory ({_player.Inventory.GetSlotStorage().LoadState}) to load.", null);
                    yield break;
                }
                // Yields 0 to wait one frame before checking the load flags again.
                yield return 0f;
            }

            // Candidates are the inventory slot storage plus the held item, so a slot whose item
            // was in hand at save time is restored.
            var objects = new List<IPickupable>();
            objects.AddRange(_player.Inventory.GetSlotStorage().GetStored());
            if (!_player.Holder.CurrentObject.IsNullOrDestroyed())
                objects.Add(_player.Holder.CurrentObject);
            
            for (var i = 0; i < hotkeysData.Children.Count; i++)
            {
                var hotkeyData = hotkeysData.Children[i];
                var locked = hotkeyData.GetField(nameof(HotkeyData.Locked)).GetValue<bool>();
                // Stopping at the first locked slot relies on UpdateLevel's prefix order: every
                // later slot is locked as well.
                if (locked)
                    break; // the rest will be locked too.

                _hotkeys[i].Locked.Value = locked;
                var reference = hotkeyData.GetField(nameof(HotkeyData.ReferenceId)).GetValue<string>().ToMiniGuid();
                
                // Empty slots are skipped and keep their current contents.
                if (reference.IsDefault())
                    continue;

                var pickupable = objects.FirstOrDefault_NonAlloc(
                    (o, id) => o.ReferenceId.Equals(id),
                    reference);

                // A saved ID with no matching item is dropped, so the slot is not pointed at an
                // item that is gone.
                if (pickupable.IsNullOrDestroyed()) 
                    continue;
                
                _hotkeys[i].ReferenceId = reference;
                _hotkeys[i].CraftingType.Value = pickupable.CraftingType;                
            }            
        }

        #endregion
    }
}
