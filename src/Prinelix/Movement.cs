/*
 * Drives a first-person player's CharacterController every physics step. In Update the owning
 * client reads input: the auto-walk double tap, the crouch and sprint toggles and how long jump is
 * held. FixedUpdate then picks one mode (god mode, vehicle seat, ladder, swimming, ground movement
 * or falling), builds _targetVelocity, adds gravity and impulse velocities, and moves the
 * controller. Ledge climbs animate while IsBusy is raised, and raft platforms carry the player.
 * Owners write movement flags, controller height, platform-space pose and water offset into the
 * Bolt player state, and replicas read them back to place themselves. Initialize and SetPlayer
 * must run before the update loops do anything.
 */
using UnityEngine;
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using Renmelia;
using Prinelix.Events;
using Prinelix.Utilities;
using Photon.Bolt;
using Prinelix.Crafting;
using Prinelix.Serialization.Json;

namespace Prinelix {
    [RequireComponent(typeof(CharacterController))]
    public class Movement : MultiplayerBehaviour, INeedPlayerComponent, ISaveable, IIdleUntilInitialized, Renmelia.IMultiplayerState<IPlayerState> {

        #region Inner classes ====================================
        /// <summary>
        /// Posted by the owner after it ejects from an overturned vehicle. Each receiving peer
        /// ejects the same player from whatever vehicle its replica still references, and does
        /// nothing if that replica has no vehicle.
        /// </summary>
        private class ReplicateEject : MultiplayerMessage {
            [Replicate]
            public IPlayer Player;

            public override void OnPeer() {
                if (this.Player.Movement.Vehicle != null) {
                    this.Player.Movement.Vehicle.VehicleMovement.Eject(this.Player);
                }
            }
        }

        /// <summary>
        /// Posted by ReplicatedBreakBones in multiplayer, so that peers apply the broken-bones
        /// status effect to the same player that the sender applies it to locally.
        /// </summary>
        public class ReplicateBreakBones : MultiplayerMessage {
            [Replicate]
            public IPlayer Player;

            public override void OnPeer() {
                this.Player.Movement.BreakBones();
            }
        }

        /// <summary>
        /// Carries a direction and force so the receiving peer adds the impulse to that player's
        /// extra velocity. The null checks cover a player or movement component that no longer
        /// exists on this peer. AddVelocity still drops the impulse while the player is seated,
        /// climbing or busy.
        /// </summary>
        public class ReplicateAddVelocity : MultiplayerMessage
        {
            [Replicate] public IPlayer player;
            [Replicate] public Vector3 velocityDir;
            [Replicate] public float velocityForce;

            public override void OnPeer()
            {
                MultiplayerMng.Log($"Add velocity kestrel event");

                if (player != null && player.Movement != null)
                {
                    player.Movement.AddVelocity(velocityDir, velocityForce);
                }
            }
        }

        /// <summary>
        /// Adjusts the busy counter on the receiving peer: true increments and false decrements. A
        /// sender must pair each true with a later false, or input stays cleared on that peer.
        /// </summary>
        public class ReplicateIsBusy : MultiplayerMessage
        {
            [Replicate] public IPlayer player;
            [Replicate] public bool isBusy;

            public override void OnPeer()
            {
                MultiplayerMng.Log($"Is busy kestrel event");

                if (player != null && player.Movement != null)
                {
                    if (isBusy)
                    {
                        player.Movement.IsBusy++;
                    }
                    else
                    {
                        player.Movement.IsBusy--;
                    }
                }
            }
        }
        #endregion ================================================


        #region Fields ====================================
        /// <summary>
        /// Distance below the top of a tree's ladder collider at which upward climbing stops; see
        /// the maxLimit check in DoClimbLadder.
        /// </summary>
        [SerializeField] float                    _climbOffsetTreeEnd = 0.45f;
        /// <summary>
        /// Skill source reported on each physical skill tick granted while swimming; nothing in
        /// this class changes it.
        /// </summary>
        PlayerSkills.ExpSource                    _skillExpSource = PlayerSkills.ExpSource.SWIMMING;
        /// <summary>
        /// Countdown in seconds between physical skill grants while swimming; it is reset to 1 each
        /// time a tick is granted.
        /// </summary>
        float                                     physicalSkillCheckTimer = 1.0f;

        /// <summary>
        /// Two forward presses within 0.2 s start auto-walk. The same 0.2 is also used as the
        /// controller step offset, as the sprint-toggle cut-off speed (squared to 0.04) and as the
        /// minimum speed for sliding.
        /// </summary>
        const float DOUBLE_TAP_TIME = 0.2f;

        /// <summary>
        /// Serialized constraint bits. The UsingContraints getter sets or clears the Underwater and
        /// Floating bits from live state before returning the mask.
        /// </summary>
        [BitMask(typeof(UsingConstraint))]
        [SerializeField] UsingConstraint _usingContraints;

        private CharacterController              _characterController;
        private bool                             _debug = false;

        /// <summary>
        /// Busy counter that is incremented, decremented and tested as a bool. While it tests true,
        /// input is cleared, crouch, sprint and jump handling are skipped, rotation isn't applied
        /// and AddVelocity is ignored. ClimbLedge increments it and FinishLedgeClimb decrements it.
        /// </summary>
        public Prinelix.Utilities.Condition          IsBusy;
        public bool                              IsInCutscene = false;
        public bool                              _isInEndGameScene = false;

        public bool                              canJump = true;

        /// <summary>
        /// Taken from the player's game input in SetPlayer; CheckMovingPlatform turns dragging off
        /// while the player stands on the dragged rigidbody.
        /// </summary>
        IDragger                                 _dragger;
        IHolder                                  _holder;
        /// <summary>
        /// Layers hit by every ground, ceiling, slope, platform and jump-clearance cast in this
        /// class.
        /// </summary>
        [SerializeField] LayerMask               clipMask;

        /// <summary>
        /// Velocity built by the active mode each step and carried over to the next; its y keeps
        /// accumulating gravity while the player is airborne.
        /// </summary>
        private Vector3                          _targetVelocity = Vector3.zero;
        float                                    _playerSpeed;
        /// <summary>
        /// Added to the sampled wave height; it stays zero in this class.
        /// </summary>
        float                                    _playerFloatOffset = 0;

        bool                                     _inWater;
        public bool                              isFloating = false;

        public bool                              grounded;
        public bool                              crouched;
        public bool                              sprinting;
        public bool                              sliding;
        public bool                              falling;
        public bool                              touchingWater;

        /// <summary>
        /// Base speeds in metres per second, picked by DoSprint, DoCrouch, CheckSpeed, DoSwim and
        /// DoClimbLadder; IntroSceneSetup lowers several of them.
        /// </summary>
        float                                    walkSpeed = 3f;
        float                                    walkBackwardSpeed = 2f;
        float                                    runSpeed = 5.5f;
        float                                    crouchSpeed = 1.5f;
        float                                    swimSpeed = 2.5f;
        float                                    swimBackwardSpeed = 1.5f;
        float                                    diveSpeed = 2.5f;
        float                                    slideSpeed = 5f;
        float                                    ladderClimbSpeed = 0.8f;
        float                                    swimFastSpeed = 4f;
        float                                    diveFastSpeed = 4f;

        /// <summary>
        /// Controller heights for standing, crouching (also used in vehicles) and swimming.
        /// SetControllerHeight shifts the centre so the capsule's bottom stays where the standing
        /// capsule's bottom is.
        /// </summary>
        float                                    _playerControllerHeight = 1.8f;
        float                                    _crouchControllerHeight = 1.2f;
        float                                    _swimHeight = 1.2f;

        /// <summary>
        /// A jump sets vertical speed to 8 (6 in water), and gravity of -18 m/s² pulls it back
        /// down. The jump timer must reach 0.5 s before the next jump.
        /// </summary>
        float                                    _jumpHeight = 8f;
        float                                    _jumpInterval = 0.5f;
        float                                    _gravity = -18f;

        /// <summary>
        /// Downward part of the ground velocity that keeps the controller pressed onto slopes and
        /// steps, so the Move reports a Below collision and grounded stays true.
        /// </summary>
        float                                    _antiBumpFactor = 0.75f;

        /// <summary>
        /// Wave height under the player plus a small bob, refreshed each physics step by
        /// CheckOceanHeight.
        /// </summary>
        float                                    _oceanHeight;

        /// <summary>
        /// Last controller hit normal with its y made positive. Set in OnControllerColliderHit and
        /// used for slope speed and sliding.
        /// </summary>
        Vector3                                  groundNormal;
        /// <summary>
        /// Rotation applied to the transform at the end of FixedUpdate. It is normally the camera
        /// yaw and becomes the ladder facing while climbing.
        /// </summary>
        Quaternion                               _controllerRotation;

        /// <summary>
        /// Height at which the current fall began. CheckFalling keeps it at the current height
        /// while the player is grounded, on a ladder or ledge, or in water, and DoLand measures
        /// fall damage from it.
        /// </summary>
        private float                            _fallStartLevel;

        /// <summary>
        /// Half the controller height plus skin width, computed once in Awake. The ceiling and
        /// floor sphere casts use it minus the radius as their length.
        /// </summary>
        float                                    _ccRayDistance;

        /// <summary>
        /// Starts full, so the first jump needs no wait; CheckJump resets it to zero on each jump.
        /// </summary>
        float                                    _jumpCooldownTimer = 0f;
        /// <summary>
        /// Seconds spent airborne. DoFall counts it up, and ground, ladder and ledge modes reset
        /// it; swimming resets it except while surface floating steers along the camera.
        /// </summary>
        float                                    _inAirTime;

        /// <summary>
        /// Velocity derived from how far the transform moved per step in CalculateVelocity, not
        /// from the controller; _previousPosition holds the last sample.
        /// </summary>
        Vector3                                  calculatedVelocity;
        Vector3                                  _previousPosition;

        /// <summary>
        /// _extraVelocity holds AddVelocity impulses that decay toward zero each step.
        /// _extraJumpVelocity holds a raft rigidbody's velocity captured at jump time and is
        /// cleared on landing.
        /// </summary>
        Vector3                                  _extraVelocity = Vector3.zero;
        Vector3                                  _extraJumpVelocity = Vector3.zero;

        /// <summary>
        /// True only while standing on a collider tagged Terrain out of water. Cleared at the start
        /// of each owner step and copied into the network state.
        /// </summary>
        public bool                              terrainGrounded = false;

