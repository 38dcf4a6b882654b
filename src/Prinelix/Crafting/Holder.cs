/*
 * Manages what one player carries: a single current object parented to the holding container and
 * held by the character, plus a slot storage for everything else. Pick-up requests arrive from the
 * interacter's fall-through event or from this component's pick-up game action. They pass
 * CanPickup, which checks every registered player, then run a coroutine that may animate before it
 * selects or stores the item and may reload the held object. Input and public Replicated* methods
 * post a multiplayer message when in multiplayer and then run the same local method, so peers
 * repeat the action in OnPeer. Initialize and SetPlayer must run before input polling or
 * game-action queries, since both dereference the controller and the player.
 */
using UnityEngine;
using UdpKit;
using System.Collections;
using Renmelia;
using Prinelix.Serialization.Json;
using Prinelix.Serialization;
using UnityEngine.Events;
using System.Collections.Generic;
using Renmelia.Achievements;
using static Renmelia.MultiplayerZoneSync;
using Sirenix.OdinInspector;
using Prinelix.Utilities;

namespace Prinelix.Crafting
{
    public class Holder : SerializedMonoBehaviour, IHolder, INeedPlayerComponent, IHotkeySource, IGameInputHandler, IGameActionProvider, global::ISaveable
    {
        /// <summary>
        /// Cleared by SetEnabled(false) to stop CheckInput and fall-through pickups; the pick-up
        /// game action path does not read it.
        /// </summary>
        private bool _poll = true;

        [SerializeField]
        private Transform _holdingContainer;

        /// <summary>
        /// An interface-typed field, set in the inspector through Odin serialization; Awake turns
        /// it into the storage used by every other method.
        /// </summary>
        [SerializeField]
        private ISlotStorageProvider<IPickupable> _storageProvider;
        private ISlotStorage<IPickupable> _storage;
        public ISlotStorage<IPickupable> Storage { get { return _storage; } }

        /// <summary>
        /// Stays false until Load finishes; when a held object was saved, it only becomes true
        /// inside the load callback after that object is selected.
        /// </summary>
        private bool _loaded;
        public bool Loaded { get { return _loaded; } }

        /// <summary>
        /// The item in hands; null or destroyed means empty hands. Select pops an item out of
        /// storage before it becomes current.
        /// </summary>
        private IPickupable _currentObject;
        public IPickupable CurrentObject { get { return _currentObject; } }

        /// <summary>
        /// Set for the length of Pickup_Sequence so CanPickup on every holder refuses the same item
        /// while the pickup animation is still playing.
        /// </summary>
        private IPickupable _currentlyPicking;

        public event System.Action<IPickupable> PickedUp;
        protected virtual void OnPickedUp(IPickupable pickupable)
        {
            this.PickedUp?.Invoke(pickupable);
        }

        public event System.Action<IPickupable> Dropped;
        protected virtual void OnDropped(IPickupable pickupable)
        {
            this.Dropped?.Invoke(pickupable);
        }

        [SerializeField]
        private EventItemProxies _proxies;
        public EventItemProxies Proxies { get { return _proxies; } }

        /// <summary>
        /// Gets _gameAction appended on each SetPlayer call and is returned whole by GetGameActions
        /// when the aimed object can be picked up.
        /// </summary>
        private List<IGameAction> _gameActions = new List<IGameAction>();
        private GameAction _gameAction = new GameAction();
        private IPlayer _player;
        IPlayer INeedPlayerComponent.Player { get { return _player; } }
        private IDynamicParentProvider _dynamicParenter;

        private IGameInputController _controller;

        [SerializeField]
        private UnityEvent _onGatheredResources;
        public UnityEvent OnGatheredResources { get { return _onGatheredResources; } }
        /// <summary>
        /// Counts pickups for the tutorial objective until _objectiveComplete stops it.
        /// </summary>
        private int _objectResourceCount;
        private bool _objectiveComplete;

        /// <summary>
        /// Storage has to exist before anything can Select, Push or Pop, which is why it is
        /// resolved here rather than in Start.
        /// </summary>
        private void Awake()
        {
            this._storage = this._storageProvider.GetSlotStorage();
            this._storage.SelectionChanged += this.Storage_SelectionChanged;
            this._storage.Pushed += this.Storage_Pushed;
        }

