/*
 * A per-player camera rig that follows the player and places its Camera either at the rig for
 * first person or behind and beside it for third person. The view comes from the options, is held
 * at first person while the game loads, switches to third person while the player is knocked out,
 * and can be forced to first person one Update at a time. SetPlayer must run before Initialize,
 * which subscribes to pre-cull and options events; until Initialize, Update and LateUpdate do
 * nothing. Update checks view, water and running state, LateUpdate moves the camera, and callers
 * read an aiming ray that can be overridden.
 */
using Prinelix;
using Prinelix.Events;
using Renmelia;
using Photon.Bolt;
using System;
using UnityEngine;
using UnityEngine.Serialization;

namespace Prinelix
{
    public partial class PlayerCamera : MultiplayerBehaviour, IGameCamera, INeedPlayerComponent, IIdleUntilInitialized
    {
        /// <summary>
        /// Third-person pull-back behind the rig and sideways shoulder offset, both in world units.
        /// </summary>
        const float CAMERA_DISTANCE_THIRD_PERSON = 2.23f;
        const float CAMERA_OFFSET_THIRD_PERSON = 0.44f;

        [SerializeField] private Camera _camera = null;
        [SerializeField] private CameraMovement _cameraMovement = null;
        [SerializeField] private MouseLook _mouseLook = null;
        [SerializeField] private Prinelix.Crafting.DraggingJoint _draggingJoint = null;
        /// <summary>
        /// Layers that the third-person linecast treats as walls. FormerlySerializedAs maps values
        /// stored under the name CamOcclusion onto this field.
        /// </summary>
        [FormerlySerializedAs("CamOcclusion"), SerializeField] public LayerMask _occlusionMask = 0;

        /// <summary>
        /// Set as a side effect each time a target position is computed.
        /// </summary>
        private float _currentCameraDistance = 0f;
        private PlayerCameraMode _cameraMode;
        private IPlayer _player = null;
        public MultiplayerPickupableLocalCorrection PickupableLocalCorrection = null;
        /// <summary>
        /// Lerp rate per second toward the target: 10 in first person or when occluded, and 4
        /// otherwise. _camSmoothTimer counts smoothing time since the last mode change.
        /// </summary>
        private float _camSmooth;
        private float _camSmoothTimer = 0f;
        /// <summary>
        /// The mode the options ask for, kept apart from _cameraMode so a temporary mode can be
        /// undone.
        /// </summary>
        private PlayerCameraMode _optionsCameraView;
        /// <summary>
        /// The camera seen at the last pre-cull, so RenderingCameraChanged fires only when it
        /// changes.
        /// </summary>
        private Camera _lastCamera = null;
        private bool _isUnderwater = false;
        private bool _forcingFirstPerson = false;

        private bool _overrideRay = false;
        private Vector3 _overrideRayPosition = Vector3.zero;
        private Vector3 _overrideRayForward = Vector3.zero;

        private bool _initialized = false;

        public Camera Camera
        {
            get { return _camera; }
        }

        public CameraMovement CameraMovement
        {
            get { return _cameraMovement; }
        }

        public MouseLook MouseLook
        {
            get { return _mouseLook; }
        }

        public Prinelix.Crafting.DraggingJoint DraggingJoint
        {
            get { return _draggingJoint; }
        }

        public float CurrentCameraDistance
        {
            get { return _currentCameraDistance; }
        }

        public PlayerCameraMode CameraMode
        {
            get { return _cameraMode; }
        }

        public IPlayer Player
        {
            get { return _player; }
        }

        public int Id { get; set; }
        public IPlayerCameraState MultiplayerState { get { return GetMultiplayerState<IPlayerCameraState>(); } }

        public event Action<bool> ToggleUnderwater;
        protected virtual void OnToggleUnderwater(bool underwater) { ToggleUnderwater?.Invoke(underwater); }
        public event Action<bool> RenderingCameraChanged;
        protected virtual void OnRenderingCameraChanged(bool mine) { RenderingCameraChanged?.Invoke(mine); }
        public event Action<bool> ToggleRunning;
        protected virtual void OnToggleRunning(bool running) { ToggleRunning?.Invoke(running); }
        public event Action<bool> OutOfBreath;
        protected virtual void OnOutOfBreath(bool outOfBreath) { OutOfBreath?.Invoke(outOfBreath); }

