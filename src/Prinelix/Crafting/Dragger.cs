/*
 * Lets the owning player grab a physics object under the crosshair, carry it on a spring joint
 * while the drag button is held, and then drop or throw it, with start and stop replicated to
 * peers. CheckInput notices the press, refuses an object another player's dragger already holds,
 * and calls ReplicatedStartDrag, which starts the Drag coroutine locally and posts a message that
 * starts the same coroutine on every peer. Drag saves the rigidbody settings, retunes them, moves
 * the joint's rigidbody along a camera ray each frame, and restores the settings once _isDragging
 * turns false. Stopping only clears that flag and records whether to throw, so the coroutine does
 * all cleanup. In multiplayer, SetLocalDrag reparents the object and switches its kinematic state,
 * treating linked palm logs as one group.
 */
using System.Collections;
using Prinelix.UI;
using Prinelix.Crafting;
using Renmelia;
using Zentania;
using UnityEngine;

namespace Prinelix.Crafting
{
    /// <summary>
    /// Drag connects the dragged body to Joint and moves Rigidbody each frame, so the spring pulls
    /// the object after that moving point.
    /// </summary>
    [System.Serializable]
    public class DraggingJoint
    {
        public SpringJoint Joint;
        public Rigidbody Rigidbody;
    }

    public class Dragger : MonoBehaviour, IGameInputHandler, INeedPlayerComponent, IDragger
    {
        /// <summary>
        /// Lifts the target point 0.2 units above the surface hit or the ray's end.
        /// </summary>
        const float DRAGGING_OFFSET_Y = 0.2f;
        /// <summary>
        /// Seconds a multiplayer throw blocks this player from starting a new drag.
        /// </summary>
        const float WAIT_TO_ENABLE_AFTER_THROW = 1;
        /// <summary>
        /// Layers the per-frame placement ray can hit; anything else is passed through, and the
        /// point falls back to the ray's end.
        /// </summary>
        [SerializeField] LayerMask _draggingLayerMask;

        IPlayer _player;
        IDraggable _draggable;
        IGameInputController _controller;
        private bool _isDragging;
        bool _throwObject;
        /// <summary>
        /// External switch that pairs with _localCanDrag, the throw cooldown; both must be true to
        /// start a drag, and the owner ends a running drag when either turns false.
        /// </summary>
        public bool CanDrag { get; set; } = true;
        bool _localCanDrag = true;

        IPlayer INeedPlayerComponent.Player => _player;

        /// <summary>
        /// Reports null while the current object is picked up or owned, the same conditions that
        /// end the drag loop.
        /// </summary>
        public IDraggable Draggable =>
            IsPickedUp(_draggable) || IsOwned(_draggable)
                ? null
                : _draggable;

        public bool IsDragging => _isDragging;

        /// <summary>
        /// Clears any cooldown left from an earlier throw.
        /// </summary>
        public void Initialize(IGameInputController controller)
        {
            _controller = controller;
            _localCanDrag = true;
        }

        public void SetPlayer(IPlayer player)
        {
            _player = player;
        }

        /// <summary>
        /// Only the owner checks for a start, and only when not already dragging and the raycaster
        /// has a target; Drag_Item must be pressed this frame while Use_Item is not held.
        /// </summary>
        public void CheckInput()
        {
            if (_isDragging || _controller.Raycaster.CurrentObject == null || !_player.IsOwner)
                return;

            if (!_player.Input.GetButton(RewiredAction.Use_Item) && _player.Input.GetButtonDown(RewiredAction.Drag_Item) && CanDrag && _localCanDrag)
            {
                var draggable = _controller.Raycaster.CurrentObject as IDraggable;
                if (draggable != null && draggable.CanDrag && !draggable.IsDragging)
                {
                    _draggable = draggable;
                    // If another player's dragger holds the same object, the claim is dropped and
                    // the reference cleared so this dragger keeps nothing.
                    foreach (var plr in PlayerRegistry.AllPlayers)
                        if (plr != _player && plr.Dragger._draggable != null && plr.Dragger._draggable == draggable)
                        {
                            _draggable = null;
                            return;
                        }
                    // The hit distance becomes the fixed ray length used every frame, and the hit
                    // point becomes the joint's first position.
                    ReplicatedStartDrag(_draggable as ISaveablePrefab, _controller.Raycaster.LastHitInfo.distance, _controller.Raycaster.LastHitInfo.point);
                }
            }
        }

