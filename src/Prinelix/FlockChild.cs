/*
 * Simulates one bird in a flock as a state machine over FlockChildState values (Idle, TakingOff,
 * Flying, Landing, Migrated, Dying), with per-state handlers named by state and phase. A
 * FlockController hands it a shared SpeciesWaypoint. The bird scatters its own local waypoint
 * around that point, steers and moves its Rigidbody toward it, and uses raycasts to avoid
 * obstacles. Every so often it asks the LandingSpotController for a spot, lands, idles, and takes
 * off again. State changes go through ReplicatedChangeState, which posts a network message on the
 * server, while replicas only drive animation in ReplicantUpdate.
 */
using System.Collections;
using Prinelix.Utilities;
using UnityEngine;
using Renmelia;

namespace Prinelix
{
    public class FlockChild : StateMachine<FlockChild>
    {
        private const float LANDING_DAMPING = 5f;
        private const float LANDING_SPEED_MODIFIER = 0.5f;

        /// <summary>
        /// Each axis offset in SetLocalWaypoint is drawn from [-r, r], so with r = 3 the local
        /// waypoint lies inside a 6-unit cube centred on SpeciesWaypoint.
        /// </summary>
        [SerializeField] private float _localWaypointSpreadRadius = 3;
        /// <summary>
        /// Speed is drawn from this range, and where the target speed falls within it also selects
        /// the rotation damping and the animation playback speed.
        /// </summary>
        [SerializeField] private float _minSpeed = 1;
        [SerializeField] private float _maxSpeed = 1;
        [SerializeField] private float _minRotationDamper = 1;
        [SerializeField] private float _maxRotationDamper = 2;
        [SerializeField] private float _minAnimationSpeed = 0.5f;
        [SerializeField] private float _maxAnimationSpeed = 2;
        [SerializeField] private float _minIdleTime = 1;
        [SerializeField] private float _maxIdleTime = 1;
        [SerializeField] private float _minFlyTime = 1;
        [SerializeField] private float _maxFlyTime = 1;

        [SerializeField] private FlockSpecies _species;
        [SerializeField] private bool _scaredOfPlayer;
        /// <summary>
        /// Compared squared in CheckPlayerProximity, so a player counts as near only when strictly
        /// inside this radius.
        /// </summary>
        [SerializeField] private float _scaringRadius;

        [Header("Animation Clips"), SerializeField]
        private string _idleAnimation;

        [SerializeField] private string _soarAnimation;
        [SerializeField] private string _flapAnimation;
        [SerializeField] private string _landAnimation;
        [SerializeField] private string _takeOffAnimation;
        [SerializeField] private string _dieAnimation;

        private FlockController _controller;
        private LandingSpotController _landingSpotController;
        private LandingSpot _landingSpot;

        /// <summary>
        /// Point that DoMovement steers toward; it is set by SetLocalWaypoint, by take-off (10
        /// units out at world height 10), and by landing (the spot's position).
        /// </summary>
        private Vector3 _localWaypoint;

        /// <summary>
        /// Seconds of soaring before FlyingAnimation rerolls both phase lengths; the pair below is
        /// the length of the flapping phase.
        /// </summary>
        private float _soarTime = 5;
        private float _flapTime = 1;

        private float _speed;
        [SerializeField] private float _targetSpeed;
        private float _damping;
        private bool _avoid = true;
        private float _avoidance = 0.3f;

        /// <summary>
        /// Each enabled bird gets a frame slot equal to the static enable count modulo 3, so
        /// routine avoidance raycasts are spread over three frames; e.g. the fourth bird enabled
        /// gets slot 1.
        /// </summary>
        private static int AVOIDANCE_FRAMES_RANGE = 3;
        private static int _avoidanceGroups = 0;
        /// <summary>
        /// -1 never equals Time.frameCount % 3, so a disabled bird casts rays only while a hit flag
        /// is still set.
        /// </summary>
        private int _doAvoidanceFrame = -1;

        private float _idleTime;
        private float _landingTime;

        private float _idleTimer;
        private float _soarTimer;
        private float _flapTimer;
        private float _landingTimer;

        private bool _avoidUp = true;
        private bool _avoidDown = true;

        private float _flyTime;
        /// <summary>
        /// Seconds spent without reaching the waypoint; it widens the arrival radius to 1 + _stuck,
        /// so after 2 s any point within 3 units counts as arrived.
        /// </summary>
        private float _stuck;

