using Prinelix.Events;
using Prinelix.Utilities;
using UnityEngine;

namespace Prinelix
{
    /// <summary>
    /// Follows the current camera target every LateUpdate, with a follow speed that ramps up over
    /// time. It adds optional shake and tilts with whatever platform or vehicle the player is on.
    /// </summary>
    public class CameraMovement : MonoBehaviour, INeedPlayerComponent, IIdleUntilInitialized
    {
        public Condition IsBusy;

        [SerializeField]
        private Transform _cameraRotation;

        /// <summary>
        /// The Transform component to follow.
        /// </summary>
        private Transform _cameraTarget;

        /// <summary>
        /// How fast to follow the target.
        /// </summary>
        private float _targetSpeed;

        /// <summary>
        /// For how long the camera has been shaken.
        /// </summary>
        private float _shakeElapsed = 0f;

        /// <summary>
        /// For how long the camera should be shaken (in seconds).
        /// </summary>
        private float _duration = 0f;

        /// <summary>
        /// The intensity of camera shake.
        /// </summary>
        private float _cameraShakeMagnitude = 0f;

        private float _rotationSmoothness = 75f;

        private float _oceanRotationIntensity;

        private IPlayer _player;

        private Quaternion _movingPlatformRotation = Quaternion.identity;

        private bool _initialized;

        /// <summary>
        /// Absolute local z of the rotation transform, so a camera placed behind its parent still
        /// reports a positive offset.
        /// </summary>
        public float CameraOffset => Mathf.Abs(this._cameraRotation.transform.localPosition.z);

        public void Initialize()
        {
            if (_initialized)
                return;

            _initialized = true;

            EventManager.AddListener<OptionsAppliedEvent>(EventManager_OptionsApplied);

            LoadOptions();
        }

        /// <summary>
        /// Sets the default follow target. LateUpdate reads _player and _cameraTarget unchecked
        /// once initialized, so this must run before the first frame.
        /// </summary>
        public void SetPlayer(IPlayer player)
        {
            _player = player;
            ResetCameraTarget();
        }

        IPlayer INeedPlayerComponent.Player => _player;

        public bool IsInitialized => _initialized;

        private void OnDestroy()
        {
            EventManager.RemoveListener<OptionsAppliedEvent>(EventManager_OptionsApplied);
        }

        private void EventManager_OptionsApplied(OptionsAppliedEvent e)
        {
            LoadOptions();
        }

        public void LoadOptions()
        {
            // Stored at 90% of the option value, e.g. an option of 1.0 becomes 0.9.
            _oceanRotationIntensity = Options.GeneralSettings.OceanRotationIntensity * 0.9f;
            Debug.Log($"CameraMovement:: Loaded settings.");
        }

        /// <summary>
        /// Freezes or unfreezes the camera.
        /// </summary>
        /// <param name="freeze">True, if the camera should be frozen.</param>
        public void Freeze(bool freeze)
        {
            // Disabling the component stops LateUpdate, so the camera holds its last position and
            // rotation.
            enabled = !freeze;
        }

        /// <summary>
        /// Sets a new position for the camera.
        /// </summary>
        /// <param name="target">The target transform object.</param>
        public void SetPosition(Transform target)
        {
            transform.position = target.position;
        }

        /// <summary>
        /// Sets a new rotation for the camera.
        /// </summary>
        /// <param name="target">The target transform object.</param>
        public void SetRotation(Transform target)
        {
            Vector3 rotation = target.localEulerAngles;

            // On the default rig, yaw is dropped and only pitch and roll are applied.
            if (target == _player.Character.CameraRigTransform)
            {
                rotation.y = 0f;
            }

            _cameraRotation.rotation = _cameraRotation.rotation * Quaternion.Euler(rotation);
        }

        /// <summary>
        /// Sets a new target for camera, which it starts to follow.
        /// </summary>
        /// <param name="target">The target transform object.</param>
        public void SetCameraTarget(Transform target)
        {
            if (target == null)
                return;

            _cameraTarget = target;
        }

        public void ResetCameraTarget()
        {
            _cameraTarget = _player.Character.CameraRigTransform;
        }

        private void LateUpdate()
        {
            if (!_initialized || global::LevelLoader.IsLoadingScene())
                return;

            DoMovement();
        }