        GameObject IGameCamera.gameObject { get { return base.gameObject; } }

        public static PlayerCamera Create(IPlayer player)
        {
            // The player's ID travels in the attach token and is read back into Id in Attached.
            PlayerCamera camera = MultiplayerMng.Instantiate<PlayerCamera>(BoltPrefabs.PlayerCamera, new Renmelia.MultiplayerTokens.ID() { Id = player.Id });
            player.SetCamera(camera);

            return camera;
        }

        public static PlayerCamera CreatePeerlessCamera(IPlayer player)
        {
            // Plain Unity instantiation from Resources. Unlike Create, it does not hand the camera
            // to the player, and it logs and returns null when the prefab is missing.
            PlayerCamera prefab = Resources.Load<PlayerCamera>("Prefabs/Player/PlayerCamera");

            if (prefab == null)
            {
                Debug.LogError("PlayerCamera::Create:: No PlayerCamera prefab found!");
                return null;
            }

            return UnityEngine.Object.Instantiate<PlayerCamera>(prefab);
        }

        public override void Attached()
        {
            base.Attached();

            // Binds the networked Transform state to this transform, as Photon Bolt's
            // SetTransforms does.
            MultiplayerState.SetTransforms(MultiplayerState.Transform, transform);
            Id = ((Renmelia.MultiplayerTokens.ID)entity.AttachToken).Id;
            Cameras.AddCamera(this);

            // Only the owner's copy reads the mouse and renders; remote copies keep their Camera
            // object inactive.
            if (!entity.IsOwner)
            {
                _mouseLook.enabled = false;
                Camera.gameObject.SetActive(false);
            }
        }

        public override void Detached()
        {
            base.Detached();
            Cameras.RemoveCamera(this);
        }

        public bool IsInitialized { get { return _initialized; } }

        public void Initialize()
        {
            // The guard keeps repeated calls from subscribing the handlers twice.
            if (_initialized)
            {
                return;
            }

            _initialized = true;

            Cameras.OnPreCull += Cameras_OnPreCull;

            LoadOptions();

            // Only the owner's camera reapplies options when they change; _player must already be
            // set through SetPlayer.
            if (_player.IsOwner)
            {
                EventManager.AddListener<OptionsAppliedEvent>(EventManager_OptionsAppliedEvent);
            }
        }

        public void SetPlayer(IPlayer player)
        {
            _player = player;
            _cameraMovement.SetPlayer(_player);
            _mouseLook.SetPlayer(_player);
        }

        private void EventManager_OptionsAppliedEvent(OptionsAppliedEvent e)
        {
            LoadOptions();
        }

        private void LoadOptions()
        {
            CameraViewMode cameraViewMode = Options.GeneralSettings.CameraViewMode;
            SetCameraMode(cameraViewMode);
        }

        private void OnDestroy()
        {
            Cameras.OnPreCull -= Cameras_OnPreCull;
            EventManager.RemoveListener<OptionsAppliedEvent>(EventManager_OptionsAppliedEvent);
        }

        private void Cameras_OnPreCull(Camera camera)
        {
            // The event fires only when the rendering camera changes, passing true when it is this
            // rig's own camera.
            if (camera != _lastCamera)
            {
                bool mine = camera == _camera;
                OnRenderingCameraChanged(mine);

                _lastCamera = camera;
            }
        }

        public void SetCameraMode(CameraViewMode mode)
        {
            // Any value other than FIRST_PERSON maps to third person.
            _cameraMode = mode == CameraViewMode.FIRST_PERSON ? PlayerCameraMode.First : PlayerCameraMode.Third;
            _optionsCameraView = _cameraMode;

            // While the game is loading the view is first person, but _optionsCameraView keeps the
            // chosen mode so that CheckCameraMode can go back to it.
            if (Game.State == GameState.LOADING_GAME)
            {
                _cameraMode = PlayerCameraMode.First;
            }

            ChangeCameraMode(_cameraMode);
        }