        /// <summary>
        /// True from take-off until the first waypoint is reached, at which point vertical
        /// avoidance is switched back on.
        /// </summary>
        private bool _takenOff;
        private bool _soaring;
        private bool _migrating;
        private bool _scared;
        private Vector3 _scaredPosition;
        /// <summary>
        /// Written only on clients from the replicated message; ReplicantUpdate uses it to pick the
        /// landing animation without a local LandingSpot.
        /// </summary>
        private Vector3 _landingPosition;

        /// <summary>
        /// Hit flags carry over between physics steps, and any true flag forces a fresh raycast on
        /// the next step regardless of the frame slot.
        /// </summary>
        private bool _hitLeft;
        private bool _hitRight;
        private bool _hitDown;
        private bool _hitUp;

        [PREFAB_PROCESSOR_GetComponentInChildren, SerializeField]
        private Animation _animation;

        [PREFAB_PROCESSOR_GetComponent, SerializeField]
        private Rigidbody _rigidbody;

        public FlockSpecies Species => _species;
        public float LocalWaypointSpreadRadius => _localWaypointSpreadRadius;

        public LandingSpot LandingSpot
        {
            get => _landingSpot;
            set => _landingSpot = value;
        }

        /// <summary>
        /// Shared flock target; CheckIfReachedWaypoint asks the controller to move it once this
        /// bird gets within 2 units of it.
        /// </summary>
        public Vector3 SpeciesWaypoint { get; set; }

        /// <summary>
        /// Reset must run first because RandomizeAnimationSpeed derives playback speed from the
        /// _targetSpeed that Reset draws.
        /// </summary>
        private void Awake()
        {
            Reset();
            RandomizeAnimationSpeed();
            RandomizeAnimationStartingFrame();
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            _avoidanceGroups++;
            _doAvoidanceFrame = _avoidanceGroups % AVOIDANCE_FRAMES_RANGE;
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            _avoidanceGroups--;
            _doAvoidanceFrame = -1;
        }

        /// <summary>
        /// Must run before the bird flies or lands, since avoidance, landing search and Kill read
        /// these controllers.
        /// </summary>
        public void Initialize(FlockController controller, LandingSpotController landingSpots)
        {
            _controller = controller;
            _landingSpotController = landingSpots;
        }

        /// <summary>
        /// Rerolls the per-bird speed, damping, idle time and landing interval, and clears all
        /// flight flags, including _migrating.
        /// </summary>
        public void Reset(bool replicateSetSkins = false)
        {
            _targetSpeed = UnityEngine.Random.Range(_minSpeed, _maxSpeed);

            _damping = Mathf.Lerp(_minRotationDamper, _maxRotationDamper,
                _targetSpeed.Normalize(_minSpeed, _maxSpeed));

            _idleTimer = 0;
            _soarTimer = 0;
            _flapTimer = 0;

            _idleTime = UnityEngine.Random.Range(_minIdleTime, _maxIdleTime);
            _landingTime = UnityEngine.Random.Range(_minFlyTime, _maxFlyTime);

            // The first landing check comes after a random part of the interval; e.g. with a
            // landing time of 10 s it falls anywhere from 0 to 10 s in.
            _landingTimer = UnityEngine.Random.Range(0, _landingTime);

            _avoid = true;
            _avoidUp = true;
            _avoidDown = true;
            _takenOff = false;
            _migrating = false;
            _scared = false;
            _scaredPosition = Vector3.zero;

            // The replicated variant also posts the skin toggle to peers in multiplayer.
            if (replicateSetSkins)
            {
                ReplicatedSetSkinsEnabled(true);
            }
            else
            {
                SetSkinsEnabled(true);
            }
        }

        private void RandomizeAnimationStartingFrame()
        {
            // Starts every clip at a random phase; the land, take-off and die clips are then
            // rewound so they play from their start.
            foreach (AnimationState state in _animation)
            {
                state.time = UnityEngine.Random.value * state.length;
            }

            _animation[_landAnimation].time = 0;
            _animation[_takeOffAnimation].time = 0;
            _animation[_dieAnimation].time = 0;
        }