        /// <summary>
        /// An OwnerId of -1 means no owner; anything that is not an InteractiveObject counts as
        /// unowned.
        /// </summary>
        bool IsOwned(IDraggable draggable)
        {
            return ((draggable as InteractiveObject)?.OwnerId ?? -1) != -1;
        }

        /// <summary>
        /// Anything that is not an InteractiveObject counts as not picked up.
        /// </summary>
        bool IsPickedUp(IDraggable draggable)
        {
            return (draggable as InteractiveObject)?.IsPickedUp ?? false;
        }

        /// <summary>
        /// Runs on every peer; the owner reads input inside the loop, while other peers stop only
        /// when ReplicateStopDrag clears _isDragging.
        /// </summary>
        IEnumerator Drag(ISaveablePrefab draggable, float distance, Vector3 jointPosition)
        {
            _draggable = draggable as IDraggable;
            _controller.CurrentHandler = this;
            if (_player.IsOwner)
            {
                // All input maps are turned off and only the Crafting category turned on; the end
                // of the coroutine swaps them back.
                _player.Input.SetAndCacheMapsEnabled(false);
                _player.Input.SetAndCacheMapsEnabled(true, GameRewiredMapCategory.Crafting);
            }
            _isDragging = true;
            _throwObject = false;
            // These three settings are saved so they can be put back; drag and angular drag are
            // restored from the draggable's CurrentDrag and CurrentAngularDrag instead.
            bool isKinematic = _draggable.rigidbody.isKinematic;
            RigidbodyInterpolation interpolation = _draggable.rigidbody.interpolation;
            CollisionDetectionMode collisionDetection = _draggable.rigidbody.collisionDetectionMode;

            SaveablePrefab saveablePrefab = _draggable as SaveablePrefab;
            // In multiplayer the joint is attached only after SetLocalDrag finishes, which for
            // palm logs on a client takes several frames.
            if (Game.Mode.IsMultiplayer() && saveablePrefab != null)
                yield return StartCoroutine(SetLocalDrag(saveablePrefab, true));

            _player.PlayerCamera.DraggingJoint.Joint.connectedBody = ((IDraggable)draggable).rigidbody;
            _player.PlayerCamera.DraggingJoint.Joint.transform.position = jointPosition;
            _player.PlayerCamera.DraggingJoint.Joint.anchor = Vector3.zero;
            _draggable.IsDragging = true;
            _draggable.BeginDrag();
            // Heavy damping keeps the object from swinging on the spring, and turning off
            // kinematic lets the spring's forces move it at all.
            _draggable.rigidbody.drag = 8;
            _draggable.rigidbody.angularDrag = 8;
            _draggable.rigidbody.isKinematic = false;
            _draggable.rigidbody.interpolation = RigidbodyInterpolation.Extrapolate;
            _draggable.rigidbody.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;

            // Saved mass is both the lerp target when off a platform and the value restored at the
            // end.
            var currentMass = _draggable.rigidbody.mass;

            // The drag ends when the object is destroyed, the flag is cleared, or the object
            // becomes owned or picked up.
            while (!_draggable.IsNullOrDestroyed() && _isDragging && !IsOwned(_draggable) && !IsPickedUp(_draggable))
            {
                if (_draggable.IsNullOrDestroyed())
                    yield return null;
                else
                {
                    // While the player stands on an active platform, mass eases toward 0.01, and
                    // back to the saved mass otherwise; at 60 fps the factor is 0.05, so each
                    // frame closes 5% of the gap.
                    _draggable.rigidbody.mass = Mathf.Lerp(_draggable.rigidbody.mass, _player.Movement.ActivePlatform.IsNullOrDestroyed() ? currentMass : 0.01f, Time.deltaTime * 3);
                    var ray = _player.PlayerCamera.GetRay(distance);
                    // The target is where the ray meets the dragging layers, else its end point,
                    // raised by the offset either way.
                    if (Physics.Raycast(ray.BaseRay, out var raycastHit, ray.Length, _draggingLayerMask))
                        _player.PlayerCamera.DraggingJoint.Rigidbody.MovePosition(raycastHit.point + DRAGGING_OFFSET_Y * Vector3.up);
                    else
                        _player.PlayerCamera.DraggingJoint.Rigidbody.MovePosition(ray.EndPoint + DRAGGING_OFFSET_Y * Vector3.up);

                    if (_player.IsOwner)
                    {
                        // Releasing Drag_Item, or any of the three permissions turning false,
                        // drops the object without a throw.
                        if (!_player.Input.GetButton(RewiredAction.Drag_Item) || !_draggable.CanDrag || !CanDrag || !_localCanDrag)
                            ReplicatedStopDrag(false);

                        // A Use_Item press throws; if a drop was also requested this frame, this
                        // later call leaves the throw flag set to true.
                        if (_player.Input.GetButtonDown(RewiredAction.Use_Item))
                        {
                            ReplicatedStopDrag(true);
                            if (Game.Mode.IsMultiplayer())
                            {
                                // The cooldown applies only in multiplayer.
                                _localCanDrag = false;
                                StartCoroutine(WaitToEnableDrag(WAIT_TO_ENABLE_AFTER_THROW));
                            }
                        }
                    }
                    yield return null;
                }
            }

            // Settings are restored only if the object still exists; the state reset below always
            // runs.
            if (!_draggable.IsNullOrDestroyed())
            {
                // Wakes the body so it resumes simulating with its restored settings.
                _draggable.rigidbody.WakeUp();
                _draggable.IsDragging = false;
                _draggable.EndDrag();
                _draggable.rigidbody.drag = _draggable.CurrentDrag;
                _draggable.rigidbody.angularDrag = _draggable.CurrentAngularDrag;
                _draggable.rigidbody.isKinematic = isKinematic;
                _draggable.rigidbody.interpolation = interpolation;
                _draggable.rigidbody.collisionDetectionMode = collisionDetection;
                _draggable.rigidbody.mass = currentMass;
                // The joint is detached before SetLocalDrag(false) reparents the object.
                _player.PlayerCamera.DraggingJoint.Joint.connectedBody = null;
                if (Game.Mode.IsMultiplayer() && saveablePrefab != null)
                    yield return StartCoroutine(SetLocalDrag(saveablePrefab, false));

                // A throw adds a velocity change of 6 along the camera's forward, regardless of
                // mass; a plain drop adds a small downward impulse of 0.1 against the camera's up.
                if (_throwObject)
                    _draggable.rigidbody.AddForce(_player.PlayerCamera.Camera.transform.forward * 6, ForceMode.VelocityChange);
                else
                    _draggable.rigidbody.AddForce(_player.PlayerCamera.Camera.transform.up * -0.1f, ForceMode.Impulse);
            }
            _isDragging = false;
            _draggable = null;
            _controller.CurrentHandler = null;
            if (_player.IsOwner)
            {
                _player.Input.SetAndCacheMapsEnabled(true);
                _player.Input.SetAndCacheMapsEnabled(false, GameRewiredMapCategory.Crafting);
            }
        }

