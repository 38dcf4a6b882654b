/*
 * Turns the player's pick-up button into either a timed interaction or a fall-through that other
 * components react to. GetGameActions rebuilds the action list on each query: handlers of
 * RequestGameActions may add actions through AddGameAction, and if none do, an interactable target
 * with a non-empty description gets the built-in hold action. CheckInput times each press:
 * releasing before 0.35 s, or pressing with no actions, raises InteractingFellThrough, which
 * Holder uses to pick items up. Holding past 0.35 s runs the first action. Interactions and
 * fall-throughs are posted as multiplayer messages so peers call Interact_ or raise the same
 * event.
 */
using UnityEngine;
using System.Collections.Generic;
using UdpKit;
using Renmelia;
using Prinelix.Utilities;

namespace Prinelix.Crafting
{
    public class Interacter : MonoBehaviour, IGameInputHandler, IGameActionProvider, INeedPlayerComponent
    {
        private IPlayer _player;
        IPlayer INeedPlayerComponent.Player { get { return this._player; } }

        /// <summary>
        /// Shared list: filled by GetGameActions and by handlers through AddGameAction, emptied
        /// when the raycast leaves an object.
        /// </summary>
        private List<IGameAction> _gameActions = new List<IGameAction>();
        /// <summary>
        /// Reused fallback action whose resulting description is overwritten on each query.
        /// </summary>
        private GameAction _gameAction = new GameAction();

        private IGameInputController _controller;

        /// <summary>
        /// While true, CheckInput ignores all input.
        /// </summary>
        public bool IsInPauseMenu { get; set; }
        public event System.Action<bool> InteractingEnabled;
        protected virtual void OnInteractingEnabled(bool enabled)
        {
            this.InteractingEnabled?.Invoke(enabled);
        }

        public event FloatEventHandler InteractingUpdated;
        protected virtual void OnInteractingUpdated(float value)
        {
            this.InteractingUpdated?.Invoke(value);
        }

        public event EmptyEventHandler InteractingFinished;
        protected virtual void OnInteractingFinished()
        {
            this.InteractingFinished?.Invoke();
        }

        public event EmptyEventHandler InteractingFellThrough;
        protected virtual void OnInteractingFellThrough()
        {
            this.InteractingFellThrough?.Invoke();
        }

        /// <summary>
        /// Handlers receive this interacter and the aimed object and add their actions through
        /// AddGameAction.
        /// </summary>
        public event System.Action<Interacter, IBase> RequestGameActions;
        protected virtual void OnRequestGameActions(Interacter sender, IBase obj)
        {
            this.RequestGameActions?.Invoke(this, obj);
        }

        /// <summary>
        /// Clearing actions when the aim leaves an object means a new press finds no actions and
        /// falls through.
        /// </summary>
        public void Initialize(IGameInputController controller)
        {
            this._controller = controller;
            this._controller.Raycaster.LeaveObject += this.Raycaster_LeaveObject;
        }

        /// <summary>
        /// Configures the fallback hold action; its resulting description is filled in per query
        /// from the interactable.
        /// </summary>
        public void SetPlayer(IPlayer player)
        {
            this._player = player;
            this._gameAction.PlayerActionRequiredDescription = "PLAYER_ACTION_HOLD";
            this._gameAction.ElementRequiredId = 9;
            this._gameAction.Action = this.PostReplicatedDoInteraction_GameAction;
        }

        /// <summary>
        /// Events are set to null so subscribers are no longer referenced from this destroyed
        /// component.
        /// </summary>
        private void OnDestroy()
        {
            if (this._controller.IsValid())
            {
                this._controller.Raycaster.LeaveObject -= this.Raycaster_LeaveObject;
            }
            this.InteractingEnabled = null;
            this.InteractingUpdated = null;
            this.InteractingFinished = null;
            this.InteractingFellThrough = null;
            this.RequestGameActions = null;
        }

        private void Raycaster_LeaveObject(IBase obj)
        {
            this._gameActions.Clear();
        }

        public void AddGameAction(IGameAction gameAction)
        {
            this._gameActions.Add(gameAction);
        }

        /// <summary>
        /// Always clears first, so actions left from an earlier query never leak into this one.
        /// InteractingEnabled reports whether any action is available.
        /// </summary>
        IEnumerable<IGameAction> IGameActionProvider.GetGameActions()
        {
            this._gameActions.Clear();
            this.OnRequestGameActions(this, this._controller.Raycaster.CurrentObject);
            if (this._gameActions.Count == 0)
            {
                IInteractable interactable = this._controller.Raycaster.CurrentObject as IInteractable;
                if (!interactable.IsNullOrDestroyed() && interactable.CanInteract)
                {
                    string description = interactable.GetInteractionDescription(this._player.Id, this._player.Holder.CurrentObject);
                    if (!string.IsNullOrEmpty(description))
                    {
                        this._gameAction.ResultingActionDescription = description;
                        this._gameActions.Add(this._gameAction);
                    }
                }
            }
            this.OnInteractingEnabled(this._gameActions.Count > 0);
            return this._gameActions;
        }