        /// <summary>
        /// Maps the target speed's place in [min, max] onto [min, max] animation speed; e.g. a
        /// normalized 0.5 with the defaults gives Lerp(0.5, 2, 0.5) = 1.25.
        /// </summary>
        private void RandomizeAnimationSpeed()
        {
            var normalizedSpeed = _targetSpeed.Normalize(_minSpeed, _maxSpeed);
            var speed = Mathf.Lerp(_minAnimationSpeed, _maxAnimationSpeed,
                normalizedSpeed);

            foreach (AnimationState state in _animation)
            {
                state.speed = speed;
            }

            // These clips override the per-bird speed: flapping is fixed at 3 for Seagull and 1
            // otherwise, and the one-shot clips play at normal speed.
            _animation[_flapAnimation].speed = _species == FlockSpecies.Seagull ? 3 : 1;
            _animation[_landAnimation].speed = 1;
            _animation[_takeOffAnimation].speed = 1;

            _animation[_dieAnimation].speed = 1;
        }

        private void RandomizeSpeed()
        {
            _targetSpeed = UnityEngine.Random.Range(_minSpeed, _maxSpeed);
            _damping = Mathf.Lerp(_minRotationDamper, _maxRotationDamper,
                _targetSpeed.Normalize(_minSpeed, _maxSpeed));
        }

        /// <summary>
        /// Counts idle time and switches to TakingOff once _idleTime has passed; a nearby player
        /// triggers Scare, which flees from the player's position instead.
        /// </summary>
        private void Idle_Update()
        {
            IdleAnimation();

            _idleTimer += Time.deltaTime;
            if (_idleTimer > _idleTime)
            {
                _idleTimer = 0;
                _flapTimer = 0;
                ReplicatedChangeState(FlockChildState.TakingOff, Vector3.zero);
            }

            if (_scaredOfPlayer)
            {
                IPlayer player = PlayerRegistry.AllPlayers.FirstOrDefault_NonAlloc(CheckPlayerProximity, transform.position);

                if (!player.IsNullOrDestroyed())
                {
                    Scare(player.transform.position);
                }
            }
        }

        private void IdleAnimation()
        {
            if (_animation != null)
            {
                _animation.CrossFade(_idleAnimation, 0.7f);
            }
        }

        /// <summary>
        /// Zeroing both speeds means DoMovement starts from rest after take-off; the occupied spot
        /// is told that the bird has landed.
        /// </summary>
        private IEnumerator Idle_EnterState()
        {
            _speed = 0;
            _targetSpeed = 0;

            if (_landingSpot)
            {
                _landingSpot.Land();
            }

            yield break;
        }

        private IEnumerator Idle_ExitState()
        {
            _idleTimer = 0;
            yield break;
        }

        private void Flying_Update()
        {
            FlyingAnimation();

            CheckIfReachedWaypoint();
            CheckIfNeedToLand();
        }

        private void Flying_FixedUpdate()
        {
            DoMovement();
            DoAvoidance();
        }

        /// <summary>
        /// Flaps for _flapTime seconds and then soars, with the soar timer running only during
        /// soaring. The int overloads of Random.Range exclude the upper bound, so the rerolled soar
        /// time is 4 to 7 s and the flap time is 2 or 3 s.
        /// </summary>
        private void FlyingAnimation()
        {
            _flapTimer += Time.deltaTime;
            if (_flapTimer > _flapTime)
            {
                _animation.CrossFade(_soarAnimation, 0.5f);
                _soarTimer += Time.deltaTime;
                if (_soarTimer > _soarTime)
                {
                    _soarTimer = 0;
                    _soarTime = UnityEngine.Random.Range(4, 8);
                    _flapTimer = 0;
                    _flapTime = UnityEngine.Random.Range(2, 4);
                }
            }
            else
            {
                _animation.CrossFade(_flapAnimation, 0.5f);
            }
        }

        /// <summary>
        /// Hides the bird by switching off its skinned renderers, while the object and this
        /// component keep running.
        /// </summary>
        private void SetSkinsEnabled(bool enabled)
        {
            SkinnedMeshRenderer[] renderers = _animation.GetComponentsInChildren<SkinnedMeshRenderer>();
            foreach (SkinnedMeshRenderer renderer in renderers)
            {
                renderer.enabled = enabled;
            }
        }

        private IEnumerator Migrated_EnterState()
        {
            SetSkinsEnabled(false);
            yield break;
        }

        private void Migrated_Update()
        {
        }