        void CheckCameraMode()
        {
            // Knocked out: the options mode is reapplied and then overridden to third person. This
            // happens every Update, so the smoothing timer restarts each frame. Returning here
            // also leaves any pending forced first person for a later frame.
            if (_player.Statistics.KnockedOut)
            {
                LoadOptions();

                if (_cameraMode == PlayerCameraMode.First)
                {
                    ChangeCameraMode(PlayerCameraMode.Third);
                }

                return;
            }
            else if (!_forcingFirstPerson)
            {
                // With no force request, a mode that differs from the options one is put back, for
                // example after a forced first-person frame.
                if (_cameraMode != _optionsCameraView)
                {
                    CameraViewMode optionsCameraView = _optionsCameraView == PlayerCameraMode.First ? CameraViewMode.FIRST_PERSON : CameraViewMode.THIRD_PERSON;
                    SetCameraMode(optionsCameraView);
                }
            }

            // The force lasts one Update: the flag is cleared here, so a caller must set it again
            // each frame to hold first person.
            if (_forcingFirstPerson)
            {
                if (_cameraMode != PlayerCameraMode.First)
                {
                    ChangeCameraMode(PlayerCameraMode.First);
                }

                _forcingFirstPerson = false;
            }
        }

        private void ChangeCameraMode(PlayerCameraMode mode)
        {
            // Restarting the timer brings smoothing back after every mode change, including a
            // change to the same mode.
            _camSmoothTimer = 0f;
            _cameraMode = mode;

            _player.Character.SetCameraMode(_cameraMode);
        }

        public void ForceFirstPersonView()
        {
            _forcingFirstPerson = true;
        }

        private void Update()
        {
            if (LevelLoader.IsLoadingScene() || !_initialized)
            {
                return;
            }

            CheckCameraMode();
            CheckCameraHeight();
            CheckRunning();
        }

        void LateUpdate()
        {
            if (LevelLoader.IsLoadingScene() || !_initialized)
            {
                return;
            }

            UpdateCameraPosition();
        }

        public void UpdateCameraPosition(bool force = false)
        {
            Vector3 targetPosition = GetCameraTargetPosition(_cameraMode);

            // force puts the camera on the target at once, with no smoothing.
            if (force)
            {
                _camera.transform.position = targetPosition;
            }
            else
            {
                if (_camSmoothTimer < 2f)
                {
                    // we lerp the camera position after controller move
                    // to prevent jittery movement
                    // if we have been doing it for 2 seconds, no need !
                    _camSmoothTimer += Time.deltaTime;
                }
                else
                {
                    // skip forever and be able to have camera in First Person
                    if (_cameraMode == PlayerCameraMode.First)
                    {
                        _camera.transform.position = transform.position;
                        return;
                    }
                }

                // This is an exponential follow. At 60 fps with rate 4, each frame closes about
                // 4/60, or 0.067, of the remaining gap.
                _camera.transform.position = Vector3.Lerp(_camera.transform.position, targetPosition, Time.deltaTime * _camSmooth);
            }
        }

        public Vector3 GetCameraTargetPosition(PlayerCameraMode mode)
        {
            // Besides returning the position, the helpers also set _camSmooth and
            // _currentCameraDistance. Any call, including the one from OnDrawGizmos, therefore
            // changes the next smoothing step.
            return mode == PlayerCameraMode.Third ? GetThirdPersonTargetPosition() : GetFirstPersonTargetPosition();
        }

        private Vector3 GetFirstPersonTargetPosition()
        {
            // We set the camera shoulder to none
            _camSmooth = 10f;
            _currentCameraDistance = 0f;

            return transform.position;
        }