        /// <summary>
        /// _time is true while a press is being timed; _timer accumulates seconds from
        /// Time.deltaTime.
        /// </summary>
        private bool _time;
        private float _timer;

        /// <summary>
        /// Example: the button is held 0.2 s and released, so the fall-through fires; held until
        /// the timer passes 0.35 s, the first action runs on the current target. The controller is
        /// claimed while timing and released when the press ends.
        /// </summary>
        public void CheckInput()
        {
            if (!this._player.IsOwner || this.IsInPauseMenu)
            {
                return;
            }

            if (this._time)
            {
                this._controller.CurrentHandler = this;
                this._timer += Time.deltaTime;
                this.OnInteractingUpdated(this._timer);
                if (this._timer > 0.35f || !this._player.Input.GetButton(RewiredAction.Pickup_Item))
                {
                    this._time = false;
                    if (this._timer < 0.35f)
                    {
                        this.ReplicatedOnInteractingFellThrough();
                        this.OnInteractingFinished();
                    }
                    else
                    {
                        // Only the first action runs, even when several were added.
                        this._gameActions.FirstOrDefault_NonAlloc()?.DoAction(this._controller.Raycaster.CurrentObject);
                        this.OnInteractingFinished();
                    }
                    this._controller.CurrentHandler = null;
                }
                return;
            }

            if (this._player.Input.GetButtonDown(RewiredAction.Pickup_Item))
            {
                if (this._gameActions.Count > 0)
                {
                    this._timer = 0f;
                    this._time = true;
                }
                else
                {
                    this.ReplicatedOnInteractingFellThrough();
                }
            }
        }

        /// <summary>
        /// Request message: the receiving peer performs the interaction and then broadcasts
        /// ReplicateInteract so other peers do too.
        /// </summary>
        private class PostReplicateDoInteraction_GameAction : MultiplayerMessage
        {
            [Replicate]
            public ISaveablePrefab Obj;
            [Replicate]
            public IInteractable Interactable;
            [Replicate]
            public IPlayer Player;

            public override void OnPeer()
            {
                this.Interactable.Interact_(this.Player, this.Obj as IBase);
                new ReplicateInteract()
                {
                    Obj = this.Obj,
                    Interactable = this.Interactable,
                    Player = this.Player,
                }.Post();
            }
        }

        /// <summary>
        /// The target is the aimed interactable, and the held item is sent as Obj. When the
        /// player's Id is 1 in multiplayer, the interaction is only requested and not performed
        /// locally.
        /// </summary>
        public void PostReplicatedDoInteraction_GameAction(IBase obj = null)
        {
            IInteractable interactable = obj as IInteractable;
            if (interactable.IsNullOrDestroyed() || !interactable.CanInteract)
            {
                return;
            }
            if (this._player.Id == 1 && Game.Mode.IsMultiplayer())
            {
                new PostReplicateDoInteraction_GameAction()
                {
                    Obj = this._player.Holder.CurrentObject,
                    Interactable = interactable,
                    Player = this._player
                }.Post();
                return;
            }
            this.ReplicatedInteract(obj);
        }

        private class ReplicateInteract : MultiplayerMessage
        {
            [Replicate]
            public ISaveablePrefab Obj;
            [Replicate]
            public IInteractable Interactable;
            [Replicate]
            public IPlayer Player;

            public override void OnPeer()
            {
                this.Interactable.Interact_(this.Player, this.Obj as IBase);
            }
        }

        /// <summary>
        /// Checks the target again, broadcasts in multiplayer, then interacts locally with the
        /// currently held item.
        /// </summary>
        private void ReplicatedInteract(IBase obj)
        {
            IInteractable interactable = obj as IInteractable;
            if (!interactable.IsNullOrDestroyed() && interactable.CanInteract)
            {
                if (Game.Mode.IsMultiplayer())
                {
                    new ReplicateInteract()
                    {
                        Player = this._player,
                        Interactable = interactable,
                        Obj = this._player.Holder.CurrentObject,
                    }.Post();
                }
                interactable.Interact_(this._player, this._player.Holder.CurrentObject);
            }
        }

        /// <summary>
        /// Sets the peer's raycaster to the sender's target before raising the event, so handlers
        /// such as Holder's fall-through pickup read the same object.
        /// </summary>
        private class ReplicateOnInteractingFellThrough : MultiplayerMessage
        {
            [Replicate]
            public IPlayer Player;
            [Replicate]
            public ISaveablePrefab RaycasterCurrentObject;

            public override void OnPeer()
            {
                this.Player.User.Controller.Raycaster.SetCurrentObject(this.RaycasterCurrentObject as IBase);
                this.Player.Interacter.OnInteractingFellThrough();
            }
        }

        protected void ReplicatedOnInteractingFellThrough()
        {
            if (Game.Mode.IsMultiplayer())
            {
                new ReplicateOnInteractingFellThrough()
                {
                    Player = this._player,
                    RaycasterCurrentObject = this._controller.Raycaster.CurrentObject as ISaveablePrefab
                }.Post();
            }

            this.OnInteractingFellThrough();
        }
    }
}