        /// <summary>
        /// Raft transform the player stands on. _activeLocalPlatformPoint is the player's position
        /// in that raft's space, which FollowActivePlatform uses to carry the player.
        /// _previousPlatform is the MovingPlatform that gets OnExit when the player leaves.
        /// </summary>
        [SerializeField] Transform               _activePlatform;
        bool                                     _activePlatformFollow;
        MovingPlatform                           _previousPlatform = null;
        Vector3                                  _activeLocalPlatformPoint;

        /// <summary>
        /// activeLadder is assigned outside this class. _canClimbLadder means the player faces it
        /// closely enough, and _climbingLadder means attached. Trees keep the player
        /// _treeSnapOffset from their axis and flat ladders keep _ladderSnapOffset.
        /// </summary>
        public Ladders                           activeLadder;
        bool                                     _climbingLadder;
        bool                                     _canClimbLadder;
        Quaternion                               _ladderRot;
        float                                    _treeSnapOffset = 0.45f;
        float                                    _ladderSnapOffset = 0.3f;

        /// <summary>
        /// activeLedge is assigned outside this class. _ledgeClimbed is the ledge being climbed
        /// until FinishLedgeClimb places the player on its landing point.
        /// </summary>
        bool                                     _climbingLedge;
        bool                                     _canClimbLedge;
        public Player_Ledge                      activeLedge;
        Player_Ledge                             _ledgeClimbed;

        /// <summary>
        /// While this is a live object, FixedUpdate seats the player in it instead of running
        /// normal movement.
        /// </summary>
        public IVehicle                          Vehicle;

        /// <summary>
        /// When true, Update skips input and FixedUpdate only turns the body to the camera's yaw.
        /// </summary>
        public bool                              GodMode;

        /// <summary>
        /// Input snapshot taken in DoInput each frame and consumed by FixedUpdate. The axes are -1,
        /// 0 or 1 after the deadzone.
        /// </summary>
        float _inputX;
        float _inputY;
        /// <summary>
        /// 1 for straight input, 0.7071 when both axes are pressed, and 0 after ClearInput.
        /// </summary>
        float _inputModifyFactor;
        bool _inputJumpPress;
        bool _inputJumpPressUp;
        bool _inputCrouch;
        bool _inputCrouchPress;
        bool _inputSprint;
        bool _inputSprintPress;
        bool _inputClimb;
        /// <summary>
        /// Seconds jump has been held; ledge and ladder climbs start only after 0.3 s.
        /// </summary>
        float _inputClimbDownTime;
        float _lastTapTime;
        /// <summary>
        /// _sprintButtonDown and _crouchButtonDown are the effective held states after toggle
        /// handling, not the raw buttons.
        /// </summary>
        bool _sprintButtonDown;
        bool _sprintToggle;
        bool _doubleTap;
        bool _crouchButtonDown;
        bool _crouchToggle;
        bool _climbAvailable;

        IPlayer                                 _player;

        /// <summary>
        /// Invoked the first time the player stands on terrain out of water; the field is then
        /// cleared, so it fires at most once.
        /// </summary>
        [SerializeField] UnityEvent             _onReachedShore;

        bool                                    _reachedShoreCheck = false;

        /// <summary>
        /// Interpolators that smooth a replica's position and rotation rebuilt from platform-space
        /// state; each receives a start pose and successive targets.
        /// </summary>
        Renmelia.IBaseSync<Vector3>              _platformPositionSync = new Renmelia.ZenoSyncPos();
        Renmelia.IBaseSync<Quaternion>           _platformRotationSync = new Renmelia.ZenoSyncRot();
        /// <summary>
        /// Previous published platform-space position, used by the owner to decide whether it moved
        /// relative to the platform.
        /// </summary>
        Vector3                                 _lastPlatformSpacePosition = Vector3.zero;

        bool                                    _initialized = false;
        bool                                    _autoWalk = true;
        #endregion ========================================

        #region State sync ================================
        /// <summary>
        /// Bolt player state attached to this entity; owners write it and replicas read it.
        /// </summary>
        public IPlayerState MultiplayerState {
            get {
                return this.GetMultiplayerState<IPlayerState>();
            }
        }
        #endregion ========================================


        #region Properties ================================
        /// <summary>
        /// Reading this updates the stored mask as a side effect: the Underwater bit follows
        /// InWater and the Floating bit follows isFloating, and other bits come back as serialized.
        /// For example, floating at the surface sets both bits, because InWater is also true.
        /// </summary>
        public UsingConstraint UsingContraints {
            get {
                if (InWater) {
                    _usingContraints |= UsingConstraint.Underwater;
                } else {
                    _usingContraints &= ~UsingConstraint.Underwater;
                }

                if (isFloating) {
                    _usingContraints |= UsingConstraint.Floating;
                } else {
                    _usingContraints &= ~UsingConstraint.Floating;
                }

                return _usingContraints;
            }
        }

        /// <summary>
        /// Fetches the required component again if the cached reference is missing or destroyed.
        /// </summary>
        public CharacterController CharacterController {
            get {
                if (!_characterController) {
                    _characterController = GetComponent<CharacterController>();
                }

                return _characterController;
            }

            set {
                _characterController = value;
            }
        }

        public bool IsInEndGameScene {
            get {
                return _isInEndGameScene;
            }

            set {
                _isInEndGameScene = value;
            }
        }

        /// <summary>
        /// Fixed step inside FixedUpdate and frame time inside Update, so shared helpers get the
        /// right step whichever loop calls them, e.g. CheckInputClimb from Update and CheckJump
        /// from FixedUpdate.
        /// </summary>
        float DeltaTime {
            get {
                return Time.inFixedTimeStep ? Time.fixedDeltaTime : Time.deltaTime;
            }
        }

        /// <summary>
        /// Required for sprinting on land and for fast swimming; this class never assigns it.
        /// </summary>
        public bool CanSprint { 
            get; 
            set; 
        }

        // Gets/sets whether the player is in water.
        public bool InWater {
            get {
                return _inWater;
            }

            // Calls OnInWaterChanged with the new value only on a real change; on the owner,
            // entering water records the water offset.
            set {
                if (_inWater != value) {
                    OnInWaterChanged(value);
                }

                _inWater = value;
            }
        }

        // Simply an alias for / inverse for IsFloating (semantic stuff).
        public bool IsUnderwater {
            // Diving counts as underwater, and floating at the surface does not; CheckLedge
            // refuses ledges in this state.
            get {
                return InWater && !isFloating;
            }
        }

        /// <summary>
        /// Capsule centre in world space, used as the origin of the ceiling, floor and platform
        /// casts. It reads the field set in Awake directly.
        /// </summary>
        protected Vector3 PlayerPosition { 
            get {
                return transform.position + _characterController.center;
            }
        }

        // The platform that we're on, to carry us along.
        public Transform ActivePlatform {
            get {
                return _activePlatform;
            }

            // Only a real change calls OnActivePlatformChanged, which on the owner re-stores the
            // local platform point and republishes the network platform.
            set {
                if (value != _activePlatform) {
                    _activePlatform = value;
                    OnActivePlatformChanged();
                }
            }
        }

        // Whether we should follow the platform or not.
        private bool ActivePlatformFollow
        {
            get
            {
                return _activePlatformFollow;
            }

            set
            {
                // A real change re-stores the local point and republishes the platform-space pose
                // on the owner.
                if (value != _activePlatformFollow)
                {
                    _activePlatformFollow = value;
                    OnActivePlatformFollowChanged();
                }
            }
        }

        public bool ClimbingLadder {
            get { 
                return _climbingLadder; 
            }

            // Plain setter with no events; UpdateReplicantState uses it to mirror state, unlike
            // ExitLadder, which also raises EndClimbing.
            set {
                _climbingLadder = value;
            }
        }

        public bool ClimbingLedge {
            get {
                return _climbingLedge;
            }
        }

        public bool CrouchToggle { 
            get {
                return _crouchToggle;
            }

            set {
                _crouchToggle = value;
            }
        }

        public bool ClimbAvailable {
            get {
                return _climbAvailable;
            }

            set {
                // Raises ClimbChanged only when the flag flips; FixedUpdate assigns it every owner
                // step.
                if (_climbAvailable != value) {
                    _climbAvailable = value;
                    OnClimbChanged(_climbAvailable);
                }
            }
        }

        IPlayer INeedPlayerComponent.Player {
            get {
                return _player;
            }
        }
        #endregion ========================================


        #region Events ==============================================
        /// <summary>
        /// Raised by OnClimbedLedge when a ledge climb starts. OnDestroy clears this and every
        /// other event's subscribers.
        /// </summary>
        public event System.Action ClimbedLedge;

        protected virtual void OnClimbedLedge() {
            if (ClimbedLedge != null) {
                ClimbedLedge();
            }
        }

        public event System.Action Jumped;

        protected virtual void OnJumped() { 
            if (Jumped != null) { 
                Jumped(); 
            }
        }

        /// <summary>
        /// Raised by DoLand with Water or Ground; not raised for a landing above the fall start or
        /// while climbing.
        /// </summary>
        public event System.Action<LandType> Landed;

        protected virtual void OnLanded(LandType land) { 
            if (Landed != null) { 
                Landed(land); 
            }
        }

        public event System.Action BeginClimbing;

        protected virtual void OnBeginClimbing() {
            if (BeginClimbing != null) {
                BeginClimbing();
            }
        }

        public event System.Action EndClimbing;

        protected virtual void OnEndClimbing() { 
            if (EndClimbing != null) { 
                EndClimbing(); 
            }
        }

        public event System.Action<bool> ClimbChanged;

        protected virtual void OnClimbChanged(bool value) {
            if (ClimbChanged != null) { 
                ClimbChanged(value);
            }
        }
        #endregion ==================================================


        #region MonoBehaviour methods ===============================
        /// <summary>
        /// Radius 0.25, a 60° slope limit, a 0.2 step offset and 0.03 skin width. detectCollisions
        /// is off, so other rigidbodies and controllers don't collide with this capsule, while Move
        /// still collides with the world.
        /// </summary>
        void Awake() {
            _characterController = GetComponent<CharacterController>();
            _characterController.radius = 0.25f; 
            _characterController.slopeLimit = 60f;
            _characterController.stepOffset = DOUBLE_TAP_TIME;
            _characterController.skinWidth = 0.03f;
            _characterController.detectCollisions = false;
            // Uses the height from the prefab at this point; for example, 1.8 gives 0.9 + 0.03 =
            // 0.93.
            _ccRayDistance = _characterController.height * 0.5f + _characterController.skinWidth;
            _playerSpeed = walkSpeed;

            _jumpCooldownTimer = _jumpInterval;
        }