        private void DoMovement()
        {
            // Nothing moves while paused (timeScale 0) or on zero-length frames.
            if (Time.timeScale > 0 && Time.deltaTime > 0)
            {
                // Follow speed starts at 0 and climbs 8 per second toward 256. Lerp clamps its
                // factor, and at 60 fps the factor is speed / 60. Once the speed passes 60, after
                // 7.5 seconds, the camera snaps to the target every frame.
                _targetSpeed = Mathf.MoveTowards(_targetSpeed, 256f, Time.smoothDeltaTime * 8f);
                Vector3 pos = Vector3.Lerp(transform.position, _cameraTarget.position, Time.smoothDeltaTime * _targetSpeed);

                // A duration of -1 shakes without an end; otherwise shaking stops once elapsed
                // time reaches the duration.
                if (_shakeElapsed < _duration || _duration == -1f)
                {
                    _shakeElapsed += Time.deltaTime;
                    // Fade-out uses a fixed 20 seconds, not the duration. mult stays 1 until 15 s,
                    // then falls linearly to 0 at 20 s; e.g. at 17.5 s, perc is 0.875 and mult is
                    // 0.5. A -1 shake is therefore invisible after 20 seconds.
                    float perc = _shakeElapsed / 20f;
                    float mult = 1f - Mathf.Clamp(4f * perc - 3f, 0f, 1f);
                    // Offsets are uniform in -1..1, scaled by magnitude, and applied on world x
                    // and y only.
                    float x = Random.value * 2f - 1f;
                    float y = Random.value * 2f - 1f;
                    x *= _cameraShakeMagnitude * mult;
                    y *= _cameraShakeMagnitude * mult;

                    pos += new Vector3(x, y, 0f);
                }

                //If player is on elevator, ship, raft, ocean or dock everything should include head bop from that object
                Vector3 platformRotation = Vector3.zero;
                float currentRotationIntesity = _oceanRotationIntensity;
                // A vehicle's operating position takes precedence over the active platform.
                Transform transformObj = (_player.Movement.Vehicle == null) ? _player.Movement.ActivePlatform : _player.Movement.Vehicle.VehicleMovement.OperatingPosition;
                if (transformObj != null)
                {
                    float upsideDown = Vector3.Dot(transformObj.up, Vector3.up);

                    platformRotation = transformObj.rotation.eulerAngles;
                    platformRotation.y = 0;

                    // When the platform's up vector points downward, roll is shifted by 180
                    // degrees.
                    if (upsideDown < 0)
                    {
                        platformRotation.z -= 180;
                    }
                }
                else
                {
                    // With no platform, the tilt eases back toward level at a fixed 0.3 rate
                    // instead of the option-driven intensity.
                    currentRotationIntesity = 0.3f;
                }

                // Example at 60 fps with intensity 0.9: 1/60 * 75 * 0.9 is about 1.125, which Lerp
                // clamps to 1, so the tilt follows the platform fully each frame.
                _movingPlatformRotation = Quaternion.Lerp(_movingPlatformRotation, Quaternion.Euler(platformRotation),
                    Time.smoothDeltaTime * _rotationSmoothness * currentRotationIntesity);

                transform.position = pos;

                // The first-person rig takes its world rotation directly and ignores platform
                // tilt.
                if (_cameraTarget == _player.Character.CharacterFirstPerson.CameraRigPosition)
                    _cameraRotation.rotation = _cameraTarget.rotation;
                else
                {
                    Vector3 rotation = _cameraTarget.localEulerAngles;
                    if (_cameraTarget == _player.Character.CameraRigTransform)
                    {
                        rotation.y = 0f;
                    }

                    _cameraRotation.localRotation = Quaternion.Euler(rotation)*_movingPlatformRotation;
                }
            }
        }

        /// <summary>
        /// Shakes the camera.
        /// </summary>
        /// <param name="duration">For how long the shake lasts in seconds.</param>
        /// <param name="magnitude">The intensity of the shake.</param>
        public void ShakeCamera(float duration, float magnitude)
        {
            // Restarts the shake from zero elapsed time. Pass -1 as duration for a shake that only
            // the 20-second fade ends.
            _shakeElapsed = 0f;
            _duration = duration;
            _cameraShakeMagnitude = magnitude;
        }
    }
}