        private void Start()
        {
            // The parent given to dropped items; it may be absent, and Drop then passes a null
            // parent.
            _dynamicParenter = FindObjectOfType<StrandedWorld>();
        }

        /// <summary>
        /// Fall-through from the interacter is the trigger for ordinary pickups, so it is
        /// subscribed here together with a raycast filter built from the holding container.
        /// </summary>
        public void Initialize(IGameInputController controller)
        {
            this._controller = controller;
            this._controller.Interacter.InteractingFellThrough += this.Interacter_InteractingFellThrough;
            this._controller.Raycaster.SetFilter(new HoldingRaycastFilter(this._holdingContainer));
        }

        /// <summary>
        /// Registers for input polling and climbing events and configures the pick-up action
        /// offered by GetGameActions.
        /// </summary>
        public void SetPlayer(IPlayer player)
        {
            this._player = player;
            this._player.GameInput.Subscribe(this);

            // Climbing hides the held item and shows it again when climbing ends.
            this._player.Movement.BeginClimbing += this.PlayerMovement_BeginClimbing;
            this._player.Movement.EndClimbing += this.PlayerMovement_EndClimbing;

            this._gameAction.PlayerActionRequiredDescription = "PLAYER_ACTION_PRESS";
            this._gameAction.ElementRequiredId = 9;
            this._gameAction.ResultingActionDescription = "PLAYER_ACTION_PICK_UP";
            this._gameAction.Action = this.Pickup_GameAction;
            this._gameActions.Add(this._gameAction);
        }

        public void SetEnabled(bool enabled)
        {
            this._poll = enabled;
        }

        /// <summary>
        /// Each source is checked before unsubscribing because the player, storage or controller
        /// may already be gone when this component is destroyed; leaving handlers attached would
        /// let them call into a destroyed holder.
        /// </summary>
        private void OnDestroy()
        {
            if (BravaNia.IsValid(this._player))
            {
                if (this._player.GameInput != null)
                {
                    this._player.GameInput.Unsubscribe(this);
                }
                if (this._player.Movement != null)
                {
                    this._player.Movement.BeginClimbing -= this.PlayerMovement_BeginClimbing;
                    this._player.Movement.EndClimbing -= this.PlayerMovement_EndClimbing;
                }
            }
            if (BravaNia.IsValid(this._storage))
            {
                this._storage.SelectionChanged -= this.Storage_SelectionChanged;
                this._storage.Pushed -= this.Storage_Pushed;
            }
            if (BravaNia.IsValid(this._controller))
            {
                this._controller.Interacter.InteractingFellThrough -= this.Interacter_InteractingFellThrough;
            }
        }

        private void PlayerMovement_BeginClimbing()
        {
            this.HideCurrent();
        }

        private void PlayerMovement_EndClimbing()
        {
            this.ShowCurrent();
        }

        /// <summary>
        /// Only the owning player's input counts. The else-if chain handles at most one action per
        /// frame, in the order switch, drop, free hands.
        /// </summary>
        public void CheckInput()
        {
            if (!this._poll || !this._player.IsOwner)
            {
                return;
            }

            if (this._player.Input.GetButtonDown(RewiredAction.Switch_Item))
            {
                this.ReplicatedSwitchCurrent();
            }
            else if (this._player.Input.GetButtonDown(RewiredAction.Drop_Item))
            {
                this.ReplicatedDropCurrent();
            }
            else if (this._player.Input.GetButtonDown(RewiredAction.Free_Hands))
            {
                this.ReplicatedSelectHands();
            }
        }

        /// <summary>
        /// Returns null, not an empty list, when the aimed object is missing, not pickable, or
        /// already in hands.
        /// </summary>
        IEnumerable<IGameAction> IGameActionProvider.GetGameActions()
        {
            IPickupable pickupable = this._controller.Raycaster.CurrentObject as IPickupable;
            if (this.IsValidPickupable(pickupable))
            {
                return this._gameActions;
            }
            return null;
        }

        /// <summary>
        /// Raised by the interacter on a short press, or on a press when it offers no actions; this
        /// is the usual way an aimed item gets picked up.
        /// </summary>
        private void Interacter_InteractingFellThrough()
        {
            if (!this._poll)
            {
                return;
            }

            IPickupable pickupable = this._controller.Raycaster.CurrentObject as IPickupable;
            if (this.IsValidPickupable(pickupable))
            {
                this.PostReplicatedPickup(pickupable);
            }
        }