        /// <summary>
        /// Speed eases toward the target by a factor of one physics step, and rotation slerps
        /// toward the waypoint by step × damping. Movement then follows transform.forward. The
        /// zero-direction guard is there because LookRotation needs a non-zero vector.
        /// </summary>
        private void DoMovement()
        {
            _speed = Mathf.Lerp(_speed, _targetSpeed, FixedTime.TimeStep(this));
            Vector3 direction = _localWaypoint - _rigidbody.position;

            if (direction != Vector3.zero)
            {
                Quaternion q = Quaternion.LookRotation(direction);
                _rigidbody.rotation = Quaternion.Slerp(_rigidbody.rotation,
                    q, FixedTime.TimeStep(this) * _damping);
            }

            _rigidbody.position += transform.forward * _speed * FixedTime.TimeStep(this);
        }

        /// <summary>
        /// Casts 5-unit rays to the forward-right and forward-left, and straight down and up. Left
        /// is tested only if right missed, and up only if down missed. A hit changes yaw by 400 ×
        /// step × damping degrees, e.g. 0.02 × 2 × 400 = 16°. Pitch changes by 300 × step ×
        /// damping, and height shifts by 300 × step × 0.01, i.e. 0.06 units at a 0.02 s step.
        /// </summary>
        private void DoAvoidance()
        {
            if (!_avoid) return;

            if (_hitUp || _hitLeft || _hitRight || _hitDown || (Time.frameCount % AVOIDANCE_FRAMES_RANGE == _doAvoidanceFrame))
            {
                Quaternion currentRotation = _rigidbody.rotation;
                Vector3 currentRotationEuler = _rigidbody.rotation.eulerAngles;
                Vector3 currentPosition = _rigidbody.position;
                Vector3 forward = transform.forward;

                // The direction forward + right × 0.3 is not normalized and points about 17° off
                // forward; the ray length stays 5 units.
                _hitRight = Physics.Raycast(currentPosition, forward + transform.right * _avoidance,
                    5, _controller.AvoidanceMask);
                _hitLeft = !_hitRight && Physics.Raycast(currentPosition, forward + transform.right * -_avoidance,
                    5, _controller.AvoidanceMask);
                _hitDown = _avoidDown && Physics.Raycast(currentPosition, Vector3.down,
                    5, _controller.AvoidanceMask);
                _hitUp = !_hitDown && _avoidUp && Physics.Raycast(currentPosition, Vector3.up,
                    5, _controller.AvoidanceMask);

                // A hit on the right turns yaw left and a hit on the left turns it right; a ground
                // hit pitches up and lifts the bird, and a ceiling hit does the reverse.
                if (_hitRight)
                {
                    currentRotationEuler.y -= 400 * FixedTime.TimeStep(this) * _damping;
                    currentRotation.eulerAngles = currentRotationEuler;
                    _rigidbody.rotation = currentRotation;
                }
                else if (_hitLeft)
                {
                    currentRotationEuler.y += 400 * FixedTime.TimeStep(this) * _damping;
                    currentRotation.eulerAngles = currentRotationEuler;
                    _rigidbody.rotation = currentRotation;
                }

                if (_hitDown)
                {
                    currentRotationEuler.x -= 300 * FixedTime.TimeStep(this) * _damping;
                    currentRotation.eulerAngles = currentRotationEuler;
                    _rigidbody.rotation = currentRotation;
                    currentPosition.y += 300 * FixedTime.TimeStep(this) * 0.01f;
                    _rigidbody.position = currentPosition;
                }
                else if (_hitUp)
                {
                    currentRotationEuler.x += 300 * FixedTime.TimeStep(this) * _damping;
                    currentRotation.eulerAngles = currentRotationEuler;
                    _rigidbody.rotation = currentRotation;
                    currentPosition.y -= 300 * FixedTime.TimeStep(this) * 0.01f;
                    _rigidbody.position = currentPosition;
                }
            }
        }

        /// <summary>
        /// Arrival uses squared distance against (1 + _stuck)². A migrating bird switches to
        /// Migrated on arrival; any other bird picks a new scattered waypoint and a new speed.
        /// </summary>
        private void CheckIfReachedWaypoint()
        {
            if ((_rigidbody.position - _localWaypoint).sqrMagnitude <
                PrinelixMath.Sqr(1 + _stuck))
            {
                if (_migrating)
                {
                    ReplicatedChangeState(FlockChildState.Migrated, Vector3.zero);
                }
                else
                {
                    SetLocalWaypoint();

                    RandomizeSpeed();

                    if (_takenOff)
                    {
                        _takenOff = false;
                        _avoidUp = true;
                        _avoidDown = true;
                    }

                    _stuck = 0;
                }
            }
            else
            {
                // Grows by frame time for as long as the bird has not arrived, so the arrival
                // radius keeps widening until it is reached.
                _stuck += Time.deltaTime;
            }

            // Being within 2 units of the shared waypoint makes the controller move it for the
            // whole species, passing this bird's heading.
            if ((_rigidbody.position - SpeciesWaypoint).sqrMagnitude <
                PrinelixMath.Sqr(2))
            {
                _controller.SetNewWaypointForSpecies(_species, transform.forward);
            }
        }