        public bool IsInitialized => _initialized;

        /// <summary>
        /// Guarded by the flag, so listeners are registered only once. Until this runs, Update,
        /// LateUpdate and FixedUpdate return at once.
        /// </summary>
        public void Initialize() {
            if (_initialized) {
                return;
            }

            _initialized = true;

            EventManager.AddListener < OptionsAppliedEvent > (EventManager_OptionsAppliedEvent);
            EventManager.AddListener < QuickCrafterMenuOpenedEvent > (EventManager_QuickCrafterMenuOpenedEvent);
            EventManager.AddListener < CrafterMenuOpenedEvent > (EventManager_CrafterMenuOpenedEvent);
            EventManager.AddListener <ServerJoinInProgressStarted> (EventManager_ServerJoinInProgressStarted);

            LoadOptions();
        }

        /// <summary>
        /// Binds the state's replicated transform to this transform, and watches the Platform
        /// property so placement switches between the bound transform and platform-space values.
        /// </summary>
        public override void Attached() {
            base.Attached();
            MultiplayerState.SetTransforms(MultiplayerState.Transform, transform);

            MultiplayerState.AddCallback("Platform", OnPlatformChanged);
        }

        /// <summary>
        /// Must run before the update loops: input, camera, statistics and the dragger are all
        /// reached through _player.
        /// </summary>
        public void SetPlayer(IPlayer player) {
            _player = player;
            _dragger = _player.GameInput.Dragger;
        }

        /// <summary>
        /// Drops every event subscriber and removes the listeners that Initialize registered.
        /// </summary>
        void OnDestroy() {
            BeginClimbing = null;
            EndClimbing = null;
            ClimbedLedge = null;
            Jumped = null;
            Landed = null;
            ClimbChanged = null;

            EventManager.RemoveListener < OptionsAppliedEvent > (EventManager_OptionsAppliedEvent);
            EventManager.RemoveListener < QuickCrafterMenuOpenedEvent > (EventManager_QuickCrafterMenuOpenedEvent);
            EventManager.RemoveListener < CrafterMenuOpenedEvent > (EventManager_CrafterMenuOpenedEvent);
            EventManager.RemoveListener <ServerJoinInProgressStarted>(EventManager_ServerJoinInProgressStarted);
        }
        #endregion ==================================================

        /// <summary>
        /// Reads the crouch toggle, sprint toggle and auto-walk options. Turning auto-walk off also
        /// cancels an auto-walk in progress. Called from Initialize and whenever options are
        /// applied.
        /// </summary>
        public void LoadOptions() {
            _crouchToggle = Options.InputSettings.CrouchToggle == Quality_OFF_ON.ON;
            _sprintToggle = Options.InputSettings.SprintToggle == Quality_OFF_ON.ON;
            _autoWalk = Options.InputSettings.AutoWalk == Quality_OFF_ON.ON;

            if (!_autoWalk) {
                _doubleTap = false;
            }
            Debug.Log("Movement:: Loaded settings");
        }

        void EventManager_OptionsAppliedEvent(OptionsAppliedEvent e) {
            LoadOptions();
        }

        /// <summary>
        /// Opening a crafter menu, opening the quick crafter or starting a server join all cancel
        /// auto-walk.
        /// </summary>
        void EventManager_CrafterMenuOpenedEvent(CrafterMenuOpenedEvent e) {
            StopAutoWalk();
        }

        void EventManager_ServerJoinInProgressStarted(ServerJoinInProgressStarted @event) {
            StopAutoWalk();
        }

        void EventManager_QuickCrafterMenuOpenedEvent(QuickCrafterMenuOpenedEvent e) {
            StopAutoWalk();
        }

        /// <summary>
        /// Busy players get zero; otherwise the raw axis is snapped to -1, 0 or 1.
        /// </summary>
        public float GetHorizontalInput() {
            if (IsBusy) {
                return 0f;
            }

            return GetNormalizedInputAxis(_player.Input.GetAxis((int)InputActionEnum.MOVE_HORIZONTAL), 0.25f);
        }

        /// <summary>
        /// While auto-walk is on this returns full forward whatever the stick does, until a
        /// backward press, a slow forward tap or StopAutoWalk clears the flag.
        /// </summary>
        public float GetVerticalInput() {
            if (IsBusy) {
                return 0f;
            }

            if (!_doubleTap) { 
                return GetNormalizedInputAxis(_player.Input.GetAxis((int)InputActionEnum.MOVE_VERTICAL), 0.25f);
            }

            return 1f;
        }

        /// <summary>
        /// Digital snap with a deadzone: 0.6 gives 1, -0.3 gives -1 and 0.2 gives 0. Analogue
        /// magnitude is discarded, so movement runs at full speed or not at all.
        /// </summary>
        float GetNormalizedInputAxis(float rawInput, float deadzone = 0.25f) {
            return rawInput > deadzone ? 1 : rawInput < -deadzone ? -1 : 0;
        }

        /// <summary>
        /// In a vehicle other than a rudder or boat motor, the player faces the seat orientation.
        /// At those two, or outside vehicles, only the camera yaw is used, so the body stays
        /// upright.
        /// </summary>
        Quaternion GetRotation() {
            if (CheckVehicle()) {
                Constructing_RUDDER rudder = Vehicle as Constructing_RUDDER;
                Constructing_BOAT_MOTOR boatMotor = Vehicle as Constructing_BOAT_MOTOR;
                if (rudder == null && boatMotor == null) {
                    return Vehicle.VehicleMovement.GetSeatOrientation(_player).Rotation;
                }
            }

            return Quaternion.Euler(new Vector3(0f, _player.PlayerCamera.transform.eulerAngles.y, 0f));
        }

        bool CheckDevMode() {
            return GodMode;
        }

        /// <summary>
        /// True only for a Vehicle that is neither null nor a destroyed Unity object.
        /// </summary>
        public bool CheckVehicle() {
            return !Vehicle.IsNullOrDestroyed();
        }

        /// <summary>
        /// Zeroing the fall start means DoLand later measures from height 0, so landings above 0
        /// skip damage.
        /// </summary>
        void DoDevMode() {
            transform.rotation = GetRotation();

            _fallStartLevel = 0;
        }

        /// <summary>
        /// Clears walking, swimming, ladder and ledge states and puts the player on the seat every
        /// step. Keeping _fallStartLevel at the seat height means a fall after leaving the vehicle
        /// is measured from there.
        /// </summary>
        void DoVehicle() {
            falling = false;
            grounded = true;
            InWater = false;
            ActivePlatformFollow = false;
            _climbingLadder = false;
            activeLadder = null;
            _climbingLedge = false;

            VehicleSeatOrientation vehicleOrientation = Vehicle.VehicleMovement.GetSeatOrientation(_player);

            transform.position = vehicleOrientation.Position;
            transform.rotation = GetRotation();

            _fallStartLevel = transform.position.y;

            // An overturned vehicle throws the player out; the owner then posts ReplicateEject so
            // other peers eject the replica too.
            if (Vehicle.VehicleMovement.IsOverturned()) {
                Vehicle.VehicleMovement.Eject(_player);

                if (_player.IsOwner) {
                    new ReplicateEject() { Player = _player }.Post();
                }
            }
        }

        /// <summary>
        /// A backward press cancels auto-walk. Each forward press recomputes the flag: taps at
        /// 10.00 s and 10.15 s turn it on, and a later single tap more than 0.2 s after the last
        /// one turns it off.
        /// </summary>
        void DoAutoMove() { 
            if (!_autoWalk) {
                return;
            }

            if (_player.Input.GetNegativeButtonDown((int)InputActionEnum.MOVE_VERTICAL)) {
                _doubleTap = false;
                return;
            }

            if (_player.Input.GetButtonDown((int)InputActionEnum.MOVE_VERTICAL)) {
                _doubleTap = Time.time < _lastTapTime + DOUBLE_TAP_TIME;
                _lastTapTime = Time.time;
            }
        }

        public void StopAutoWalk() {
            _doubleTap = false;
        }

        /// <summary>
        /// Busy players get all input cleared, including a zero diagonal factor, so FixedUpdate
        /// produces no input-driven motion.
        /// </summary>
        void DoInput() {
            if (IsBusy) {
                ClearInput();
                return;
            }

            _inputX = GetHorizontalInput(); 
            _inputY = GetVerticalInput();

            _inputJumpPress = _player.Input.GetButtonDown((int)InputActionEnum.JUMP);        
            _inputJumpPressUp = _player.Input.GetButtonUp((int)InputActionEnum.JUMP);        
            _inputClimb = _player.Input.GetButton((int)InputActionEnum.JUMP);        
            _inputCrouchPress = _player.Input.GetButtonDown((int)InputActionEnum.CROUCH); 
            _inputCrouch = _player.Input.GetButton((int)InputActionEnum.CROUCH); 
            _inputSprintPress = _player.Input.GetButtonDown((int)InputActionEnum.SPRINT); 
            _inputSprint = _player.Input.GetButton((int)InputActionEnum.SPRINT); 

            // Both axes at ±1 would give a vector of length √2, so each is scaled by 0.7071; for
            // example, (1, 1) becomes (0.7071, 0.7071), with length 1.
            _inputModifyFactor = 1;
            if (Mathf.Abs(_inputX) == 1 && Mathf.Abs(_inputY) == 1) {
                _inputModifyFactor = !Mathf.Approximately(_inputX, 0) && !Mathf.Approximately(_inputY, 0) ? 0.7071f : 1f;
            }
        }

        void ClearInput() {
            _inputX = 0;
            _inputY = 0;
            _inputJumpPress = false;
            _inputJumpPressUp = false;
            _inputClimb = false;
            _inputCrouch = false;
            _inputCrouchPress = false;
            _inputSprint = false;
            _inputSprintPress = false;
            _inputModifyFactor = 0;
        }

        /// <summary>
        /// Finite difference of positions over one step; for example, 0.11 m in a 0.02 s step is
        /// 5.5 m/s. At time scale zero it reports zero and skips the division by a zero step.
        /// </summary>
        void CalculateVelocity() {
            if (Time.timeScale > 0) {
                calculatedVelocity = (transform.position - _previousPosition) / DeltaTime;
                _previousPosition = transform.position;
            }  else {
                calculatedVelocity = Vector3.zero;
            }
        }