        /// <summary>
        /// Always animates, unlike SwitchCurrent, which picks up without animation.
        /// </summary>
        private void Pickup_GameAction(IBase obj)
        {
            IPickupable pickupable = obj as IPickupable;
            if (this.IsValidPickupable(pickupable))
            {
                this.PostReplicatedPickup(pickupable, true);
            }
        }

        public bool IsPickingUp(IPickupable pickupable)
        {
            return this._currentlyPicking == pickupable || this.CurrentObject == pickupable;
        }

        /// <summary>
        /// Rejects the item if any player, this one included, is dragging it, is mid-pickup with
        /// it, holds it, is crafting with it as material other than as their current craftable, or
        /// is skinning it. It is also rejected while disintegrating, when destroyed, or when picked
        /// up under another owner's id. Only then is room checked: empty hands always have room,
        /// otherwise storage must accept it.
        /// </summary>
        public bool CanPickup(IPickupable pickupable, bool notification = true)
        {
            // Loop over all players to see if inventory is in use
            bool canPickup = true;
            IDisintegratable disintegratable = pickupable as IDisintegratable;
            foreach (IPlayer player in PlayerRegistry.AllPlayers)
            {
                if (player.Dragger.IsDragging && player.Dragger.Draggable == pickupable)
                {
                    canPickup = false;
                }

                if (player.Holder._currentlyPicking == pickupable)
                {
                    canPickup = false;
                }

                if (player.Holder.CurrentObject == pickupable)
                {
                    canPickup = false;
                }

                if (player.Crafter.CurrentCraftable != pickupable && player.Crafter.CraftingWithMaterial(pickupable))
                {
                    canPickup = false;
                }

                if (player.Skinner.CurrentSkinnable == pickupable)
                {
                    canPickup = false;
                }
            }

            if (disintegratable != null && disintegratable.Disintegrating)
            {
                canPickup = false;
            }

            // Make sure this pickupable is still valid
            if (pickupable.IsNullOrDestroyed())
            {
                canPickup = false;
            }
            else if (pickupable.IsPickedUp && pickupable.OwnerId != this._player.Id)
            {
                canPickup = false;
            }

            // Check the room
            if (canPickup)
            {
                canPickup = this._currentObject.IsNullOrDestroyed() || this._storage.CanPush(pickupable, notification);
            }
            else
            {
                // Result ignored; the notification flag is still passed on to storage when the
                // item was rejected for another reason.
                this._storage.CanPush(pickupable, notification);
            }

            // Report back the status
            return canPickup;
        }

        /// <summary>
        /// True means the pickup coroutine started, not that the item ended up in hands or storage.
        /// </summary>
        public bool Pickup(IPickupable pickupable, bool animate = true)
        {
            if (this.CanPickup(pickupable))
            {
                this.StartCoroutine(this.Pickup_Sequence(pickupable, animate));
                return true;
            }
            return false;
        }

        /// <summary>
        /// Claims the controller for this handler, so other handlers wait, for the whole sequence,
        /// and releases it at the end.
        /// </summary>
        private IEnumerator Pickup_Sequence(IPickupable pickupable, bool animate)
        {
            this._controller.CurrentHandler = this;
            this._currentlyPicking = pickupable;
            if (animate)
            {
                this._player.Character.Animater.PlayPickupAnimation();
                // After the 0.3 s wait the item may have been destroyed or deactivated, which is
                // why it is checked again before being taken.
                yield return new WaitForSeconds(0.3f);
            }
            if (!pickupable.IsNullOrDestroyed() && pickupable.gameObject.activeInHierarchy)
            {
                this.PickupCallback(pickupable);
                // Reload receives the new item as possible ammunition for the held reloadable;
                // when nothing starts, it returns null, and yielding null resumes on the next
                // frame.
                yield return this.Reload(pickupable);
            }
            this._controller.CurrentHandler = null;
            this._currentlyPicking = null;
        }

        /// <summary>
        /// Empty hands take the item directly; otherwise it goes into storage. Both branches fire
        /// PickedUp and count toward the tutorial.
        /// </summary>
        private void PickupCallback(IPickupable pickupable)
        {
            if (this._currentObject.IsNullOrDestroyed())
            {
                this.Select(pickupable);
            }
            else
            {
                this._storage.Push(pickupable);
            }

            this.OnPickedUp(pickupable);
            this.CheckTutorialObjective();
        }

