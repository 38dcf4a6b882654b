/*
 * Runs the held item's primary use and its secondary charge-and-fire action for a player, and
 * replays both on other peers. On the owner, CheckInput starts a coroutine sequence, and each step
 * posts a message. Peers run the same steps with multiplayerMessageConsumer set, and replay queued
 * ReplicateSingleUse snapshots in order. Secondary charges with a camera zoom, fires when primary
 * is pressed while charged, reloads, then zooms out or decharges. _isBusy and CurrentHandler are
 * held for the length of a sequence, and each new action calls StopAllCoroutines first.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using Renmelia;
using UdpKit;
using Renmelia.Replication;
using UnityEngine;
using Prinelix.Utilities;

namespace Prinelix.Crafting
{
    public class User : MonoBehaviour, IGameInputHandler, INeedPlayerComponent
    {
        IPlayer _player;
        IPlayer INeedPlayerComponent.Player { get { return _player; } }

        private IGameInputController _controller;

        /// <summary>
        /// Clip lengths are divided by this to give charge and zoom durations, and it is also
        /// passed to the charge animation calls. For example, a 1 s idle clip at 2 charges fully in
        /// 0.5 s.
        /// </summary>
        [SerializeField]
        private float _zoomSpeed = 2f;

        private bool _poll = true;

        public event Action<IBase> UsedOnObject;

        /// <summary>
        /// Raised only after UseOnObject returns without throwing, inside the animation callback,
        /// on owner and peers alike.
        /// </summary>
        protected virtual void OnUsedOnObject(IBase obj)
        {
            UsedOnObject?.Invoke(obj);
        }

        public void Initialize(IGameInputController controller)
        {
            _controller = controller;
        }

        public void SetPlayer(IPlayer player)
        {
            _player = player;
        }

        public void SetEnabled(bool enabled)
        {
            _poll = !enabled;
        }

        public IGameInputController Controller { get { return _controller; } }

        private void OnDestroy()
        {
            UsedOnObject = null;
        }

        /// <summary>
        /// _isBusy stays set for the whole of a primary or secondary sequence, and CheckInput
        /// ignores input meanwhile. The stop flag ends the primary loop; it is set by the owner's
        /// checks, or by ReplicateUseStop on peers.
        /// </summary>
        bool _isBusy = false;
        bool _primaryActionUseStop = false;

        /// <summary>
        /// Starts a primary action on peers. The target is sent as ISaveablePrefab, so a target
        /// that is not one replicates as null. OnPeer restores the target before DoPrimaryAction,
        /// so the peer validates against the same target.
        /// </summary>
        private class ReplicateDoPrimaryAction : MultiplayerMessage
        {
            [Replicate]
            public IPlayer Player;

            [Replicate]
            public IUseable Useable;

            [Replicate]
            public ISaveablePrefab RaycasterCurrentObject;

            public ReplicateDoPrimaryAction()
            {

            }

            public ReplicateDoPrimaryAction(IPlayer player, IUseable useable)
            {
                this.Player = player;
                this.Useable = useable;
                this.RaycasterCurrentObject = player.User.Controller.Raycaster.CurrentObject as ISaveablePrefab;
            }

            public override void OnPeer()
            {
                this.Player.User.Controller.Raycaster.SetCurrentObject(this.RaycasterCurrentObject as IBase);
                this.Player.User.DoPrimaryAction(Useable);
            }
        }

        /// <summary>
        /// A snapshot of one primary use: the camera ray, the useable's pose and the target. OnPeer
        /// only enqueues it, so the peer's PrimaryAction_Sequence replays the uses one at a time in
        /// arrival order.
        /// </summary>
        public class ReplicateSingleUse : MultiplayerMessage
        {
            [Replicate]
            public IPlayer Player;

            [Replicate]
            public Vector3 RayPosition;
            [Replicate]
            public Vector3 RayForward;

            [Replicate]
            public IUseable Useable;

            [Replicate]
            public Vector3 UseablePosition;
            [Replicate]
            public Quaternion UseableRotation;

            [Replicate]
            public ISaveablePrefab RaycasterCurrentObject;

            public override void OnPeer()
            {
                this.Player.User.ReplicatedSingleUses.Enqueue(this);
            }
        }

        /// <summary>
        /// Drained only by PrimaryAction_Sequence on non-owners; entries wait here until that loop
        /// reaches them.
        /// </summary>
        Queue<ReplicateSingleUse> _replicatedSingleUses = new Queue<ReplicateSingleUse>();
        private Queue<ReplicateSingleUse> ReplicatedSingleUses { get { return _replicatedSingleUses; } }

        public class ReplicateUseStop : MultiplayerMessage
        {
            [Replicate]
            public IPlayer Player;

            /// <summary>
            /// Even after this, the peer's loop still drains any queued single uses before it ends.
            /// </summary>
            public override void OnPeer()
            {
                // Sets the stop flag on the receiving peer.
                this.Player.User._primaryActionUseStop = true;
            }
        }

        /// <summary>
        /// Command is not marked [Replicate]. Write and Read carry it as one extra byte after the
        /// base fields, so both must keep that order, and the enum values must fit in a byte.
        /// </summary>
        public class ReplicateSecondary : MultiplayerMessage
        {
            [Replicate]
            public IPlayer Player;

            [Replicate]
            public IChargeable Chargeable;

            public SecondaryCommand Command;

            public override void Write(UdpPacket packet)
            {
                base.Write(packet);
                packet.WriteByte((byte)Command);
            }

            public override void Read(UdpPacket packet)
            {
                base.Read(packet);
                Command = (SecondaryCommand)packet.ReadByte();
            }

            /// <summary>
            /// Stops whatever this User is running on the peer, then runs the command as the
            /// consumer side. ReplicatedSecondaryCommand posts nothing when the player is not the
            /// owner.
            /// </summary>
            public override void OnPeer()
            {
                User user = this.Player.User;
                user.StopAllCoroutines();
                user.StartCoroutine(Secondary());
            }

            /// <summary>
            /// Yielding the returned Coroutine keeps this wrapper running until the command's steps
            /// finish.
            /// </summary>
            private IEnumerator Secondary()
            {
                yield return this.Player.User.ReplicatedSecondaryCommand(Chargeable, Command, true);
            }
        }

        public void CheckInput()
        {
            // Only the owner starts actions here; on other peers, actions start only through the
            // messages in this class.
            if (_isBusy || !_poll || !_player.IsOwner || LevelLoader.IsServerJoinInProgress || _player.Movement.IsInCutscene)
                return;

            // Primary wins when both buttons act in the same poll. Secondary also triggers while
            // merely held, so holding it starts a new sequence as soon as _isBusy clears.
            if (_player.Input.GetButtonDown((int)Controls.Action.Action_Primary))
            {
                var useable = _player.Holder.CurrentObject as IUseable;
                if (!useable.IsNullOrDestroyed())
                {
                    ReplicatedDoPrimaryAction(useable);
                }
            }
            else if (_player.Input.GetButtonDown((int)Controls.Action.Action_Secondary)
                || _player.Input.GetButton((int)Controls.Action.Action_Secondary))
            {
                var chargeable = _player.Holder.CurrentObject as IChargeable;
                if (ValidateSecondary(chargeable))
                {
                    DoSecondaryAction(chargeable);
                }
            }
        }

        /// <summary>
        /// Primary uses are checked against the raycaster's current target. ValidateSecondary below
        /// passes null instead, and also rejects a knocked-out player.
        /// </summary>
        private bool ValidatePrimary(IUseable usable)
        {
            return !usable.IsNullOrDestroyed()
                && usable.CanUse
                && usable.ValidatePrimary(_controller.Raycaster.CurrentObject) 
                && !_player.Movement.ClimbingLadder
                && !_player.Movement.ClimbingLedge
                && !_player.Movement.UsingContraints.HasConstraint(usable.UsingConstraints);
        }

        private bool ValidateSecondary(IChargeable chargeable)
        {
            return !chargeable.IsNullOrDestroyed()
                && chargeable.CanUseSecondary
                && chargeable.ValidateSecondary(null)
                && !_player.Movement.ClimbingLadder
                && !_player.Movement.ClimbingLedge
                && !_player.Movement.UsingContraints.HasConstraint(chargeable.UsingConstraints)
                && !_player.Statistics.KnockedOut;
        }

        private void DoPrimaryAction(IUseable useable)
        {
            if (ValidatePrimary(useable))
            {
                // Cancels any sequence already running on this User, including secondary charging
                // and its zoom routines, before starting.
                StopAllCoroutines();
                StartCoroutine(PrimaryAction_Sequence(useable));
            }
        }

        public void ReplicatedDoPrimaryAction(IUseable useable)
        {
            if (_player.IsOwner && Game.Mode.IsMultiplayer())
            {
                // The message is posted before validation, so each peer runs its own validation
                // against the replicated target.
                new ReplicateDoPrimaryAction(_player, useable).Post();
            }

            DoPrimaryAction(useable);
        }

        private void DoSecondaryAction(IChargeable chargeable)
        {
            StopAllCoroutines();
            StartCoroutine(SecondaryAction_Sequence(chargeable));
        }

        private IEnumerator PrimaryAction_Sequence(IUseable useable)
        {
            // CurrentHandler is claimed for the whole loop. It is released at the end together
            // with the raycaster reset, which raises LeaveObject so the Selecter drops its
            // highlight.
            _controller.CurrentHandler = this;
            _isBusy = true;
            // Cleared at the start, so a stop left over from an earlier sequence does not end this
            // one at once.
            _primaryActionUseStop = false;

            // The owner loops until the stop flag is set or the useable is gone. A peer keeps
            // going while uses are queued, even after the stop: for example, two queued uses plus
            // a stop are both drained before the loop exits.
            while ((!_primaryActionUseStop || (!_player.IsOwner && _replicatedSingleUses.Count > 0)) && !useable.IsNullOrDestroyed())
            {
                if (_player.IsOwner)
                {
                    if (!LevelLoader.IsServerJoinInProgress)
                    {
                        // Yielding the returned Coroutine waits for the whole use animation before
                        // the stop checks run.
                        yield return ReplicatedSingleUse(useable, _controller.Raycaster.CurrentObject);
                    }

                    // Any of these ends the loop after the current use, so a SingleUse useable
                    // runs at most once per press.
                    if (LevelLoader.IsServerJoinInProgress
                        || !_player.Input.GetButton((int)Controls.Action.Action_Primary)
                        || _player.Holder.CurrentObject.IsNullOrDestroyed()
                        || useable.SingleUse
                        || !ValidatePrimary(useable))
                    {
                        _primaryActionUseStop = true;
                        if (Game.Mode.IsMultiplayer())
                        {
                            new ReplicateUseStop() { Player = _player }.Post();
                        }
                    }
                }
                else if (_replicatedSingleUses.Count > 0)
                {
                    var msg = _replicatedSingleUses.Dequeue();
                    // The message's useable, pose and target replace local state, and the camera
                    // ray is overridden so the use aims where the owner aimed. The override is
                    // removed once the use finishes.
                    useable = msg.Useable;
                    if (useable != null)
                    {
                        useable.transform.position = msg.UseablePosition;
                        useable.transform.rotation = msg.UseableRotation;
                    }
                    _controller.Raycaster.SetCurrentObject(msg.RaycasterCurrentObject as IBase);
                    _player.PlayerCamera.EnableOverrideRay(msg.RayPosition, msg.RayForward);
                    yield return SingleUse(useable, _controller.Raycaster.CurrentObject, true);
                    _player.PlayerCamera.DisableOverrideRay();
                }
                else
                {
                    // Nothing is queued yet, so wait a frame for more messages or the stop flag.
                    yield return null;
                }
            }

            _isBusy = false;
            _controller.CurrentHandler = null;
            _controller.Raycaster.Reset();
        }

        /// <summary>
        /// Takes the object path only when the useable can act on objects and a target exists.
        /// Returns the Coroutine so callers can wait for it.
        /// </summary>
        private Coroutine SingleUse(IUseable useable, IBase obj, bool multiplayerMessageConsumer)
        {
            IEnumerator coro = useable.CanUseOnObjects && !obj.IsNullOrDestroyed()
                ? UseOnObject_Sequence(useable, obj, multiplayerMessageConsumer)
                : Use_Sequence(useable, multiplayerMessageConsumer);

            return StartCoroutine(coro);
        }

        private Coroutine ReplicatedSingleUse(IUseable useable, IBase obj)
        {
            // Only the owner in multiplayer posts the snapshot; the local use then runs as the
            // non-consumer side.
            if (Game.Mode.IsMultiplayer() && _player.IsOwner)
            {
                new ReplicateSingleUse()
                {
                    Player = _player,

                    RayPosition = _player.PlayerCamera.GetRayPosition(),
                    RayForward = _player.PlayerCamera.GetRayForward(),

                    Useable = useable,

                    UseablePosition = useable != null ? useable.transform.position : Vector3.zero,
                    UseableRotation = useable != null ? useable.transform.rotation : Quaternion.identity,

                    RaycasterCurrentObject = _controller.Raycaster.CurrentObject as ISaveablePrefab
                }.Post();
            }

            return SingleUse(useable, obj, false);
        }

        private IEnumerator Use_Sequence(IUseable useable, bool multiplayerMessageConsumer)
        {
            // Fences are paired across peers. The posting side allocates one before the animation,
            // and the replaying side consumes one inside the callback just before the use is
            // applied. In single-player neither call runs.
            if (Game.Mode.IsMultiplayer() && !multiplayerMessageConsumer)
            {
                MultiplayerMng.MessageSyncFenceAllocate();
            }

            yield return _player.Character.Animater.Play(useable.Primary, () =>
            {
                if (Game.Mode.IsMultiplayer() && multiplayerMessageConsumer)
                {
                    MultiplayerMng.MessageSyncFenceConsume();
                }

                // An exception from Use is logged rather than propagated, so the animation and the
                // primary loop carry on.
                try
                {
                    useable.Use();
                }
                catch (Exception ex)
                {
                    Debug.LogError("Error in Use_Sequence\n" + ex.Message + "\n" + ex.StackTrace);
                }
            });
        }

        private IEnumerator UseOnObject_Sequence(IUseable useable, IBase obj, bool multiplayerMessageConsumer)
        {
            if (Game.Mode.IsMultiplayer() && !multiplayerMessageConsumer)
            {
                MultiplayerMng.MessageSyncFenceAllocate();
            }

            // Damageable targets get the PrimaryOnObject animation; other targets play Primary.
            yield return _player.Character.Animater.Play(obj.IsDamageable ? useable.PrimaryOnObject : useable.Primary, () =>
            {
                if (Game.Mode.IsMultiplayer() && multiplayerMessageConsumer)
                {
                    MultiplayerMng.MessageSyncFenceConsume();
                }

                try
                {
                    useable.UseOnObject(obj);
                    OnUsedOnObject(obj);
                }
                catch(Exception ex)
                {
                    Debug.LogError("Error in UseOnObject_Sequence\n" + ex.Message + "\n" + ex.StackTrace);
                }
            });
        }

        /// <summary>
        /// Set by Pre_Idle and stopped when a charge is interrupted.
        /// </summary>
        private Coroutine _secondaryActionAnimRoutine;
        /// <summary>
        /// The fraction of a full charge still to build, where 1 means uncharged. Decharge sets it
        /// when secondary is pressed again mid-decharge, and ZoomOut_Sequence puts it back to 1
        /// when it runs to the end.
        /// </summary>
        private float _dechargePercent = 1f;

        private IEnumerator SecondaryAction_Sequence(IChargeable chargeable)
        {
            _controller.CurrentHandler = this;
            _isBusy = true;

            bool stop = false;
            bool used = false;
            bool zoom = true;
            bool charged = false;
            bool interrupted = false;
            bool reloading = true;

            // Stays 1 unless the charge is released early, and sizes the later zoom out or
            // decharge.
            float chargedPercent = 1f;

            while (_player.Input.GetButton((int)Controls.Action.Action_Secondary) && !stop && !interrupted
                && !_player.Movement.ClimbingLadder && !_player.Movement.ClimbingLedge)
            {
                if (!charged)
                {
                    var clip = _player.Character.Animater.GetAnimation(chargeable.SecondaryIdle);
                    if (clip != null) // If has chargeable anim
                    {
                        yield return ReplicatedSecondaryCommand(chargeable, SecondaryCommand.Pre_Idle);

                        float percentage = _dechargePercent;
                        // Only the remaining fraction is charged. For example, a 1 s clip,
                        // _zoomSpeed 2 and _dechargePercent 0.7 give 0.35 s.
                        float chargeDuration = clip.length * percentage / _zoomSpeed;
                        Coroutine zoomRoutine = null;
                        // The zoom in happens on the first charge only; recharges after firing
                        // keep the zoom.
                        if (zoom)
                        {
                            zoomRoutine = StartCoroutine(ZoomIn_Sequence(chargeDuration, percentage));
                            zoom = false;
                        }

                        float timer = 0f;
                        while (timer < chargeDuration && !interrupted)
                        {
                            timer += Time.deltaTime;

                            if (_player.Input.GetButtonUp((int)Controls.Action.Action_Secondary))
                            {
                                interrupted = true;
                                // The charge reached on release is the earlier charge plus the
                                // elapsed share of a full charge. With _dechargePercent 1, a 1 s
                                // clip and speed 2, releasing at 0.25 s gives 0 + 0.25 / 0.5 =
                                // 0.5.
                                chargedPercent = Mathf.Clamp01(1 - _dechargePercent + timer / (clip.length / _zoomSpeed));
                            }

                            yield return null;
                        }

                        if (interrupted)
                        {
                            if (_secondaryActionAnimRoutine != null)
                            {
                                BravaNia.SafeStopCoroutine(this, _secondaryActionAnimRoutine);
                                _secondaryActionAnimRoutine = null;
                            }
                            BravaNia.SafeStopCoroutine(this, zoomRoutine);
                        }
                        // An interrupted charge also ends the outer loop, whose condition checks
                        // interrupted.
                        charged = !interrupted;
                    }
                    else
                    {
                        yield return ReplicatedSecondaryCommand(chargeable, SecondaryCommand.Pre);
                    }
                }

                _player.PlayerCamera.MouseLook.DoAimAssist();

                if (_player.Input.GetButton((int)Controls.Action.Action_Primary) && charged)
                {
                    if (chargeable.Reloaded)
                    {
                        _player.Character.NoNull(true);

                        yield return ReplicatedSecondaryCommand(chargeable, SecondaryCommand.Use_Post);
                        // The reload follows only if the same chargeable is still held and still
                        // validates; otherwise the loop stops below. used becomes true only after
                        // a reload, and charged resets so the next shot recharges.
                        reloading = _player.Holder.CurrentObject == chargeable && chargeable.ValidateSecondary(null);
                        if (reloading)
                        {
                            yield return ReplicatedSecondaryCommand(chargeable, SecondaryCommand.Reload);
                        }
                        used = reloading;
                        charged = false; 
                        _player.Character.NoNull(false);
                    }
                }

                // reloading starts true, so only releasing secondary or a failed post-shot check
                // stops the loop here.
                if (!_player.Input.GetButton((int)Controls.Action.Action_Secondary) || !reloading)
                {
                    stop = true;
                }

                yield return null;
            }

            // An item that was switched away only zooms out. Post and the decharge run only for a
            // chargeable still in hand.
            if (_player.Holder.CurrentObject != chargeable)
            {
                yield return ZoomOut(GetAnimationClipLength(chargeable.SecondaryIdle), chargedPercent);
            }
            else
            {
                yield return ReplicatedSecondaryCommand(chargeable, SecondaryCommand.Post);

                // After firing, the camera zooms straight out. Otherwise the charge plays back
                // through Decharge, which can hand a partial charge on to the next sequence.
                yield return used ? ZoomOut(GetAnimationClipLength(chargeable.SecondaryIdle), chargedPercent)
                            : StartCoroutine(Decharge(chargeable.SecondaryIdle, chargedPercent, reloading));

                ReturnToIdleFromPostSecondary(chargeable);
            }

            _player.PlayerCamera.MouseLook.ResetAimAssist();

            _isBusy = false;
            _controller.CurrentHandler = null;
        }

        private void ReturnToIdleFromPostSecondary(IChargeable chargeable)
        {
            _player.Character.Animater.Play(chargeable.Idle, null, 1f, 1f, false, AnimationBlendMode.None);
        }

        /// <summary>
        /// Plays the clip with negated speed and zooms out over clip length × percentage /
        /// _zoomSpeed. Pressing secondary again, when canRecharge, records the remaining charge and
        /// stops both routines, so ZoomOut_Sequence never resets _dechargePercent. For example,
        /// percentage 0.5, a 1 s clip, speed 2, pressed at 0.1 s gives 1 − 0.5 + 0.2 = 0.7.
        /// </summary>
        private IEnumerator Decharge(AnimationType type, float percentage, bool canRecharge)
        {
            AnimationClip clip = _player.Character.Animater.GetAnimation(type);
            if (clip != null)
            {
                float percentage2 = percentage;
                float chargeDuration = clip.length * percentage2 / _zoomSpeed;
                Coroutine zoomRoutine = StartCoroutine(ZoomOut_Sequence(chargeDuration, percentage2));
                Coroutine animRoutine = _player.Character.Animater.Play(type, null, -_zoomSpeed, percentage2, false, AnimationBlendMode.None);

                bool interrupted = false;
                float timer = 0f;
                while (timer < chargeDuration && !interrupted)
                {
                    timer += Time.deltaTime;

                    if (_player.Input.GetButton((int)Controls.Action.Action_Secondary) && canRecharge)
                    {
                        interrupted = true;
                        _dechargePercent = Mathf.Clamp01(1 - percentage + timer / (clip.length / _zoomSpeed));
                    }

                    yield return null;
                }

                if (interrupted)
                {
                    BravaNia.SafeStopCoroutine(this, zoomRoutine);
                    BravaNia.SafeStopCoroutine(this, animRoutine);
                }
            }
        }

        public enum SecondaryCommand
        {
            Pre_Idle,
            Pre,
            Use_Post,
            Reload,
            Post
        }

        /// <summary>
        /// In multiplayer the owner posts the command first. Every caller gets a Coroutine to wait
        /// on, and peers arrive here through ReplicateSecondary with multiplayerMessageConsumer
        /// true.
        /// </summary>
        public Coroutine ReplicatedSecondaryCommand(IChargeable chargeable, SecondaryCommand command, bool multiplayerMessageConsumer = false)
        {
            if (Game.Mode.IsMultiplayer() && _player.IsOwner)
                new ReplicateSecondary() { Player = _player, Chargeable = chargeable, Command = command }.Post();

            IEnumerator coro = null;
            switch (command)
            {
                case SecondaryCommand.Pre_Idle:
                    coro = SecondaryCommand_Pre_Idle(chargeable);
                    break;
                case SecondaryCommand.Pre:
                    coro = SecondaryCommand_Pre(chargeable);
                    break;
                case SecondaryCommand.Use_Post:
                    coro = SecondaryCommand_Use_Post(chargeable, multiplayerMessageConsumer);
                    break;
                case SecondaryCommand.Reload:
                    coro = SecondaryCommand_Reload(chargeable, multiplayerMessageConsumer);
                    break;
                case SecondaryCommand.Post:
                    coro = SecondaryCommand_Post(chargeable);
                    break;
            }

            return StartCoroutine(coro);
        }

        private IEnumerator SecondaryCommand_Pre_Idle(IChargeable chargeable)
        {
            chargeable.PreSecondary();
            // The handle is kept so an interrupted charge can stop this animation.
            _secondaryActionAnimRoutine = _player.Character.Animater.Play(chargeable.SecondaryIdle,
                null, _zoomSpeed, 1 - _dechargePercent, false, AnimationBlendMode.None);
            yield return null;
        }

        private IEnumerator SecondaryCommand_Pre(IChargeable chargeable)
        {
            chargeable.PreSecondary();
            yield return null;
        }

        /// <summary>
        /// Uses the same fence pairing as Use_Sequence. PostSecondary runs only after the fire
        /// animation coroutine completes.
        /// </summary>
        private IEnumerator SecondaryCommand_Use_Post(IChargeable chargeable, bool multiplayerMessageConsumer)
        {
            if (Game.Mode.IsMultiplayer() && !multiplayerMessageConsumer)
            {
                MultiplayerMng.MessageSyncFenceAllocate();
            }

            yield return _player.Character.Animater.Play(chargeable.Secondary, () =>
            {
                if (Game.Mode.IsMultiplayer() && multiplayerMessageConsumer)
                {
                    MultiplayerMng.MessageSyncFenceConsume();
                }

                chargeable.UseSecondary();
            });

            chargeable.PostSecondary();
        }

        private IEnumerator SecondaryCommand_Reload(IChargeable chargeable, bool multiplayerMessageConsumer)
        {
            // This idle crossfade is not awaited; the reload animation starts right after it.
            _player.Character.Animater.Play(chargeable.Idle, null, 1f, 1f, false, AnimationBlendMode.Crossfade);
            if (Game.Mode.IsMultiplayer() && !multiplayerMessageConsumer)
            {
                MultiplayerMng.MessageSyncFenceAllocate();
            }

            yield return _player.Character.Animater.Play(chargeable.ReloadAnimation, () =>
            {
                if (Game.Mode.IsMultiplayer() && multiplayerMessageConsumer)
                {
                    MultiplayerMng.MessageSyncFenceConsume();
                }

                chargeable.Reload(null);
            });
        }

        private IEnumerator SecondaryCommand_Post(IChargeable chargeable)
        {
            chargeable.PostSecondary();

            yield return null;

            // On the owner, SecondaryAction_Sequence returns to idle after zooming out or
            // decharging. Peers run only these commands, so they return to idle here, one frame
            // after PostSecondary.
            if (!_player.IsOwner)
            {
                ReturnToIdleFromPostSecondary(chargeable);
            }
        }

        /// <summary>
        /// A missing clip gives length 0 and therefore no zoom; the null return makes the caller
        /// wait a single frame.
        /// </summary>
        private Coroutine ZoomOut(float duration, float percentage)
        {
            if (duration > 0)
                return StartCoroutine(ZoomOut_Sequence(duration * percentage / _zoomSpeed, percentage));
            return null;
        }

        private IEnumerator ZoomIn_Sequence(float duration, float percentage)
        {
            // The FOV falls at 20 × percentage per duration, floored at DefaultFOV − 20. For
            // example, percentage 1 over 0.5 s is 40 per second, 20 in total.
            float rate = 20 * percentage / duration;
            float targetFov = Cameras.DefaultFOV - 20;
            float timer = 0f;
            while (timer < duration)
            {
                timer += Time.deltaTime;

                float fov = Mathf.Max(targetFov, _player.PlayerCamera.Camera.fieldOfView - rate * Time.deltaTime);
                _player.PlayerCamera.SetFieldOfView(fov);

                yield return null;
            }
        }

        private IEnumerator ZoomOut_Sequence(float duration, float percentage)
        {
            float rate = 20 * percentage / duration;
            float targetFov = Cameras.DefaultFOV;
            float timer = 0f;
            while (timer < duration)
            {
                timer += Time.deltaTime;

                float fov = Mathf.Min(targetFov, _player.PlayerCamera.Camera.fieldOfView + rate * Time.deltaTime);
                _player.PlayerCamera.SetFieldOfView(fov);

                yield return null;
            }
            // Reaching here means the zoom out finished uninterrupted, so the next charge starts
            // from empty.
            _dechargePercent = 1f;

            _player.PlayerCamera.ResetFieldOfView();
        }

        private float GetAnimationClipLength(AnimationType type)
        {
            // A missing clip counts as length 0, which ZoomOut treats as no zoom.
            var clip = _player.Character.Animater.GetAnimation(type);
            if (clip != null)
                return clip.length;
            return 0f;
        }
    }
}