        // Update is called once per frame
        void Update() {
            // Nothing runs before Initialize or while a scene loads. Below this point only the
            // owner continues, and god mode, disabled physics simulation or a knocked-out player
            // also skip input.
            if (!_initialized || LevelLoader.IsLoadingScene()) {
                return;
            }

            if (CheckDevMode() || !Physics.autoSimulation || !_player.IsOwner || _player.Statistics.KnockedOut) {
                return;
            }

            // Order matters: auto-walk state feeds GetVerticalInput inside DoInput, and DoInput's
            // presses feed the crouch, sprint and climb trackers that follow.
            DoAutoMove();
            DoInput();
            CheckInputCrouch();
            CheckInputSprint();
            CheckInputClimb();
            // Height is adjusted per frame from the last physics step's crouch, water and climb
            // state, and the raft carry keeps the player on a moving platform between physics
            // steps.
            CheckControllerHeight();
            FollowActivePlatform();
        }

        /// <summary>
        /// Owners publish their platform-space pose and water offset after this frame's movement;
        /// replicas place themselves from those same values.
        /// </summary>
        protected void LateUpdate() {
            if (!IsInitialized) {
                return;
            }

            if (_player.IsOwner) {
                UpdatePlatformFromTransform();
                UpdateInWaterOffsetFromTransform(InWater);
            } else {
                UpdateTransformFromPlatform();
                UpdateTransformFromInWaterOffset(InWater);
            }
        }

        // Update is called at fixed step aligned with physics update step (usually 50 Hz)
        void FixedUpdate() {
            // Exits before anything else for an uninitialised component, a loading scene, a
            // missing player or a knocked-out player.
            if (!_initialized || LevelLoader.IsLoadingScene() || _player == null || _player.Statistics.KnockedOut) {
                return;
            }

            // Replicas only mirror the state flags, compute velocity, detect platforms and sample
            // waves for LateUpdate's water placement. Owners first publish the flags from the
            // previous step.
            if (_player != null && !_player.IsOwner) {
                UpdateReplicantState();
                CheckOceanHeight();
                return;
            } else {
                UpdateOwnerState();
            }

            CalculateVelocity();

            if (CheckDevMode()) {
                DoDevMode();
                return;
            }

            if (CheckVehicle()) {
                DoVehicle();
                return;
            }

            // With physics auto-simulation off, the owner still publishes state and velocity but
            // doesn't move.
            if (!Physics.autoSimulation) {
                return;
            }

            // Uses last step's ledge and ladder results, before CheckLedge and CheckLadder refresh
            // them below.
            ClimbAvailable = (_canClimbLedge && !_climbingLedge) || (_canClimbLadder && !_climbingLadder);

            terrainGrounded = false;
            sliding = false;

            _controllerRotation = GetRotation();

            // Order matters: wave height feeds CheckInWater, whose InWater result decides whether
            // CheckFalling resets the fall start, and ledge and ladder availability must be known
            // before a mode is chosen.
            CheckOceanHeight();
            CheckInWater();
            CheckFalling();
            CheckLedge();
            DoClimbLedge();
            CheckLadder();

            // Ladder mode starts once jump has been held 0.3 s in front of a climbable ladder, or
            // continues while attached. Otherwise the character model returns to its normal
            // position, and water takes priority over ground, which takes priority over falling.
            if (_canClimbLadder && (_inputClimbDownTime > 0.3f || _climbingLadder)) {
                DoClimbLadder();
            } else {
                _player.Character.CurrentCharacterPosition = _player.Character.PlayerCharacterPosition;

                if (InWater) {
                    DoSwim();
                }

                else if (grounded) {
                    DoMove();
                }

                else {
                    DoFall();
                }
            }

            // During a ledge climb the controller is disabled and the animation moves the player,
            // so no gravity or Move is applied.
            if (_climbingLedge) {
                return;
            }

            // Gravity accumulates into the stored velocity, so falls speed up each step; ground
            // mode rebuilds the velocity every step, which resets it.
            if (!InWater && !_climbingLadder && !_climbingLedge) {
                _targetVelocity.y += _gravity * DeltaTime;
            }
    
            // The raft carry runs before Move, so the controller's own motion starts from the
            // carried position.
            FollowActivePlatform();

            // Grounded comes only from a Below collision in this Move. Walking forward at 3 m/s
            // gives y = -2.25, plus -0.36 of gravity, so over 0.02 s the player moves 0.06 m
            // forward and about 0.05 m down into the ground.
            grounded = (CharacterControllerMove((_targetVelocity + _extraVelocity + _extraJumpVelocity) * DeltaTime) & CollisionFlags.Below) != 0;

            // Impulses fade exponentially: each 0.02 s step keeps 96%, so a 10 m/s push drops to
            // about 3.6 m/s after half a second.
            _extraVelocity = Vector3.Lerp(_extraVelocity, Vector3.zero, DeltaTime * 2.0f);

            // Platform detection runs after Move so that it sees this step's grounded result.
            CheckMovingPlatform();

            if (!IsBusy) {
                transform.rotation = _controllerRotation;
            }

            _player.Character.Moving(_inputX, _inputY);
        }

        /// <summary>
        /// All controller moves go through here so the platform-local point is re-stored right
        /// after moving. Without this, the next FollowActivePlatform would put the player back
        /// where they stood before the move.
        /// </summary>
        CollisionFlags CharacterControllerMove(Vector3 intendedDelta) {
            var collisionFlags = _characterController.Move(intendedDelta);
            UpdateFollowActivePlatformInternalData();
            return collisionFlags;
        }

        /// <summary>
        /// Places the player at the stored platform-local point under the platform's current pose,
        /// so any raft motion since the last store carries the player along.
        /// </summary>
        void FollowActivePlatform()
        {
            if (ActivePlatform.IsNullOrDestroyed() || !ActivePlatformFollow)
            {
                return;
            }

            transform.position = ActivePlatform.TransformPoint(_activeLocalPlatformPoint);
        }

        void UpdateFollowActivePlatformInternalData()
        {
            if (ActivePlatform.IsNullOrDestroyed() || !ActivePlatformFollow)
            {
                return;
            }

            _activeLocalPlatformPoint = ActivePlatform.InverseTransformPoint(transform.position);
        }

        /// <summary>
        /// Ground mode. A landing from a fall is handled first, so fall damage uses the height
        /// where grounded became true.
        /// </summary>
        void DoMove() {
            _inAirTime = 0f;

            if (falling) {
                falling = false;
                DoLand();
            }

            CheckSliding();

            if (sliding) {
                // OrthoNormalize normalises the normal and turns temp into a tangent along the
                // slope; sliding uses that direction at 5 m/s instead of input.
                Vector3 temp = new Vector3(groundNormal.x, -groundNormal.y, groundNormal.z);
                Vector3.OrthoNormalize(ref groundNormal, ref temp);
                _targetVelocity = temp;
                _targetVelocity *= slideSpeed;
            }

            else {
                CheckSpeed();

                // Input plus a fixed downward push, rotated into the player's facing and scaled by
                // speed. On slopes the whole vector is scaled by the normal's y: a 30° slope (y ≈
                // 0.87) turns a 3 m/s walk into about 2.6 m/s.
                _targetVelocity = new Vector3(_inputX * _inputModifyFactor, -_antiBumpFactor, _inputY * _inputModifyFactor); 
                _targetVelocity = transform.TransformDirection(_targetVelocity); 
                _targetVelocity *= _playerSpeed;

                // Before any hit the normal is zero, so scaling by it would stop all movement.
                if (groundNormal.y != 0) {
                    _targetVelocity *= Mathf.Clamp01(groundNormal.y);
                }
            }

            // Crouch runs before sprint so a sprint can override crouch speed. Both set the speed
            // for the next step, because this step's velocity is already scaled.
            if (!IsBusy) { 
                DoCrouch();
                DoSprint(); 
                CheckJump();
            }
        }

        /// <summary>
        /// Swim mode. Floating holds the player at the wave height. Diving steers along the camera,
        /// with jump held moving up and crouch held moving down.
        /// </summary>
        void DoSwim() {
            if (!InWater) {
                return;
            }

            if (crouched && !CheckCollisionUp()) {
                crouched = false;
            }

            // Speeds are 1.5 backward, 2.5 floating or diving, and 4 when fast. A non-sprint step
            // also clears the sprint latch, so a toggled sprint ends when forward input stops.
            if (_sprintButtonDown && CanSprint && !Mathf.Approximately(_inputY, 0) && !_player.Statistics.OutOfBreath && !CheckBrokenBones()) {
                sprinting = true;
                _playerSpeed = _inputY < 0 ? swimBackwardSpeed : isFloating ? swimFastSpeed : diveFastSpeed;
            } else {
                sprinting = _sprintButtonDown = false;
                _playerSpeed = _inputY < 0 ? swimBackwardSpeed : isFloating ? swimSpeed : diveSpeed;
            }

            // Broken bones halve the chosen speed; for example, fast floating at 4 becomes 2.
            if (CheckBrokenBones()) {
                float tempSpeed = _playerSpeed * 0.5f;
                _playerSpeed = tempSpeed;
            }

            if (isFloating) {
                Vector3 floatingSpeed = new Vector3(_inputX * _inputModifyFactor, 0, _inputY * _inputModifyFactor);
                floatingSpeed = transform.TransformDirection(floatingSpeed);
                floatingSpeed *= _playerSpeed;

                // Floating steers along the camera instead of holding the surface when RotationY
                // exceeds 25 while pushing forward, after over a second of air time, or while the
                // jump timer is still refilling.
                if ((_player.PlayerCamera.MouseLook.RotationY > 25f && _inputY > 0) || (_inAirTime > 1f || _jumpCooldownTimer < _jumpInterval)) {
                    floatingSpeed = new Vector3(_inputX * _inputModifyFactor, 0, _inputY * _inputModifyFactor);
                    floatingSpeed = _player.PlayerCamera.Camera.transform.TransformDirection(floatingSpeed);
                    floatingSpeed *= _playerSpeed;
                } else {
                    // Spring toward the surface: vertical speed is 20 times the gap, so 0.1 m
                    // below the wave gives 2 m/s up and 0.05 m above gives 1 m/s down.
                    _inAirTime = 0f;

                    int floatingConstant = 20;
                    float oceanPlaneHeight = _oceanHeight - transform.position.y;

                    floatingSpeed.y = oceanPlaneHeight * floatingConstant;
                    _targetVelocity.y = oceanPlaneHeight * floatingConstant;
                }                

                // Closes 1.2 × dt of the gap per step, about 2.4% at 50 Hz, so surface swimming
                // changes speed slowly.
                _targetVelocity = Vector3.Lerp(_targetVelocity, floatingSpeed, DeltaTime * 1.2f);

                CheckAndIncreasePhysicalSkills(floatingSpeed);
            }

            if (!isFloating) {
                _inAirTime = 0f;

                // Calculate from Camera rotation
                Vector3 diveSpeed = new Vector3(_inputX * _inputModifyFactor, 0, _inputY * _inputModifyFactor);
                diveSpeed = _player.PlayerCamera.Camera.transform.TransformDirection(diveSpeed); 

                if (_inputClimb) {
                    diveSpeed.y += 0.5f;
                } else if (_inputCrouch) {
                    diveSpeed.y -= 0.5f;
                }

                diveSpeed *= _playerSpeed;

                // Blend rate grows with speed: 1.5 × controller speed, clamped to 1–20. At 2 m/s
                // the rate is 3, which closes 6% of the gap per 0.02 s step.
                float spd = Mathf.Clamp(Mathf.Abs(_characterController.velocity.magnitude) * 1.5f, 1, 20);

                _targetVelocity = Vector3.Lerp(_targetVelocity, diveSpeed, DeltaTime * spd);

                CheckAndIncreasePhysicalSkills(diveSpeed);
            }

            if (!IsBusy) {
                CheckJump();
            }

            // Entering water from a fall counts as a landing, which raises Landed with Water and
            // applies no damage.
            if (falling) {
                falling = false;
                DoLand();
            }
        }
        