        public void DropCurrent()
        {
            this.DropAndPop(ref this._currentObject);
        }

        /// <summary>
        /// A knocked-out player cannot drop. The reference is copied first because Drop clears the
        /// caller's variable through ref, and PopNext needs the dropped item.
        /// </summary>
        private void DropAndPop(ref IPickupable pickupable)
        {
            if (pickupable.IsNullOrDestroyed() || this._player.Statistics.KnockedOut)
            {
                return;
            }
            IPickupable tempPickupable = pickupable;
            this.Drop(ref pickupable);
            this._storage.PopNext(tempPickupable);
            this._controller.Raycaster.Reset();
        }

        /// <summary>
        /// Puts the item back into the world: reactivates it if it was hidden, such as while
        /// climbing, detaches it, reparents it to the dynamic parent, and clears the holder and
        /// owner. Passing _currentObject by ref empties the hands.
        /// </summary>
        private void Drop(ref IPickupable pickupable)
        {
            if (pickupable.IsNullOrDestroyed())
            {
                return;
            }

            if (!pickupable.gameObject.activeInHierarchy)
            {
                pickupable.gameObject.SetActive(true);
            }
            pickupable.Release();
            pickupable.transform.parent = null;
            pickupable.TransformParent = this._dynamicParenter?.GetParent();
            pickupable.Parent();
            pickupable.Hold(false);
            pickupable.SetOwner(null);
            this._player.Character.Hold(null);

            this.OnDropped(pickupable);

            pickupable = null;
        }

        /// <summary>
        /// Needs something in hands and a valid aimed item; the held item is dropped first, then
        /// the aimed item is picked up without animation.
        /// </summary>
        private void SwitchCurrent()
        {
            if (this._currentObject.IsNullOrDestroyed())
            {
                return;
            }

            IPickupable pickupable = this._controller.Raycaster.CurrentObject as IPickupable;
            if (this.IsValidPickupable(pickupable))
            {
                this.Drop(ref this._currentObject);
                this.Pickup(pickupable, false);
            }
        }

        /// <summary>
        /// The held item never counts as valid, so aiming at your own held item offers no pickup.
        /// </summary>
        private bool IsValidPickupable(IPickupable pickupable)
        {
            return !pickupable.IsNullOrDestroyed() && pickupable.CanPickUp && this._currentObject != pickupable;
        }

        public void HideCurrent()
        {
            this.HidePickupable(this._currentObject);
        }

        public void ShowCurrent()
        {
            this.ShowPickupable(this._currentObject);
        }