        /// <summary>
        /// Starting a drag sets ParentId to Unknown; ending it reads the id of the object's current
        /// parent. On a client the object turns kinematic on release and non-kinematic on start;
        /// elsewhere SetKinematic receives false. A palm log applies this to its whole connected
        /// island.
        /// </summary>
        IEnumerator SetLocalDrag(SaveablePrefab saveablePrefab, bool enabled)
        {
            TransformId parentId = enabled ? TransformId.Unknown : saveablePrefab.gameObject.transform.parent.GetTransfromId();
            if (!(saveablePrefab as InteractiveObject_PALM_LOG).IsNullOrDestroyed())
            {
                var island = new System.Collections.Generic.HashSet<InteractiveObject_PALM_LOG>();
                GatherPalmLogsIsland(island, (InteractiveObject_PALM_LOG)saveablePrefab);
                // Only a client starting a drag rebuilds the island's physics first.
                if (enabled && Game.Mode.IsClient())
                    yield return StartCoroutine(RecreatePhysicsSetupForPalmLogsIsland(island));
                foreach (InteractiveObject_PALM_LOG log in island)
                {
                    log.ParentId = parentId;
                    log.SetKinematic(!enabled && Game.Mode.IsClient(), true);
                }
            }
            else
            {
                saveablePrefab.ParentId = parentId;
                if (!(saveablePrefab as InteractiveObject).IsNullOrDestroyed())
                    (saveablePrefab as InteractiveObject).SetKinematic(!enabled && Game.Mode.IsClient(), true);
            }
        }