        /// <summary>
        /// Airborne mode. Falling only starts after 0.3 s in the air, so short drops don't count as
        /// landings.
        /// </summary>
        void DoFall() { 
            _inAirTime += DeltaTime;

            if (!falling && _inAirTime > 0.3f) {            
                falling = true;
            }

            // Air control is 65% of the current speed; walking at 3 m/s gives 1.95 m/s.
            if (!sliding && !IsBusy) {
                float tempSpeed = _playerSpeed * 0.65f;
                _targetVelocity.x = _inputX * tempSpeed * _inputModifyFactor;
                _targetVelocity.z = _inputY * tempSpeed * _inputModifyFactor; 
                _targetVelocity = transform.TransformDirection(_targetVelocity);
            }
            
            // A ceiling hit while rising replaces the upward speed with -18, which ends the jump
            // at once.
            if (CheckCollisionUp() && _targetVelocity.y > 0) {
                _targetVelocity.y = _gravity;
            }
        }

        /// <summary>
        /// A jump with broken bones costs 10 health. Jumping off a rigidbody raft adds the raft's
        /// velocity until landing. On a ladder, the jump only gains height if nothing is overhead.
        /// </summary>
        void DoJump() {
            _player.Character.Jump();

            crouched = false;

            if (CheckBrokenBones()) {
                _player.Statistics.ReplicatedApplyDamage(10, (transform.position + Vector3.down), "Fracture");
            }

            _extraJumpVelocity = Vector3.zero;

            if (ActivePlatform != null && ActivePlatform.GetComponent<Rigidbody>() != null) {
                _extraJumpVelocity = ActivePlatform.GetComponent<Rigidbody>().velocity;
            }

            if (_climbingLadder) {
                if (!CheckCollisionUp()) {
                    _targetVelocity.y = _jumpHeight;
                }
            }

            else if (InWater) {
                _targetVelocity.y = _jumpHeight * 0.75f;
            }

            else {
                _targetVelocity.y = _jumpHeight;
            }
        
            OnJumped();
        }

        /// <summary>
        /// Landing above the fall start only vibrates and clears raft velocity. Otherwise damage is
        /// 25 per metre fallen, applied only beyond 4 m: a 5 m fall deals 125, a 4 m fall deals
        /// nothing, and a 7 m fall deals 175 and breaks bones.
        /// </summary>
        void DoLand() {
            _player.SetVibration(0, 0.08f, 0.1f);

            _extraJumpVelocity = Vector3.zero;

            if (_fallStartLevel < transform.position.y) {
                return;
            }

            _player.Character.Fall_Land();

            if (InWater) {
                OnLanded(LandType.Water);
                return;
            }

            if (_climbingLedge || _climbingLadder) {
                return;
            }

            float minDamageFallPosY = 4;
            float fallDistance = _fallStartLevel - transform.position.y;
            float playerFallDmg = fallDistance * 25;

            if (fallDistance > minDamageFallPosY) {
                _player.Statistics.ReplicatedApplyDamage(playerFallDmg, "Falling");

                if (fallDistance > 6f) {
                    ReplicatedBreakBones();
                }
            }

            OnLanded(LandType.Ground);
        }

        void BreakBones() {
            _player.Statistics.ApplyStatusEffect(StatusEffect.BROKEN_BONES, false);
        }

        /// <summary>
        /// Broken bones block sprinting and keep whatever speed CheckSpeed and DoCrouch set.
        /// Sprinting needs forward input; otherwise a standing player walks at 3 forward or 2
        /// backward.
        /// </summary>
        void DoSprint() {
            sprinting = false;
            if (CheckBrokenBones()) {
                return;
            }

            if (_sprintButtonDown && CanSprint && _inputY > 0 && !_player.Statistics.OutOfBreath) {
                _playerSpeed = runSpeed;
                sprinting = true;
                
                // Check to see if there is room to sprint to a crouched run
                if (crouched && !CheckCollisionUp()) {
                    crouched = false;
                }
            }

            else if (!crouched) {
                _playerSpeed = _inputY < 0 ? walkBackwardSpeed : walkSpeed;
            }
        }

        /// <summary>
        /// Reflects only the effective crouch button; DoSprint may clear crouched again in the same
        /// step.
        /// </summary>
        void DoCrouch() {
            crouched = false;

            if (_crouchButtonDown) {
                _playerSpeed = crouchSpeed;
                crouched = true;
            }
        }

        void DoClimbLadder() {
            // While attached and touching ground or water, pulling back detaches. grounded is
            // forced true here, and Move recomputes it later in the step.
            if (_climbingLadder) {
                if (grounded || InWater) {
                    if (_inputY < 0) {
                        activeLadder = null;
                    }
                }

                grounded = true;
            }

            if (activeLadder == null) {
                ExitLadder();
                return;
            }

            if (!_climbingLadder) {
                OnBeginClimbing();
            }

            _climbingLadder = true;

            crouched = false;
            _inAirTime = 0;
            sprinting = false;

            BoxCollider ladderBoxCollider = activeLadder.LadderCollider;

            // Snapping runs once per attach. ClampLadder stays set until CheckLadder releases it
            // after the player leaves, so later steps only drive vertical velocity.
            if (!_player.PlayerCamera.MouseLook.ClampLadder) {
                // When attaching above the landing point, the player is dropped 0.5 m below it so
                // they start on the ladder.
                if (activeLadder.LandPos != null && transform.position.y > activeLadder.LandPos.position.y && !_climbingLedge) {
                    transform.position = new Vector3(transform.position.x, activeLadder.LandPos.position.y - 0.5f, transform.position.z);
                }

                // snapperTemp is the point on the ladder's up axis at the player's distance from
                // its base. Trees turn the player toward that axis, and flat ladders face along
                // the ladder's forward.
                float tempMag = Vector3.Distance(transform.position, activeLadder.transform.position);
                Vector3 snapperTemp = activeLadder.transform.position + activeLadder.transform.up * tempMag;
                Vector3 snapper = snapperTemp + new Vector3(ladderBoxCollider.center.x, 0, ladderBoxCollider.center.z);

                Vector3 ladder = new Vector3(snapper.x, transform.position.y, snapper.z) - transform.position;
                ladder.Normalize();

                if (!activeLadder.isTree) {
                    ladder = activeLadder.transform.forward;
                }

                _ladderRot = Quaternion.FromToRotation(transform.forward, ladder) * transform.rotation;

                _controllerRotation = _ladderRot;
                transform.rotation = _controllerRotation;

                // Trees keep the player 0.45 m from the axis: at 0.6 m they move 0.15 m forward.
                // Ladders place the player 0.3 m back from the ladder's position.
                if (activeLadder.isTree) {
                    var distance = Vector3.Distance(new Vector3(snapperTemp.x, transform.position.y, snapperTemp.z), transform.position);

                    if (distance > _treeSnapOffset) {
                        transform.position += transform.forward * (distance - _treeSnapOffset);
                    } else {
                        transform.position += -transform.forward * (_treeSnapOffset - distance);
                    }
                } else {
                    transform.position = new Vector3(activeLadder.transform.position.x, transform.position.y, activeLadder.transform.position.z) + (-ladder * _ladderSnapOffset);
                }

                // The character model switches to the ladder helper position, tilted to the
                // ladder's up axis and turned by the ladder rotation.
                _player.Character.CurrentCharacterPosition = _player.Character.LadderHelperPosition;
                _player.Character.CurrentCharacterPosition.up = activeLadder.transform.up;
                _player.Character.CurrentCharacterPosition.rotation = _player.Character.CurrentCharacterPosition.rotation * _ladderRot;

                _player.PlayerCamera.MouseLook.ClampLadder = true; 
                _player.PlayerCamera.MouseLook.ClampViewToPos(ladder);
            }

            _controllerRotation = _ladderRot;
            _playerSpeed = ladderClimbSpeed;

            // Climbs at 0.8 m/s along the model's up axis, with the sign taken from vertical
            // input.
            _targetVelocity = _player.Character.CurrentCharacterPosition.up * (_inputY * _inputModifyFactor * _playerSpeed);

            // Trees stop upward motion within _climbOffsetTreeEnd of the collider top. Ladders
            // hand over to a ledge climb when within 0.8 m of the landing point while climbing up.
            if (activeLadder.isTree) {
                Vector3 maxLimit = activeLadder.transform.position + activeLadder.transform.up * ladderBoxCollider.size.y;
                if (transform.position.y >= maxLimit.y - _climbOffsetTreeEnd && _inputY > 0f) {
                    _targetVelocity = Vector3.zero;
                }
            } else {
                if (activeLadder.LandPos != null && _inputY > 0 && Mathf.Abs(transform.position.y - activeLadder.LandPos.position.y) < 0.8f && !_climbingLedge) {
                    ClimbLedge(activeLadder.LandPos.position + new Vector3(0f, 0.9f, 0f) + (-activeLadder.transform.forward * 0.45f));
                    return;
                }
            }

            // Jumping off pushes the player 0.9 m back from the ladder and sets speed 4 before
            // detaching; CheckJump has already applied the jump velocity.
            if (!InWater && !IsBusy && CheckJump()) {
                transform.position += -_player.Character.CurrentCharacterPosition.forward * (_treeSnapOffset * 2);
                _playerSpeed = 4f;
                ExitLadder();
            }

            if (falling) {
                falling = false;
                DoLand();
            }
        }