        /// <summary>
        /// Checks activeSelf, so items already inactive are left alone.
        /// </summary>
        private void HidePickupable(IPickupable pickupable)
        {
            if (!pickupable.IsNullOrDestroyed())
            {
                if (pickupable.gameObject.activeSelf)
                {
                    pickupable.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Reactivated items also get SetLOD(0).
        /// </summary>
        private void ShowPickupable(IPickupable pickupable)
        {
            if (!pickupable.IsNullOrDestroyed())
            {
                if (!pickupable.gameObject.activeSelf)
                {
                    pickupable.gameObject.SetActive(true);
                    pickupable.SetLOD(0);
                }
            }
        }

        /// <summary>
        /// Counts active event proxies as holding something even when hands are empty.
        /// </summary>
        public bool CheckCurrent()
        {
            return this._currentObject != null || this._proxies.CheckProxiesActive();
        }

        public void ReleaseAndDestroyCurrent()
        {
            if (!this._currentObject.IsNullOrDestroyed())
            {
                this.ReleaseAndDestroy(this._currentObject);
            }
        }

        /// <summary>
        /// The held item is dropped into the world, while a stored item is only popped from
        /// storage.
        /// </summary>
        private void Release(IPickupable pickupable)
        {
            if (pickupable.IsNullOrDestroyed())
            {
                return;
            }
            if (this._currentObject == pickupable)
            {
                this.DropCurrent();
            }
            else
            {
                this._storage.Pop(pickupable);
            }
        }

        /// <summary>
        /// Releases first so neither hands nor storage still reference the item, then destroys it
        /// through the multiplayer manager with the SAFE delay.
        /// </summary>
        public void ReleaseAndDestroy(IPickupable pickupable)
        {
            if (pickupable.IsNullOrDestroyed())
            {
                return;
            }
            this.Release(pickupable);
            pickupable.transform.CheckForProjectilesInChildren();
            MultiplayerMng.Destroy(pickupable as SaveablePrefab, DestroyDelay.SAFE);
        }

        /// <summary>
        /// Null returns false and the current item returns true with no change. The target is
        /// popped from storage and the old held item pushed in; if that push fails, the target is
        /// pushed back, CanPush is called for the old item, and false is returned with hands
        /// unchanged.
        /// </summary>
        public bool Select(IPickupable pickupable)
        {
            if (pickupable == null)
            {
                return false;
            }
            if (pickupable == this._currentObject)
            {
                return true;
            }
            this._storage.Pop(pickupable);
            if (!this._currentObject.IsNullOrDestroyed() && !this._storage.Push(this._currentObject))
            {
                this._storage.Push(pickupable);
                this._storage.CanPush(this._currentObject);
                return false;
            }

            // While on a ladder the new item is hidden to match the climbing state, and the
            // previously held item is shown.
            if (this._player.Movement.ClimbingLadder)
            {
                this.ShowCurrent();
                this.HidePickupable(pickupable);
            }
            else
            {
                this.ShowPickupable(pickupable);
            }
            this._currentObject = pickupable;
            this._currentObject.SetOwner(this._player);
            this._currentObject.Store();
            this._currentObject.transform.CheckForProjectilesInChildren();
            // Detaching before Parent() and resetting local position, rotation and scale
            // afterwards places the item exactly at the holding container's origin.
            this._currentObject.transform.parent = null;
            this._currentObject.TransformParent = this._holdingContainer;
            this._currentObject.Parent();
            this._currentObject.transform.localRotation = Quaternion.identity;
            this._currentObject.transform.localPosition = Vector3.zero;
            this._currentObject.transform.localScale = Vector3.one;
            this._currentObject.Hold(true);
            this._player.Character.Hold(this._currentObject);

            // Manual reload skips CanReloadWith, so a newly selected reloadable that is not loaded
            // starts reloading.
            this.Reload(null, true);

            this._controller.Raycaster.Reset();
            return true;
        }

        /// <summary>
        /// Hands are cleared only when storage accepts the held item; if storage is full, nothing
        /// changes.
        /// </summary>
        private void SelectHands()
        {
            if (!this._currentObject.IsNullOrDestroyed())
            {
                if (this._storage.Push(this._currentObject))
                {
                    this._player.Character.Hold(null);
                    this._controller.Raycaster.Reset();

                    this._currentObject = null;
                }
            }
        }

        /// <summary>
        /// Fires OnGatheredResources once, on the fifth counted pickup, for example when the count
        /// goes from 4 to 5 and 5 &gt; 4.
        /// </summary>
        private void CheckTutorialObjective()
        {
            if (this._objectiveComplete)
            {
                return;
            }

            this._objectResourceCount++;
            if (this._objectResourceCount > 4)
            {
                this.OnGatheredResources?.Invoke();
                this._objectiveComplete = true;
            }
        }

        /// <summary>
        /// A null or destroyed selection from storage means empty hands.
        /// </summary>
        public void Storage_SelectionChanged(IPickupable pickupable)
        {
            if (pickupable.IsNullOrDestroyed())
            {
                this.SelectHands();
                return;
            }
            this.Select(pickupable);
        }

        private void Storage_Pushed(IPickupable pickupable, bool success) { }

        /// <summary>
        /// Works on the held object, not on the argument: it starts only if the held object is
        /// reloadable and not reloaded, and only if the reload is manual or the held object accepts
        /// the given item. It returns null when nothing starts.
        /// </summary>
        private Coroutine Reload(IPickupable pickupable, bool manual = false)
        {
            IReloadable reloadable = this._currentObject as IReloadable;
            if (!reloadable.IsNullOrDestroyed() && !reloadable.Reloaded)
            {
                if (manual || reloadable.CanReloadWith(pickupable))
                {
                    return this.StartCoroutine(this.Reload_Sequence(reloadable, pickupable));
                }
            }
            return null;
        }

        /// <summary>
        /// Skips the reload animation when the current animation is SPEAR_SECONDARY, but still
        /// claims the controller for the call.
        /// </summary>
        private IEnumerator Reload_Sequence(IReloadable reloadable, IPickupable pickupable)
        {
            this._controller.CurrentHandler = this;
            reloadable.Reload(pickupable);
            if (this._player.Character.Animater.CurrentAnimationType != AnimationType.SPEAR_SECONDARY)
            {
                yield return this._player.Character.Animater.Play(reloadable.ReloadAnimation);
            }
            this._controller.CurrentHandler = null;
        }

        /// <summary>
        /// Posts first, then runs locally. Peers call plain Pickup in OnPeer, so the message is not
        /// broadcast again.
        /// </summary>
        public bool ReplicatedPickup(IPickupable pickupable, bool animate = true)
        {
            if (Game.Mode.IsMultiplayer())
            {
                new ReplicatePickup()
                {
                    Player = this._player,
                    Pickupable = pickupable,
                    Animate = animate
                }.Post();
            }
            return this.Pickup(pickupable, animate);
        }

        /// <summary>
        /// When the player's Id is 1 in multiplayer, nothing happens locally. A PostReplicatePickup
        /// is sent, and the peer that receives it runs ReplicatedPickup, which picks up and
        /// broadcasts.
        /// </summary>
        private void PostReplicatedPickup(IPickupable pickupable, bool animate = true)
        {
            if (this._player.Id == 1 && Game.Mode.IsMultiplayer())
            {
                new PostReplicatePickup()
                {
                    Player = this._player,
                    Pickupable = pickupable,
                    Animate = animate
                }.Post();
                return;
            }
            this.ReplicatedPickup(pickupable, animate);
        }

        /// <summary>
        /// Request message: the receiving peer carries out the pickup through ReplicatedPickup and
        /// so broadcasts it.
        /// </summary>
        private class PostReplicatePickup : I_MultiplayerMessage
        {
            [Replicate]
            public IPlayer Player;
            [I_Replicate]
            public IPickupable Pickupable;
            [Replicate]
            public bool Animate;

            public override void OnPeer()
            {
                this.Player.Holder.ReplicatedPickup(this.Pickupable, this.Animate);
            }
        }

        /// <summary>
        /// Broadcast message: each peer runs the pickup directly, without posting again.
        /// </summary>
        private class ReplicatePickup : I_MultiplayerMessage
        {
            [Replicate]
            public IPlayer Player;
            [I_Replicate]
            public IPickupable Pickupable;
            [Replicate]
            public bool Animate;

            public override void OnPeer()
            {
                this.Player.Holder.Pickup(this.Pickupable, this.Animate);
            }
        }

        public bool ReplicatedSelect(IPickupable pickupable)
        {
            if (Game.Mode.IsMultiplayer())
            {
                new ReplicateSelect()
                {
                    Player = this._player,
                    Pickupable = pickupable,
                }.Post();
            }
            return this.Select(pickupable);
        }

        /// <summary>
        /// One message type for parameterless holder commands; the command travels as one byte
        /// after the base fields.
        /// </summary>
        public class ReplicateHolderCommand : MultiplayerMessage
        {
            [Replicate]
            public IPlayer Player;
            public Command Cmd;

            public override void OnPeer()
            {
                switch (this.Cmd)
                {
                    case Command.SelectHands:
                        this.Player.Holder.SelectHands();
                        break;
                    case Command.DropCurrent:
                        this.Player.Holder.DropCurrent();
                        break;
                }
            }

            /// <summary>
            /// Read must consume fields in the same order Write emits them: base data first, then
            /// the command byte.
            /// </summary>
            public override void Read(UdpPacket packet)
            {
                base.Read(packet);
                this.Cmd = (Command)packet.ReadByte();
            }

            public override void Write(UdpPacket packet)
            {
                base.Write(packet);
                packet.WriteByte((byte)this.Cmd);
            }

            public override string ToString()
            {
                return base.ToString() + string.Format("({0})", this.Cmd);
            }

            /// <summary>
            /// Values are sent as a byte, so only values up to 255 survive the round trip.
            /// </summary>
            public enum Command: int
            {
                SelectHands,
                DropCurrent,
            }
        }

        private class ReplicateSelect : MultiplayerMessage
        {
            [Replicate]
            public IPlayer Player;
            [Replicate]
            public IPickupable Pickupable;

            public override void OnPeer()
            {
                this.Player.Holder.Select(this.Pickupable);
            }
        }

        private void ReplicatedSelectHands()
        {
            if (Game.Mode.IsMultiplayer())
            {
                new ReplicateHolderCommand()
                {
                    Player = this._player,
                    Cmd = ReplicateHolderCommand.Command.SelectHands,
                }.Post();
            }

            this.SelectHands();
        }

        /// <summary>
        /// Carries the sender's raycast target so the peer sets its own raycaster before
        /// SwitchCurrent reads it.
        /// </summary>
        private class ReplicateSwitchCurrent : MultiplayerMessage
        {
            [Replicate]
            public IPlayer Player;
            [Replicate]
            public ISaveablePrefab RaycasterCurrentObject;

            public ReplicateSwitchCurrent() { }

            public ReplicateSwitchCurrent(IPlayer player)
            {
                this.Player = player;
                this.RaycasterCurrentObject = player.User.Controller.Raycaster.CurrentObject as ISaveablePrefab;
            }

            public override void OnPeer()
            {
                this.Player.User.Controller.Raycaster.SetCurrentObject(this.RaycasterCurrentObject as IBase);
                this.Player.Holder.SwitchCurrent();
            }
        }

        private void ReplicatedSwitchCurrent()
        {
            if (Game.Mode.IsMultiplayer())
            {
                new ReplicateSwitchCurrent(this._player).Post();
            }

            this.SwitchCurrent();
        }

        /// <summary>
        /// Replays Release on peers so the item leaves hands or storage there too.
        /// </summary>
        private class ReplicateRelease : I_MultiplayerMessage
        {
            [Replicate]
            public IPlayer Player;
            [I_Replicate]
            public IPickupable Pickupable;

            public override void OnPeer()
            {
                this.Player.Holder.Release(this.Pickupable);
            }
        }

        public void ReplicatedRelease(IPickupable pickupable)
        {
            if (Game.Mode.IsMultiplayer())
            {
                new ReplicateRelease()
                {
                    Player = this._player,
                    Pickupable = pickupable
                }.Post();
            }
            this.Release(pickupable);
        }

        public void ReplicatedDropCurrent()
        {
            if (Game.Mode.IsMultiplayer())
            {
                new ReplicateHolderCommand()
                {
                    Player = this._player,
                    Cmd = ReplicateHolderCommand.Command.DropCurrent
                }.Post();
            }
            this.DropCurrent();
        }

        /// <summary>
        /// Empty hands are saved as the string "Empty" under CurrentObject. If the held prefab
        /// fails to save, an error is logged and the field is left out.
        /// </summary>
        public JObject Save()
        {
            JObject data = new JObject();

            if (!this._currentObject.IsNullOrDestroyed())
            {
                JObject prefabData = this._currentObject.SavePrefabToJObject();
                if (prefabData != null)
                {
                    data.AddField("CurrentObject", prefabData);
                }
                else
                {
                    Debug.LogError("Holder::Save:: Error saving current object." +
                        "\n\nName: " + this._currentObject.gameObject.name +
                        "\nReference Id: " + this._currentObject.ReferenceId);
                }
            }
            else
            {
                data.AddField("CurrentObject", "Empty");
            }

            return data;
        }

        /// <summary>
        /// A missing or null field, or a string value such as "Empty", marks the holder loaded at
        /// once. Otherwise the prefab is loaded asynchronously: the first callback detaches the
        /// instance, and the second selects it into hands and only then sets Loaded.
        /// </summary>
        public void Load(JObject data)
        {
            JObject currentObject = data.GetField("CurrentObject");

            if (currentObject.IsValid() && !currentObject.IsNull() && currentObject.Type != JObject.EToken.STRING)
            {
                SavingUtilities.LoadPrefabFromJData(Usage.Holder, currentObject, (instance) =>
                {
                    instance?.transform?.SetParent(null);
                },
                (instance) =>
                {
                    this.Select((IPickupable)instance.GetComponent<BaseObject>());
                    this._loaded = true;
                });
            }
            else
            {
                this._loaded = true;
            }
        }
    }
}