        /// <summary>
        /// Walks depth-first through above and below links; the Contains check stops revisits, so a
        /// loop of links ends, and a null neighbour ends a branch.
        /// </summary>
        void GatherPalmLogsIsland(System.Collections.Generic.HashSet<InteractiveObject_PALM_LOG> island, InteractiveObject_PALM_LOG log)
        {
            if (log.IsNullOrDestroyed() || island.Contains(log))
                return;
            island.Add(log);
            GatherPalmLogsIsland(island, log.ConnectedAboveLog);
            GatherPalmLogsIsland(island, log.ConnectedBelowLog);
        }

        /// <summary>
        /// Rebuilds the island in four steps, waiting a frame after each: destroy fixed joints,
        /// remove rigidbodies, re-add them through CheckRigidbody, then rejoin each log to the one
        /// above it.
        /// </summary>
        IEnumerator RecreatePhysicsSetupForPalmLogsIsland(System.Collections.Generic.HashSet<InteractiveObject_PALM_LOG> island)
        {
            foreach (InteractiveObject_PALM_LOG log in island)
            {
                if (!log.FixedJoint.IsNullOrDestroyed())
                {
                    // The body link is cleared before the joint is destroyed.
                    log.FixedJoint.connectedBody = null;
                    log.FixedJoint.Destroy();
                    log.FixedJoint = null;
                }
            }
            yield return null;
            foreach (InteractiveObject_PALM_LOG log in island)
                log.RemoveRigidbody(true);
            yield return null;
            foreach (InteractiveObject_PALM_LOG log in island)
                log.CheckRigidbody(true);
            yield return null;
            foreach (InteractiveObject_PALM_LOG log in island)
                if (!log.ConnectedAboveLog.IsNullOrDestroyed())
                {
                    // Only logs with a neighbour above get a joint, tying each log to the one
                    // above it.
                    log.FixedJoint = log.gameObject.AddComponent<FixedJoint>();
                    log.FixedJoint.connectedBody = log.ConnectedAboveLog.rigidbody;
                }
            yield return null;
        }

        /// <summary>
        /// Starts the coroutine locally only; peer messages call this so that they don't post
        /// again.
        /// </summary>
        public void StartDraging(ISaveablePrefab draggable, float distance, Vector3 jointPosition)
        {
            StartCoroutine(Drag(draggable, distance, jointPosition));
        }

        /// <summary>
        /// Null or destroyed targets are ignored; otherwise the drag starts locally first and the
        /// message is posted afterwards.
        /// </summary>
        public void ReplicatedStartDrag(ISaveablePrefab draggable, float distance, Vector3 jointPosition)
        {
            if (!draggable.IsNullOrDestroyed())
            {
                StartDraging(draggable, distance, jointPosition);
                if (Game.Mode.IsMultiplayer())
                    new ReplicateStartDrag { Player = _player, Draggable = draggable, Distance = distance, JointPosition = jointPosition }.Post();
            }
        }

        /// <summary>
        /// Only flags the stop; the running Drag coroutine sees it on its next frame and cleans up.
        /// </summary>
        public void ReplicatedStopDrag(bool throwObject)
        {
            _isDragging = false;
            _throwObject = throwObject;
            if (Game.Mode.IsMultiplayer())
                new ReplicateStopDrag { Player = _player, ThrowObject = throwObject }.Post();
        }

        public IEnumerator WaitToEnableDrag(float waitTime)
        {
            yield return new WaitForSeconds(waitTime);
            _localCanDrag = true;
        }

        /// <summary>
        /// On peers, starts the same drag on the sending player's dragger.
        /// </summary>
        class ReplicateStartDrag : MultiplayerMessage
        {
            [Replicate] public IPlayer Player;
            [Replicate] public ISaveablePrefab Draggable;
            [Replicate] public float Distance;
            [Replicate] public Vector3 JointPosition;

            public override void OnPeer()
            {
                Player.Dragger.StartDraging(Draggable, Distance, JointPosition);
            }
        }

        /// <summary>
        /// Sets the fields directly instead of calling ReplicatedStopDrag, so receiving a stop
        /// never posts another one.
        /// </summary>
        class ReplicateStopDrag : MultiplayerMessage
        {
            [Replicate] public IPlayer Player;
            [Replicate] public bool ThrowObject;

            public override void OnPeer()
            {
                Dragger dragger = Player.Dragger;
                dragger._throwObject = ThrowObject;
                dragger._isDragging = false;
            }
        }
    }
}