        /// <summary>
        /// While climbing, velocity and air time stay zero. Otherwise, holding jump 0.3 s at a
        /// climbable ledge starts a climb to 0.9 m above its landing point and 0.45 m along the
        /// ledge's forward.
        /// </summary>
        void DoClimbLedge() {
            if (_climbingLedge) {
                _inAirTime = 0;
                _targetVelocity = Vector3.zero;
            } else {
                if (_canClimbLedge && _inputClimbDownTime > 0.3f) {
                    ClimbLedge(activeLedge.LandPos.position + new Vector3(0f, 0.9f, 0f) + (activeLedge.transform.forward * 0.45f), activeLedge);
                }
            }
        }

        /// <summary>
        /// Ignored while a climb is already running. The camera is clamped to the climb direction,
        /// the controller is disabled and IsBusy is incremented until FinishLedgeClimb undoes both.
        /// The character runs the climb animation.
        /// </summary>
        void ClimbLedge(Vector3 climbPosition, Player_Ledge ledge = null) {
            if (!_climbingLedge) {
                _ledgeClimbed = ledge;
                sprinting = false;
                Vector3 tempVec = Vector3.zero;

                // A raft ledge recomputes the target: 0.45 m toward the raft centre at raft
                // height, raised by half its box height plus 0.1, then 0.7 up and 0.45 along the
                // raft's forward.
                if (_ledgeClimbed != null && _ledgeClimbed.IsRaft) {
                    _player.PlayerCamera.transform.LookAt(_ledgeClimbed.transform.position);
                    _player.PlayerCamera.MouseLook.transform.LookAt(_ledgeClimbed.transform.position);

                    Vector3 raftPos = new Vector3(transform.position.x, _ledgeClimbed.transform.position.y, transform.position.z);
                    tempVec = (_ledgeClimbed.transform.position - raftPos);
                    float yOffset = 0.1f + _ledgeClimbed.GetComponent<BoxCollider>().size.y / 2;
                    Vector3 tempHeight = Vector3.MoveTowards(raftPos, _ledgeClimbed.transform.position, 0.45f) + (Vector3.up * yOffset);
                    Vector3 raftClimbOffset = new Vector3(0f, 0.7f, 0f) + (_ledgeClimbed.transform.forward * 0.45f);

                    climbPosition = tempHeight + raftClimbOffset;
                } else if (_ledgeClimbed != null){
                    _player.PlayerCamera.transform.forward = -_ledgeClimbed.transform.forward;
                    _player.PlayerCamera.MouseLook.transform.forward = -_ledgeClimbed.transform.forward;

                    tempVec = -_ledgeClimbed.transform.forward;
                } else if (activeLadder != null) {
                    _player.PlayerCamera.transform.forward = activeLadder.transform.forward;
                    _player.PlayerCamera.MouseLook.transform.forward = activeLadder.transform.forward;

                    tempVec = activeLadder.transform.forward;
                } 

                // With neither a ledge nor a ladder, tempVec stays zero and normalising keeps it
                // zero.
                tempVec.Normalize();

                _player.PlayerCamera.MouseLook.ClampLedge = true;
                _player.PlayerCamera.MouseLook.ClampViewToPos(tempVec);
                _characterController.enabled = false;
                _targetVelocity = Vector3.zero;

                IsBusy++;

                _climbingLedge = true;
                crouched = false;
                InWater = false;
                isFloating = false;

                _player.Character.StartCoroutine(_player.Character.ClimbAnimation());
                transform.position = climbPosition;

                OnClimbedLedge();
            }
        }

        /// <summary>
        /// Call exactly once per ClimbLedge, because each climb increments IsBusy once and this
        /// decrements it once. The player is placed half a controller height above the landing
        /// point, which puts the full-height capsule's bottom on it. Ladder climbs also detach from
        /// the ladder.
        /// </summary>
        public void FinishLedgeClimb() {
            Vector3 offset = Vector3.up * (_characterController.height / 2);
            
            if (activeLadder != null && _climbingLadder) {
                if (activeLadder.LandPos != null) {
                    transform.position = activeLadder.LandPos.position + offset;
                } else {
                    Debug.LogError("Movement :: Unassigned Ladder Ledge 'Landing Position'.");
                }

                ExitLadder();
            } else if (_ledgeClimbed != null) {
                if (_ledgeClimbed.LandPos != null) {
                    transform.position = _ledgeClimbed.LandPos.position + offset;
                } else {
                    Debug.LogError("Movement :: Unassigned Ledge 'Landing Position'.");
                }

                _ledgeClimbed = null;
            }

            _player.PlayerCamera.MouseLook.ClampLedge = false;
            _characterController.enabled = true;
            _targetVelocity = Vector3.zero;

            IsBusy--;

            _climbingLedge = false;
            activeLedge = null;
        }

        /// <summary>
        /// Wading, with the origin less than 0.8 m above the wave, divides the speed by 1.3, so 3
        /// becomes about 2.3. Broken bones then force half walking speed, 1.5.
        /// </summary>
        void CheckSpeed() { 
            if (touchingWater && !crouched && transform.position.y - 0.8f < _oceanHeight) {
                _playerSpeed /= 1.3f; 
            }

            if (CheckBrokenBones()) {
                float tempSpeed = walkSpeed * 0.5f;

                _playerSpeed = tempSpeed;
            }
        }

        /// <summary>
        /// In toggle mode a press latches sprint on. A second press, or a controller speed under
        /// 0.2 m/s (squared, 0.04), unlatches it. Otherwise sprint follows the held button.
        /// </summary>
        void CheckInputSprint() {
            if (_sprintToggle) {
                if (!_sprintButtonDown && _inputSprintPress) {
                    _sprintButtonDown = true;
                }
                else if (_sprintButtonDown) {
                    if (_inputSprintPress || CharacterController.velocity.sqrMagnitude < PrinelixMath.Sqr(DOUBLE_TAP_TIME)) {
                        _sprintButtonDown = false;
                    }
                }
            }

            else {
                _sprintButtonDown = _inputSprint;
            }
        }

        /// <summary>
        /// In toggle mode each press flips the latch; otherwise crouch follows the held button.
        /// </summary>
        void CheckInputCrouch() {
            if (_crouchToggle) {
                if (!_crouchButtonDown && _inputCrouchPress) {
                    _crouchButtonDown = true;
                }
                else if (_crouchButtonDown && _inputCrouchPress) {
                    _crouchButtonDown = false;
                }
            }

            else {
                _crouchButtonDown = _inputCrouch;
            }
        }

        /// <summary>
        /// Counts how long jump is held in this loop's time and resets to zero on release.
        /// </summary>
        void CheckInputClimb() {
            if (_inputClimb) {
                _inputClimbDownTime += DeltaTime;
            } else {
                _inputClimbDownTime = 0f;
            }
        }

        /// <summary>
        /// Priority order: full height during a ledge climb, crouch height when crouched or with a
        /// vehicle set, swim height in water, unchanged on a ladder, and full height otherwise.
        /// Comparing first avoids the 0.01 m lift in SetControllerHeight on every frame.
        /// </summary>
        void CheckControllerHeight() {
            if (_climbingLedge) {
                if (_characterController.height != _playerControllerHeight) {
                    SetControllerHeight(_playerControllerHeight);
                }
            } else if (crouched || Vehicle != null) {
                if (_characterController.height != _crouchControllerHeight) {
                    SetControllerHeight(_crouchControllerHeight);
                }
            } else if (InWater) {
                if (_characterController.height != _swimHeight) {
                    SetControllerHeight(_swimHeight);
                }
            } else if (_climbingLadder) {
                return;
            } else {
                if (_characterController.height != _playerControllerHeight) {
                    SetControllerHeight(_playerControllerHeight);
                }
            }
        }

        /// <summary>
        /// Jumps and returns true when allowed. The timer only refills on calls made while it isn't
        /// full, so it refills only while movement modes call this.
        /// </summary>
        bool CheckJump() {
            if (!canJump) {
                return false;
            }

            if (_climbingLedge) {
                return false;
            }

            if (_jumpCooldownTimer >= _jumpInterval) {
                bool input = _inputJumpPress;

                // Near a climbable ledge or an unattached climbable ladder, the jump fires on
                // release instead of press, so holding jump can start the climb.
                if (_canClimbLedge || (_canClimbLadder && !_climbingLadder)) {
                    input = _inputJumpPressUp;
                }

                if (input && (!CheckCollisionUp() || _climbingLadder)) {
                    // NOTE: Wait about 1.5f height away from... (Should maybe be converted into height related to character + its controller).
                    if (InWater && isFloating) {
                        // Floating swimmers may jump only if a sphere cast from 1.5 m above the
                        // camera hits a clipMask collider within 3.3 m (1.8 + 1.5) below.
                        if (Physics.SphereCast(new Ray(_player.PlayerCamera.transform.position + Vector3.up * 1.5f, Vector3.down), _characterController.radius * 2f, _playerControllerHeight + 1.5f, clipMask.value, QueryTriggerInteraction.Ignore)) {
                            _jumpCooldownTimer = 0f;

                            DoJump();

                            return true;
                        }
                    } else {
                        _jumpCooldownTimer = 0f;

                        DoJump();

                        return true;
                    }
                }
            } else {
                _jumpCooldownTimer += DeltaTime;
            }

            return false;
        }

        /// <summary>
        /// Sliding needs a slope past the limit, a nonzero normal, speed above 0.2 m/s and no
        /// obstacle within half a height downhill. A 60° limit gives a threshold of cos 60° − 0.05
        /// = 0.45 on the normal's y, about 63°. FixedUpdate clears sliding before each check.
        /// </summary>
        void CheckSliding() { 
            Vector3 temp = new Vector3(groundNormal.x, -groundNormal.y, groundNormal.z);
            Vector3.OrthoNormalize(ref groundNormal, ref temp);

            if (TooSteep() && groundNormal.y != 0f && (calculatedVelocity.magnitude > DOUBLE_TAP_TIME) && !Physics.Raycast(transform.position, temp, _characterController.height * 0.5f, clipMask.value, QueryTriggerInteraction.Ignore)) {
                sliding = true;
            }

            if (_debug) {
                if (groundNormal.y != 0f) { 
                    Debug.DrawRay(transform.position, _targetVelocity, Color.red);
                }
            }
        }