        private Vector3 GetThirdPersonTargetPosition()
        {
            _camSmooth = 4f;
            _currentCameraDistance = CAMERA_DISTANCE_THIRD_PERSON;

            if (_player.Movement.Vehicle != null)
            {
                // In a vehicle the pull-back is 3.345, which is 1.5 times the default of 2.23.
                _currentCameraDistance = 3.345f;
            }

            // The candidate position is the rig plus the shoulder offset, moved back along the
            // camera's view direction.
            Vector3 target = transform.position + GetThirdPersonCameraOffset() + _camera.transform.forward * -_currentCameraDistance;

            // We use a raycast to detect any collision when viewing through the right shoulder
            RaycastHit hit;

            // The line starts at the rig itself, so the hit distance is measured from the rig. A
            // hit 1.5 units away gives max(0, 1.5 − 0.5) = 1.0. A hit closer than 0.5 gives 0,
            // which leaves only the shoulder offset.
            if (Physics.Linecast(transform.position, target, out hit, _occlusionMask.value, QueryTriggerInteraction.Ignore))
            {
                // We snap camera position
                _camSmooth = 10f;

                // Actual distance into the wall, we take a little margin
                _currentCameraDistance = Mathf.Max(0f, Vector3.Distance(transform.position, hit.point) - 0.5f);
            }

            // The position is rebuilt with the distance, which may have been shortened.
            return transform.position + GetThirdPersonCameraOffset() + _camera.transform.forward * -_currentCameraDistance;
        }

        private Vector3 GetCameraOffset(PlayerCameraMode mode)
        {
            return mode == PlayerCameraMode.Third ? GetThirdPersonCameraOffset() : Vector3.zero;
        }

        private Vector3 GetThirdPersonCameraOffset()
        {
            // Being knocked out removes the offset, a vehicle halves it to 0.22, and otherwise it
            // is 0.44 along the camera's right.
            float shoulderOffset = CAMERA_OFFSET_THIRD_PERSON;

            if (_player.Statistics.KnockedOut)
            {
                shoulderOffset = 0f;
            }
            else if (_player.Movement.Vehicle != null)
            {
                shoulderOffset = 0.22f;
            }

            return _camera.transform.right * shoulderOffset;
        }

        private void CheckCameraHeight()
        {
            // The events fire only on a change into or out of the water, not every frame.
            if (Cameras.IsUnderwater(transform))
            {
                if (!_isUnderwater)
                {
                    _isUnderwater = true;

                    OnToggleUnderwater(_isUnderwater);
                }
            }
            else
            {
                if (_isUnderwater)
                {
                    _isUnderwater = false;

                    OnToggleUnderwater(_isUnderwater);
                }
            }
        }

        private void CheckRunning()
        {
            // These events are raised every Update, not only on change. Being out of breath takes
            // precedence and suppresses ToggleRunning for that frame, and this method raises
            // OutOfBreath only with true.
            if (_player.Statistics.OutOfBreath)
            {
                OnOutOfBreath(true);
                return;
            }

            if (_player.Movement.sprinting)
            {
                OnToggleRunning(true);
                return;
            }

            OnToggleRunning(false);
        }

        public Vector3 GetRayPosition()
        {
            if (!_overrideRay)
            {
                // The default ray starts at the shoulder line (the rig plus the third-person
                // offset), not at the pulled-back camera, and points along the rig's forward.
                return transform.position + GetCameraOffset(_cameraMode);
            }
            else
            {
                return _overrideRayPosition;
            }
        }

        public Vector3 GetRayForward()
        {
            if (!_overrideRay)
            {
                return transform.forward;
            }
            else
            {
                return _overrideRayForward;
            }
        }

        public void EnableOverrideRay(Vector3 overrideRayPosition, Vector3 overrideRayForward)
        {
            // The override stays in effect for both origin and direction until DisableOverrideRay
            // is called.
            _overrideRay = true;
            _overrideRayPosition = overrideRayPosition;
            _overrideRayForward = overrideRayForward;
        }

        public void DisableOverrideRay()
        {
            _overrideRay = false;
        }

        public PrinelixRay GetRay(float distance)
        {
            return new PrinelixRay(GetRayPosition(), GetRayForward(), distance);
        }

        void OnDrawGizmos()
        {
            Gizmos.color = Color.magenta;
            Gizmos.DrawCube(GetCameraTargetPosition(_cameraMode), Vector3.one * 0.3f);

            Gizmos.color = Color.magenta;
            Gizmos.DrawSphere(GetRay(0f).OriginPoint, 0.15f);
        }
    }
}