        /// <summary>
        /// Skipped while migrating. Every _landingTime seconds it asks for a spot within the
        /// controller's maximum distance. The spot is claimed (owner and Occupied) before the state
        /// change, and the timer resets whether or not a spot was found.
        /// </summary>
        private void CheckIfNeedToLand()
        {
            if (_migrating)
            {
                return;
            }

            _landingTimer += Time.deltaTime;

            if (_landingTimer > _landingTime)
            {
                _landingSpot = _landingSpotController.FindLandingSpot(
                    _species, _rigidbody.position, _controller.MaxLandingSpotDistance, ValidateLandingSpot);

                if (_landingSpot)
                {
                    _landingSpot.FlockChild = this;
                    _landingSpot.Occupied = true;
                    _landingTimer = 0;
                    ReplicatedChangeState(FlockChildState.Landing, _landingSpot.transform.position);
                }
                else
                {
                    _landingTimer = 0;
                }
            }
        }

        /// <summary>
        /// The candidate spot itself is not inspected; every spot is rejected while any player is
        /// within scaring radius of this bird.
        /// </summary>
        private bool ValidateLandingSpot(LandingSpot landingSpot)
        {
            bool _playerInSight = _scaredOfPlayer && !PlayerRegistry.AllPlayers.FirstOrDefault_NonAlloc(CheckPlayerProximity, transform.position).IsNullOrDestroyed();

            if (_playerInSight)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Works in three distance bands. At 5 units or more the bird flies normally with damping
        /// 1. Between 0.3 and 5 it makes a slowed approach with fixed damping and no avoidance. At
        /// 0.3 or less it is pulled directly onto the spot and aligned with it.
        /// </summary>
        private void Landing_FixedUpdate()
        {
            // Vertical avoidance is off during landing, so the surface under the spot does not
            // push the bird away.
            _avoidUp = false;
            _avoidDown = false;

            _localWaypoint = _landingSpot.transform.position;

            float waypointDistance = (_rigidbody.position - _landingSpot.transform.position).magnitude;

            // Target speed falls with distance, floored at 0.1; e.g. with a normalized distance of
            // 0.5 and _maxSpeed 4 it is 2.
            _targetSpeed = Mathf.Max(0.1f, _maxSpeed * Mathf.Clamp01(PrinelixMath.Normalize(waypointDistance, 0, 5)));

            if (waypointDistance < 5 && waypointDistance > 0.3f)
            {
                _damping = 5;
                // DoAvoidance returns at once while _avoid is false; only take-off or Reset turns
                // it back on.
                _avoid = false;

                LandingAnimation(waypointDistance);

                DoMovement();
                DoAvoidance();
            }
            else if (waypointDistance <= 0.3f)
            {
                _damping = 5;

                // Closes the remaining offset by speed × step of it each physics step, and stops
                // moving once within 0.01 units.
                if (waypointDistance > 0.01f)
                {
                    _targetSpeed = _minSpeed * 0.5f;
                    _rigidbody.position -=
                        (_rigidbody.position - _landingSpot.transform.position) * _speed * FixedTime.TimeStep(this);
                }

                // Below 0.1 units the bird goes Idle, whose enter handler zeroes speed and
                // notifies the spot.
                if (waypointDistance < 0.1f)
                {
                    ReplicatedChangeState(FlockChildState.Idle, Vector3.zero);
                }

                // Blends more of the spot's rotation in as the distance shrinks, but keeps the
                // bird's own yaw and takes only the spot's pitch and roll.
                Quaternion q = Quaternion.Lerp(_rigidbody.rotation, _landingSpot.transform.rotation,
                    1 - waypointDistance.Normalize(0, 0.3f));

                _rigidbody.rotation = Quaternion.Euler(q.eulerAngles.x, _rigidbody.rotation.eulerAngles.y,
                    q.eulerAngles.z);
            }
            else
            {
                _damping = 1;
                DoMovement();
                DoAvoidance();
            }
        }

        /// <summary>
        /// Soars while more than 3 units away and plays the landing clip once closer.
        /// </summary>
        private void LandingAnimation(float distance)
        {
            if (distance > 3)
            {
                _animation.CrossFade(_soarAnimation, 0.5f);
            }
            else
            {
                _animation.CrossFade(_landAnimation, 0.2f);
            }
        }


        /// <summary>
        /// Frees any claimed spot. A scared bird leaves at full speed, pointed horizontally away
        /// from _scaredPosition. Otherwise it starts at 0.1 and accelerates along its current
        /// heading. In both cases the waypoint is 10 units out at absolute height y = 10. After the
        /// take-off clip's length the state becomes Flying directly, with no replication message.
        /// </summary>
        private IEnumerator TakingOff_EnterState()
        {
            _takenOff = true;
            _avoid = true;

            if (_landingSpot)
            {
                _landingSpot.FlockChild = null;
                _landingSpot.Occupied = false;
            }

            if (_scared)
            {
                _speed = _maxSpeed;
                _targetSpeed = _maxSpeed;

                _damping = _maxRotationDamper;

                Vector3 dir = transform.position - _scaredPosition;
                dir.y = 0;
                dir.Normalize();
                _rigidbody.rotation = Quaternion.LookRotation(dir);

                _localWaypoint = transform.position + dir * 10;
                _localWaypoint.y = 10;

                _scared = false;
            }
            else
            {
                _speed = 0.1f;
                _targetSpeed = _maxSpeed;
                _damping = _maxRotationDamper;

                _localWaypoint = transform.position + transform.forward * 10;
                _localWaypoint.y = 10;
            }

            _animation.CrossFade(_takeOffAnimation, 0.1f);

            yield return new WaitForSeconds(_animation[_takeOffAnimation].length);
            CurrentState = FlockChildState.Flying;
        }

        /// <summary>
        /// Steers toward the take-off waypoint while the coroutine waits out the take-off clip.
        /// </summary>
        private void TakingOff_FixedUpdate()
        {
            DoMovement();
            DoAvoidance();
        }

        /// <summary>
        /// Throws the body forward at its current speed and spins it about its forward axis, in
        /// proportion to that speed, then disables this component.
        /// </summary>
        private IEnumerator Dying_EnterState()
        {
            _animation.CrossFade(_dieAnimation, 0.2f);

            _rigidbody.AddForce(transform.forward * _speed, ForceMode.VelocityChange);
            _rigidbody.AddTorque(transform.forward * -600 * _speed, ForceMode.VelocityChange);

            enabled = false;

            yield break;
        }

        /// <summary>
        /// Leaves the controller's flock first, when initialized, then enters Dying.
        /// </summary>
        public void Kill()
        {
            if (_controller != null)
            {
                _controller.RemoveChildFromFlock(this);
            }

            CurrentState = FlockChildState.Dying;
        }

        /// <summary>
        /// Has no effect unless the bird is Idle; the stored position sets the flee direction in
        /// TakingOff_EnterState.
        /// </summary>
        public void Scare(Vector3 position)
        {
            if (!CurrentState.Equals(FlockChildState.Idle)) return;

            _scared = true;
            _scaredPosition = position;

            _flapTimer = 0;

            ReplicatedChangeState(FlockChildState.TakingOff, Vector3.zero);
        }

        /// <summary>
        /// An idle bird takes off as if scared from a point just behind it, so it flees straight
        /// ahead. Any other bird is reset with replicated skins and set flying at top speed.
        /// _migrating is set last because Reset clears it; afterwards landing checks stop and the
        /// next waypoint reached leads to Migrated.
        /// </summary>
        public void Migrate()
        {
            if (CurrentState.Equals(FlockChildState.Idle))
            {
                _scared = true;
                _scaredPosition = transform.position - transform.forward;
                ReplicatedChangeState(FlockChildState.TakingOff, Vector3.zero);
            }
            else
            {
                Reset(true);
                _targetSpeed = _maxSpeed;
                ReplicatedChangeState(FlockChildState.Flying, Vector3.zero);
            }

            _migrating = true;
        }

        /// <summary>
        /// Scatters this bird's target uniformly within ±LocalWaypointSpreadRadius on each axis
        /// around the shared SpeciesWaypoint.
        /// </summary>
        public void SetLocalWaypoint()
        {
            float x = UnityEngine.Random.Range(-_localWaypointSpreadRadius, _localWaypointSpreadRadius);
            float y = UnityEngine.Random.Range(-_localWaypointSpreadRadius, _localWaypointSpreadRadius);
            float z = UnityEngine.Random.Range(-_localWaypointSpreadRadius, _localWaypointSpreadRadius);

            _localWaypoint = SpeciesWaypoint + new Vector3(x, y, z);
        }

        /// <summary>
        /// On replicas only animation is chosen from the replicated state; landing uses the
        /// distance to _landingPosition and matches the approach band of Landing_FixedUpdate.
        /// </summary>
        protected override void ReplicantUpdate()
        {
            if (CurrentState == null) return;

            if (CurrentState.Equals(FlockChildState.Idle))
            {
                IdleAnimation();
            }

            if (CurrentState.Equals(FlockChildState.Flying))
            {
                FlyingAnimation();
            }

            if (CurrentState.Equals(FlockChildState.Landing))
            {
                float waypointDistance = (_rigidbody.position - _landingPosition).magnitude;

                if (waypointDistance < 5 && waypointDistance > 0.3f)
                {
                    LandingAnimation(waypointDistance);
                }
            }
        }

        /// <summary>
        /// On the server a ReplicateState message is posted so that peers repeat the change through
        /// OnPeer. On a client the landing position is kept for ReplicantUpdate. In every mode the
        /// state is then set locally.
        /// </summary>
        public void ReplicatedChangeState(FlockChildState NewState, Vector3 LandingPosition)
        {
            if (MPExtensions.IsServer(Game.Mode))
            {
                new ReplicateState() { StateMachine = this, NewState = NewState, LandingPosition = LandingPosition }.Post();
            }

            if (MPExtensions.IsClient(Game.Mode))
            {
                _landingPosition = LandingPosition;
            }

            CurrentState = NewState;
        }

        /// <summary>
        /// Posts the toggle to peers in multiplayer and applies it locally in every mode.
        /// </summary>
        private void ReplicatedSetSkinsEnabled(bool enabled)
        {
            if (MPExtensions.IsMultiplayer(Game.Mode))
            {
                new ReplicateSetSkinsEnable() { StateMachine = this, Enable = enabled }.Post();
            }

            SetSkinsEnabled(enabled);
        }

        /// <summary>
        /// Uses squared distances to avoid a square root; e.g. radius 4 accepts players whose
        /// squared distance is below 16.
        /// </summary>
        private bool CheckPlayerProximity(IPlayer player, Vector3 position)
        {
            return (player.transform.position - position).sqrMagnitude < PrinelixMath.Sqr(_scaringRadius);
        }

        /// <summary>
        /// In the editor, draws the current steering target and a line to it from the bird.
        /// </summary>
        private void OnDrawGizmosSelected()
        {
            Gizmos.color = Color.cyan;
            Gizmos.DrawLine(_rigidbody.position, _localWaypoint);
            Gizmos.DrawWireSphere(_localWaypoint, 0.3f);
        }

        /// <summary>
        /// Carries a state change to peers. The reference and landing position go through the base
        /// serialization, while NewState is written and read by hand as one byte after it, so the
        /// two orders must match.
        /// </summary>
        public class ReplicateState : MultiplayerMessage
        {
            [Renmelia.Replicate] public FlockChild StateMachine;
            public FlockChildState NewState;
            [Renmelia.Replicate] public Vector3 LandingPosition;

            public override void OnPeer()
            {
                StateMachine.ReplicatedChangeState(NewState, LandingPosition);
            }

            public override void Read(UdpKit.UdpPacket packet)
            {
                base.Read(packet);
                NewState = (FlockChildState)packet.ReadByte();
            }

            public override void Write(UdpKit.UdpPacket packet)
            {
                base.Write(packet);
                packet.WriteByte((byte)NewState);
            }
        }

        /// <summary>
        /// OnPeer applies the toggle directly instead of calling ReplicatedSetSkinsEnabled, so a
        /// receiving peer does not post the message again.
        /// </summary>
        private class ReplicateSetSkinsEnable : MultiplayerMessage
        {
            [Renmelia.Replicate] public FlockChild StateMachine;
            [Renmelia.Replicate] public bool Enable;

            public override void OnPeer()
            {
                StateMachine.SetSkinsEnabled(Enable);
            }
        }
    }
}