        /// <summary>
        /// While the player is supported the fall start tracks the current height, so a fall is
        /// measured from the last supported height.
        /// </summary>
        void CheckFalling() {
            if (!falling) {
                if (grounded || _climbingLadder || _climbingLedge || InWater) {
                    _fallStartLevel = transform.position.y;
                }
            }
        }

        /// <summary>
        /// A ledge is climbable when its landing point plus the landing's up vector is above the
        /// player, the player's flat facing is within about 78° of it (dot below -0.2), and the
        /// ledge is near level (up · world up above 0.9).
        /// </summary>
        void CheckLedge() {
            _canClimbLedge = false;

            if (activeLedge == null) {
                return;
            }

            if (_climbingLedge) {
                return;
            }

            if (IsUnderwater) {
                return;
            }

            if ((activeLedge.LandPos.position + activeLedge.LandPos.up).y > transform.position.y) {
                Vector3 flatForward = transform.forward;
                flatForward.y = 0;
                flatForward.Normalize();
                Vector3 ledgeToPlayer = transform.position - (activeLedge.LandPos.position);
                ledgeToPlayer.y = 0;
                ledgeToPlayer.Normalize();

                if (Vector3.Dot(flatForward, ledgeToPlayer) < -0.2f && Vector3.Dot(activeLedge.transform.up, Vector3.up) > 0.9f) {
                    _canClimbLedge = true;
                }
            }
        }

        /// <summary>
        /// A ladder needs up.y above 0.7 (within about 46° of vertical), and the player must face
        /// its axis point within about 41° (dot below -0.75). Crouching or losing the ladder
        /// detaches. The camera clamp is released only with no ladder, no climb and jumping
        /// allowed.
        /// </summary>
        void CheckLadder() {
            if (activeLadder == null && !_climbingLadder && canJump) {
                _player.PlayerCamera.MouseLook.ClampLadder = false;
            }

            _canClimbLadder = false;

            if (activeLadder && !crouched) {
                if (_climbingLadder) {
                    _canClimbLadder = true;
                } 
                else {
                    float tempMag = Vector3.Distance(transform.position, activeLadder.transform.position);
                    Vector3 temp = activeLadder.transform.position + activeLadder.transform.up * tempMag;
                    Vector3 playerForward = transform.forward;
                    playerForward.y = 0;
                    playerForward.Normalize();
                    Vector3 ladderToPlayer = transform.position - (temp);
                    ladderToPlayer.y = 0;
                    ladderToPlayer.Normalize();

                    if (activeLadder.transform.up.y > 0.7f && Vector3.Dot(playerForward, ladderToPlayer) < -0.75f) {
                        _canClimbLadder = true;
                    }
                }
            }

            if (!_canClimbLadder) {
                _climbingLadder = false;
            }
        }

        /// <summary>
        /// While grounded, casts 2 m down from the capsule centre. Terrain out of water sets
        /// terrainGrounded, and a rigidbody tagged Raft becomes the followed platform, calling
        /// OnEnter if it isn't calibrated. Standing on the dragged object disables dragging. Any
        /// other result clears the platform, and OnExit runs on the remembered one.
        /// </summary>
        void CheckMovingPlatform() {
            if (ActivePlatform && _previousPlatform != ActivePlatform) {
                _previousPlatform = ActivePlatform.GetComponent<MovingPlatform>(); 
            }

            bool playerFollow = false;
            _dragger.CanDrag = true;
            Transform foundPlatform = null;

            if (grounded && Physics.SphereCast(PlayerPosition, _characterController.radius, -transform.up, out var groundHit, 2.0f, clipMask.value, QueryTriggerInteraction.Ignore) && !_climbingLedge && !_climbingLadder) {
                if (groundHit.collider.gameObject.CompareTag("Terrain") && !InWater) {
                    terrainGrounded = true;

                    if (!_reachedShoreCheck) {
                        _reachedShoreCheck = true;

                        _onReachedShore?.Invoke();
                        _onReachedShore = null;
                    }
                } else if (groundHit.rigidbody) {
                    if (groundHit.rigidbody.CompareTag("Raft")) { 
                        Transform obj = groundHit.rigidbody.transform;
                        MovingPlatform newPlatform = obj.GetComponent<MovingPlatform>();

                        foundPlatform = obj;
                        playerFollow = true;
                        
                        if (!newPlatform.Calibrated) {
                            newPlatform.OnEnter();
                        }
                    }

                    if (_dragger.Draggable != null && _dragger.Draggable.rigidbody == groundHit.rigidbody) {
                        _dragger.CanDrag = false;
                    }
                }
            }

            ActivePlatform = foundPlatform;
            ActivePlatformFollow = playerFollow;
            
            if (ActivePlatform == null && _previousPlatform && _previousPlatform != ActivePlatform) {
                _previousPlatform.OnExit();
                _previousPlatform = null;
            }
        }

        /// <summary>
        /// Swimming starts when the capsule centre is at or below the wave. Floating means in water
        /// with the camera above the surface, unless RotationY exceeds 25 while pushing forward.
        /// </summary>
        void CheckInWater() {
            float playerPos = transform.position.y + _characterController.center.y;

            bool isUnderWater = _player.PlayerCamera.transform.position.y <= _oceanHeight;
            bool isGrounded = grounded;

            if (CheckCollisionDown()) {
                isGrounded = true;
            }

            bool canSwim = false;

            if (playerPos <= _oceanHeight) {
                canSwim = true;
            } else if (isGrounded && !isUnderWater) {
                canSwim = false;
            }

            InWater = canSwim;
            isFloating = false;

            if (InWater) {
                if (!isUnderWater) {
                    isFloating = true;
                }

                if (_player.PlayerCamera.MouseLook.RotationY > 25f && _inputY > 0) {
                    isFloating = false;
                }
            }


            // Uses the standing half-height whatever the current height: the origin is less than
            // 0.9 m above the wave.
            touchingWater = transform.position.y - _playerControllerHeight * 0.5f < _oceanHeight;
        }

        /// <summary>
        /// Samples the wave height under the player and adds a ±0.1 m bob with a period of about
        /// 3.1 s.
        /// </summary>
        void CheckOceanHeight() {
            _oceanHeight = Ceto.Ocean.Instance.QueryWaves(transform.position.x, transform.position.z) + _playerFloatOffset;
            _oceanHeight += Mathf.Cos(Time.time * 2f) * 0.1f;
        }

        /// <summary>
        /// Sphere casts of controller radius from the capsule centre; the length is 0.93 − 0.25 =
        /// 0.68 m, so the reach is about 0.93 m up or down.
        /// </summary>
        bool CheckCollisionUp() {
            return Physics.SphereCast(new Ray(PlayerPosition, transform.up), _characterController.radius, _ccRayDistance - _characterController.radius, clipMask.value, QueryTriggerInteraction.Ignore);
        }

        bool CheckCollisionDown() {
            return Physics.SphereCast(new Ray(PlayerPosition, -transform.up), _characterController.radius, _ccRayDistance - _characterController.radius, clipMask.value, QueryTriggerInteraction.Ignore);
        }

        bool CheckBrokenBones() {
            return _player.Statistics.HasStatusEffect(StatusEffect.BROKEN_BONES);
        }

        /// <summary>
        /// Stores the last hit normal with y made positive, so the slope and sliding maths sees an
        /// upward-facing normal.
        /// </summary>
        void OnControllerColliderHit(ControllerColliderHit hit) {
            groundNormal = new Vector3(hit.normal.x, Mathf.Abs(hit.normal.y), hit.normal.z);
        }

        /// <summary>
        /// While swimming, grants one physical skill tick per second of movement. The timer keeps
        /// dropping while the player is still, so the first moving step afterwards grants at once.
        /// </summary>
        void CheckAndIncreasePhysicalSkills(Vector3 velocity)
        {
            physicalSkillCheckTimer -= DeltaTime;
            if (physicalSkillCheckTimer > 0)
            {
                return;
            }
            if (velocity == Vector3.zero)
            {
                return;
            }

            if (physicalSkillCheckTimer <= 0)
            {
                physicalSkillCheckTimer = 1.0f;
            }

            _player.PlayerSkills.ReplicatedAddPhysical(_skillExpSource);

        }

        /// <summary>
        /// Displacement over one step rather than speed; 5 m/s at a 0.02 s step returns 0.1.
        /// </summary>
        public Vector3 GetVelocity() {
            // NOTE: Previously character controller 'controller.velocity'.
            return calculatedVelocity * DeltaTime;
        }

        /// <summary>
        /// Dropped in vehicles, on ladders, while busy or during ledge climbs; otherwise added to
        /// _extraVelocity, which fades in FixedUpdate.
        /// </summary>
        public void AddVelocity(Vector3 dir, float force) {
            if (Vehicle != null || _climbingLadder || IsBusy || _climbingLedge) {
                return;
            }

            _extraVelocity += dir * force;
        }

        /// <summary>
        /// Height of the ground within 2 m below pos, or pos's own height when nothing is hit. The
        /// optional offset adds half the controller height.
        /// </summary>
        public float GetGroundPosition(Vector3 pos, bool controllerOffset = false) {
            Vector3 position = pos;

            if (Physics.SphereCast(pos, _characterController.radius, -transform.up, out var hit, 2.0f, clipMask.value, QueryTriggerInteraction.Ignore)) {
                position = hit.point;
            }

            return position.y + (controllerOffset ? _characterController.height * 0.5f : 0);
        }

        /// <summary>
        /// Lifts the player 0.01 m, then lowers the centre by half the height removed, so the
        /// capsule bottom stays fixed; a height of 1.2 gives a centre of -0.3.
        /// </summary>
        void SetControllerHeight(float height) {
            transform.position += transform.up * 0.01f;

            _characterController.height = height;
            _characterController.center = new Vector3(0f, -(_playerControllerHeight - height) / 2, 0f);
        }

        /// <summary>
        /// True when the normal's y is below cos(slope limit) − 0.05, i.e. 0.45 for the 60° limit
        /// set in Awake.
        /// </summary>
        bool TooSteep() {
            double temp = Mathf.Cos(_characterController.slopeLimit * Mathf.Deg2Rad) - 0.05f;
            if (groundNormal.y < temp) {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Detaches from the ladder and raises EndClimbing, unlike the plain ClimbingLadder setter.
        /// </summary>
        public void ExitLadder() {
            _climbingLadder = false;
            activeLadder = null;
            OnEndClimbing();
        }

        /// <summary>
        /// Clears platform, ledge, ladder and climb state, re-enables the controller and resets
        /// IsBusy to its default, discarding outstanding increments.
        /// </summary>
        public void ResetChecks() {
            ActivePlatform = null;
            activeLedge = null;
            activeLadder = null;
            _climbingLadder = false;
            _climbingLedge = false;
            _characterController.enabled = true;
            IsBusy = default(Prinelix.Utilities.Condition);
        }

        /// <summary>
        /// Owners read their own controller; replicas read the height the owner published.
        /// </summary>
        public float GetCharacterHeight() {
            if (_player != null && _player.IsOwner) {
                return CharacterController.height;
            } else {
                return MultiplayerState.CharacterControllerHeight;
            }
        }

        /// <summary>
        /// Walk, run and swim speeds drop to 1 or less and jumping is disabled.
        /// </summary>
        public void IntroSceneSetup()
        {
            walkSpeed = 1f;
            walkBackwardSpeed = 0.5f;
            runSpeed = 1f;
            swimSpeed = 1f;
            diveSpeed = 1f;
            canJump = false;
        }

        /// <summary>
        /// Bolt callback for the Platform property. With no platform, the replicated transform
        /// drives this one; on a platform the binding is cleared so LateUpdate places replicas from
        /// platform-space values. Replicas restart the interpolators from their current pose.
        /// </summary>
        void OnPlatformChanged() {
            MultiplayerState.SetTransforms(MultiplayerState.Transform, MultiplayerState.Platform.IsNullOrDestroyed() ? transform : null);

            if (_player.IsValid() && !_player.IsOwner) {
                UpdateTransformStartFromPlatform();
            }
        }

        void UpdateTransformStartFromPlatform() {
            if (_player.IsNullOrDestroyed() || MultiplayerState.Platform.IsNullOrDestroyed()) {
                return;
            }

            Transform playerTr = _player.transform;

            _platformPositionSync.SetStart(playerTr.position);
            _platformRotationSync.SetStart(playerTr.rotation);
        }

        /// <summary>
        /// Rebuilds a replica's world pose from the platform's transform. A zero platform-space
        /// position is treated as no data. While the owner isn't moving relative to the platform,
        /// the position interpolator's start is reset to the target.
        /// </summary>
        void UpdateTransformFromPlatform()
        {
            if (MultiplayerState.Platform.IsNullOrDestroyed() || _player.IsNullOrDestroyed())
            {
                return;
            }

            Vector3 platformSpacePos = MultiplayerState.PlatformSpacePosition;
            Quaternion platformSpaceRot = MultiplayerState.PlatformSpaceRotation;

            if (platformSpacePos == Vector3.zero)
            {
                return;
            }

            Transform platformTr = MultiplayerState.Platform.transform;
            Transform playerTr = _player.transform;
            Vector3 pos = platformTr.TransformPoint(platformSpacePos);
            Quaternion rot = platformTr.rotation * platformSpaceRot;

            if (!MultiplayerState.PlatformSpaceMoving)
            {
                _platformPositionSync.SetStart(pos);
            }
            
            _platformPositionSync.Set(pos);
            _platformRotationSync.Set(rot);

            playerTr.position = _platformPositionSync.Get();
            playerTr.rotation = _platformRotationSync.Get();
        }

        /// <summary>
        /// Replicas in water sit at the local wave height plus the owner's recorded offset.
        /// </summary>
        void UpdateTransformFromInWaterOffset(bool inWater)
        {
            if (!inWater || _player.IsNullOrDestroyed())
            {
                return;
            }
            Vector3 pos = transform.position;
            pos.y = _oceanHeight + MultiplayerState.InWaterOffset;
            transform.position = pos;
        }

        /// <summary>
        /// Copies the owner's flags into the local fields so shared code such as GetRotation and
        /// CheckMovingPlatform sees them.
        /// </summary>
        void UpdateReplicantState()
        {
            InWater = MultiplayerState.InWater;
            ClimbingLadder = MultiplayerState.ClimbingLadder;
            terrainGrounded = MultiplayerState.IsTerrainGrounded;
            isFloating = MultiplayerState.IsFloating;
            grounded = MultiplayerState.IsGrounded;
            crouched = MultiplayerState.IsCrouched;

            _controllerRotation = GetRotation();

            CalculateVelocity();
            CheckMovingPlatform();
        }

        /// <summary>
        /// Owner only. Re-stores the local point before publishing the new platform entity, then
        /// republishes the platform-space pose.
        /// </summary>
        void OnActivePlatformChanged() {
            if (_player.IsNullOrDestroyed() || !_player.IsOwner) {
                return;
            }

            if (ActivePlatform && ActivePlatformFollow) {
                UpdateFollowActivePlatformInternalData();
            }

            MultiplayerState.Platform = ActivePlatform?.GetInterface<BoltEntity>();

            UpdatePlatformFromTransform();
        }

        void OnActivePlatformFollowChanged()
        {
            if (_player.IsNullOrDestroyed() || !_player.IsOwner)
            {
                return;
            }

            if (ActivePlatformFollow && !ActivePlatform.IsNullOrDestroyed())
            {
                UpdateFollowActivePlatformInternalData();
            }
            UpdatePlatformFromTransform();
        }

        /// <summary>
        /// Without a platform the values are zeroed. In a vehicle, the character model's position
        /// replaces the transform's. Moving is true when the squared change exceeds 0.0001, i.e.
        /// more than 1 cm since the last call.
        /// </summary>
        void UpdatePlatformFromTransform()
        {
            if (_player.IsNullOrDestroyed())
            {
                return;
            }

            if (MultiplayerState.Platform.IsNullOrDestroyed()) {
                MultiplayerState.PlatformSpacePosition = Vector3.zero;
                MultiplayerState.PlatformSpaceRotation = Quaternion.identity;
                MultiplayerState.PlatformSpaceMoving = false;
                return;
            }

            Transform platformTr = MultiplayerState.Platform.transform;
            Transform playerTr = _player.transform;
            Vector3 playerPos = (!_player.Movement.Vehicle.IsNullOrDestroyed() ? _player.Character.CurrentCharacterPosition.position : playerTr.position);

            MultiplayerState.PlatformSpacePosition = platformTr.InverseTransformPoint(playerPos);
            MultiplayerState.PlatformSpaceRotation = Quaternion.Inverse(platformTr.rotation) * playerTr.rotation;
            MultiplayerState.PlatformSpaceMoving = (MultiplayerState.PlatformSpacePosition - _lastPlatformSpacePosition).sqrMagnitude > 0.0001f;
            _lastPlatformSpacePosition = MultiplayerState.PlatformSpacePosition;
        }

        /// <summary>
        /// Owner only; records the water offset with the value being assigned.
        /// </summary>
        void OnInWaterChanged(bool value)
        {
            if (_player.IsNullOrDestroyed() || !_player.IsOwner)
            {
                return;
            }

            UpdateInWaterOffsetFromTransform(value);
        }

        void UpdateInWaterOffsetFromTransform(bool inWater)
        {
            if (_player.IsNullOrDestroyed() || !inWater)
            {
                return;
            }

            // Height above the wave at this moment; replicas add it to their own wave sample.
            MultiplayerState.InWaterOffset = transform.position.y - _oceanHeight;
        }

        /// <summary>
        /// Runs at the start of each owner physics step, before movement, so it publishes the
        /// previous step's flags.
        /// </summary>
        void UpdateOwnerState()
        {
            MultiplayerState.InWater = InWater;
            MultiplayerState.ClimbingLadder = ClimbingLadder;
            MultiplayerState.IsTerrainGrounded = terrainGrounded;
            MultiplayerState.IsFloating = isFloating;
            MultiplayerState.IsGrounded = grounded;
            MultiplayerState.IsCrouched = crouched;
            MultiplayerState.CharacterControllerHeight = CharacterController.height;
        }

        /// <summary>
        /// Posts the message only in multiplayer and applies the effect locally in every mode.
        /// </summary>
        void ReplicatedBreakBones()
        {
            if (Game.Mode.IsMultiplayer())
            {
                new ReplicateBreakBones() { Player = _player }.Post();
            }

            BreakBones();
        }

        /// <summary>
        /// Non-owners post the message; in every case the impulse is then applied locally through
        /// the player's movement.
        /// </summary>
        public void ReplicatedAddVelocity(Vector3 velocityDir, float velocityForce)
        {
            if (_player != null && !_player.IsOwner)
            {
                new ReplicateAddVelocity() { player = _player, velocityDir = velocityDir, velocityForce = velocityForce }.Post();
            }

            _player.Movement.AddVelocity(velocityDir, velocityForce);
        }

        /// <summary>
        /// Non-owners only post the message. Owners, and the case with no player, change the
        /// counter locally.
        /// </summary>
        public void ReplicatedIsBusy(bool isBusy)
        {
            if (_player != null && !_player.IsOwner)
            {
                new ReplicateIsBusy() { player = _player, isBusy = isBusy }.Post();
            } else
            {
                if(isBusy)
                {
                    IsBusy++;
                } else
                {
                    IsBusy--;
                }
            }
        }

        #region Serialization methods =============================
        public JObject Save() {
            JObject playerData = new JObject();
            // Stores the serialized transform under "Transform" and the crouched flag under
            // "crouched".
            JObject transformData = JSerializer.Serialize(transform);

            // If killed, move a bit up respawning into the ground by default.
            if (Game.Mode.IsMaster() && _player.Statistics.KnockedOut) {
                Vector3 localPos = transform.localPosition;
                localPos += new Vector3(0f, _characterController.height / 2f, 0f);
                transformData.SetField("localPosition", JSerializer.Serialize(localPos));
            }

            playerData.AddField("Transform", transformData);
            playerData.AddField("crouched", JSerializer.Serialize(crouched));

            return playerData;
        }

        /// <summary>
        /// Restores the transform and crouch state. Scale is forced to 1 and the fall start is
        /// zeroed, so a load that lands the player above height 0 isn't damaged as a fall.
        /// </summary>
        public void Load(JObject data) {
            JSerializer.DeserializeInto(data.GetField("Transform"), transform);
            transform.localScale = Vector3.one;

            var jCrouched = data.GetField("crouched");
            
            bool crouch = jCrouched.GetValue<bool>();
            crouched = crouch;

            _fallStartLevel = 0;

            Debug.Log("PlayerMovement:: Loaded.");
        }
        #endregion =================================================
    }
}
