/*
 * Provides the shared machinery for ground animals: proximity-driven enabling, waypoint helpers,
 * ground alignment, obstacle and ledge avoidance, stuck recovery, player search and sight checks.
 * Subclasses call Setup once and then work through the shared fields. They write _waypointPosition
 * through the NewXWaypoint helpers and read closestPlayer and distanceToClosestPlayer after
 * SEARCH_FOR_PLAYER. The component starts disabled and is switched on and off as the proximity
 * manager reports players arriving and leaving. State and animation changes run locally and are
 * also posted as multiplayer messages by the server or the owner.
 */
using System;
using Prinelix.Events;
using Prinelix.Utilities;
using Renmelia;
using UnityEngine;
using UdpKit;

namespace Prinelix
{
    public class LandAnimal : StateMachine<LandAnimal>, IPlayerProximityHandler
    {
		/// <summary>
		/// Left at zero, this is filled with the spawn position in Start; CheckBounds sends the
		/// animal back here.
		/// </summary>
		public Vector3 StartingPosition;

		/// <summary>
		/// Interval that throttles both the ground-normal raycast and the avoidance probes.
		/// </summary>
		public float AvoidanceCheckRate;

		private float avoidanceCheckRateTimer;

		private float _lastGroundNormalCheck;

		[SerializeField] private LandAnimalState _startingState;

		/// <summary>
		/// Radius reported to the proximity manager for enabling this component.
		/// </summary>
		[SerializeField] private float _optimizedDistance = 60f;

		/// <summary>
		/// SteerAvoidance eases this toward 0.5 while steering away from something on the left and
		/// back toward 1 otherwise.
		/// </summary>
		protected float breakingMultiplier = 1f;
		[SerializeField]
		protected Animator _animator;
		[SerializeField] LandSpecies _species;
		protected HidingSpot _hidingspot;

        protected HidingSpotController _hidingSpotController;

        protected Vector3 _waypointPosition;

		/// <summary>
		/// Seconds spent on the current waypoint; every waypoint helper except the plain
		/// NewChaseWaypoint overload, and NewHideWaypoint when there is no spot, resets it.
		/// </summary>
		protected float _stuckWaypointTime;

		[SerializeField]
		protected float turnSpeed = 1f;

		[SerializeField]
		protected float minExploreHeight;

		[SerializeField]
		protected float maxExploreHeight = 500f;

		public LayerMask _groundNormalMask;

		public LayerMask _avoidanceMask;

		[SerializeField]
		private bool IgnoreCollisionWithPlayer = true;

		[SerializeField]
		protected Collider _movementCollider;

		[PREFAB_PROCESSOR_GetComponent, SerializeField]
		protected Rigidbody _rigidbody;

		[SerializeField]
		private float wideRayDistance = 1.9f;

		/// <summary>
		/// Replaced in Setup by wideRayDistance minus 0.4, which is 1.5 with the default.
		/// </summary>
		private float longRayDistance = 1.5f;

		[SerializeField]
		private float _avoidanceRayYOffset = -0.05f;

		/// <summary>
		/// Measured speed from CalculateTrueVelocity, which drives the animator and the stuck
		/// check.
		/// </summary>
		protected float _controllerVelocity;

		protected float _currentSpeed;

		protected float _adjustedSpeed;

		private Vector3 _lastPosition;

		private float _velocityStuckTimer;

		protected IPlayer closestPlayer;

		/// <summary>
		/// Infinity when no player is found, and 500 after the tracked player disconnects.
		/// </summary>
		protected float distanceToClosestPlayer;

		Vector3 IPlayerProximityHandler.Position
        {
            get
            {
                return transform.position;
            }
        }

        float IPlayerProximityHandler.ProximityDistance
        {
            get
            {
                return _optimizedDistance;
            }
        }

        bool IPlayerProximityHandler.InProximity { get; set; }

        void IPlayerProximityHandler.OnEnteredPlayerProximity(PlayerData player)
        {
            OnEnteredPlayerProximity();
        }

        protected virtual void OnEnteredPlayerProximity()
        {
            enabled = true;
        }

        void IPlayerProximityHandler.OnLeftPlayerProximity(PlayerData player)
        {
            enabled = false;
        }

        public LandSpecies Species
        {
            get
            {
                return _species;
            }
        }

        public event Action Attacked;

        protected virtual void OnAttacked()
        {
            var handler = Attacked;
            if (handler != null)
            {
                handler();
            }
        }

        public event Action Killed;

        protected virtual void OnKilled()
        {
            var handler = Killed;
            if (handler != null)
            {
                handler();
            }
        }

        private void Start()
        {
            // The component stays disabled until a player enters proximity.
            enabled = false;
            if (PlayerProximityManager.Instance != null)
            {
                PlayerProximityManager.Instance.Subcribe(this);
            }
            CurrentState = _startingState;

            // A zero vector is taken to mean unset, so an animal deliberately placed at the world
            // origin also gets its spawn position.
            if (StartingPosition == Vector3.zero)
            {
                StartingPosition = transform.position;
            }

            EventManager.AddListener<PlayerDisconnectedEvent>(EventManager_PlayerDisconnected);
        }
        private void OnDestroy()
        {
            // Clearing both events drops every subscriber, so none of them is kept alive by this
            // object.
            Attacked = null;
            Killed = null;

            if (PlayerProximityManager.Instance != null)
            {
                PlayerProximityManager.Instance.Unsubscribe(this);
            }

            EventManager.RemoveListener<PlayerDisconnectedEvent>(EventManager_PlayerDisconnected);
        }

        private void EventManager_PlayerDisconnected(PlayerDisconnectedEvent disconnectedEvent)
        {
            if (closestPlayer.IsNullOrDestroyed() == false && closestPlayer.Id == disconnectedEvent.PlayerId)
            {
                closestPlayer = null;
                // 500 is far beyond the 20 and 40 unit chase limits, so the animal loses interest
                // until the next search.
                distanceToClosestPlayer = 500f;
            }
        }

        protected void Setup()
        {
            // Only players already in the registry when Setup runs are excluded from collision.
            PlayerRegistry.AllPlayers.ForEach_NonAlloc(IgnorePlayerCollider);
            _hidingSpotController = Singleton<HidingSpotController>.Instance;

            longRayDistance = wideRayDistance - 0.4f;

            if (_animator)
            {
                _animator.applyRootMotion = false;
            }
        }

        private void IgnorePlayerCollider(IPlayer player)
        {
            if (_movementCollider != null && IgnoreCollisionWithPlayer)
            {
                Physics.IgnoreCollision(_movementCollider, player.Movement.CharacterController);
            }
        }

        public void Kill()
        {
            // Sets the state locally without posting a ReplicateState message.
            CurrentState = LandAnimalState.Dying;
            OnKilled();
        }

        protected bool CheckWaypointDist(float dist = 0.75f)
        {
            // Compares only horizontal distance, so a waypoint above or below still counts as
            // reached.
            return (new Vector2(_waypointPosition.x, _waypointPosition.z) - new Vector2(transform.position.x, transform.position.z)).magnitude < dist;
        }

        protected void MatchGroundNormal()
        {
            Quaternion groundRotation = Quaternion.identity;
            _lastGroundNormalCheck += FixedTime.TimeStep(this);
            // The downward ray is cast at most once per AvoidanceCheckRate. On other ticks
            // groundRotation stays identity, so the target heading is upright.
            if (_lastGroundNormalCheck > AvoidanceCheckRate)
            {
                RaycastHit hit;
                if (Physics.Raycast(base.transform.position, Vector3.down, out hit, 10f, this._groundNormalMask, QueryTriggerInteraction.Ignore) && hit.normal != Vector3.zero)
                {
                    groundRotation = Quaternion.FromToRotation(Vector3.up, hit.normal);
                }
                _lastGroundNormalCheck = 0f;
            }
            Vector3 flatDirection = new Vector3(this._waypointPosition.x, base.transform.position.y, this._waypointPosition.z) - base.transform.position;
            // A zero vector is skipped because a look rotation needs a direction.
            if (flatDirection != Vector3.zero)
            {
                // Eases toward the tilted heading by turnSpeed times the step each tick, not
                // snapping to it.
                base.transform.rotation = Quaternion.Lerp(this.transform.rotation, groundRotation * Quaternion.LookRotation(flatDirection), this.turnSpeed * FixedTime.TimeStep(this));
            }
        }

        protected bool FindHidingSpot(float dist = 40f)
        {
            // ValidateLandingSpot rejects any spot that has a player within 20 units; a found spot
            // is claimed at once.
            _hidingspot = _hidingSpotController.FindHidingSpot(_species, _rigidbody.position, dist, ValidateLandingSpot);
            if (_hidingspot != null)
            {
                _hidingspot.HideChild = this;
                _hidingspot.Occupied = true;
                return true;
            }
            return false;
        }

        protected float CalculateTrueVelocity()
        {
            // Speed is displacement over one step, and _lastPosition is then updated, so this
            // should run once per tick. The first call measures from the origin.
            Vector3 velocity = (base.transform.position - this._lastPosition) / FixedTime.TimeStep(this);
            this._lastPosition = base.transform.position;
            return velocity.magnitude;
        }

        protected void NewAvoidWaypoint(float dist = 4f, float zigzag = 0f)
        {
            this._stuckWaypointTime = 0f;
            IPlayer player = PlayerUtilities.FindClosestPlayer(base.transform.position, float.PositiveInfinity);
            Vector3 playerDir = base.transform.position - player.transform.position;
            // Weights the direction away from the closest player at 80% against the current
            // heading; zigzag adds a random sideways shift of up to its value either way.
            Vector3 fleeDirection = Vector3.Lerp(base.transform.forward, playerDir.normalized, 0.8f);
            this._waypointPosition = base.transform.position + fleeDirection.normalized * dist + base.transform.right * UnityEngine.Random.Range(-zigzag, zigzag);
        }

        protected void NewExploreWaypoint(float dist)
        {
            _stuckWaypointTime = 0f;
            float sign = (UnityEngine.Random.value < 0.5f) ? 1 : -1;
            // The random direction is not normalised, so the waypoint can fall short of dist. Its
            // vertical part is flattened later by FixedTick.
            Vector3 direction = Vector3.Lerp(base.transform.forward, UnityEngine.Random.insideUnitSphere * sign, 0.4f);
            _waypointPosition = base.transform.position + direction * dist;
        }

        protected void NewHideWaypoint()
        {
            if (_hidingspot)
            {
                _stuckWaypointTime = 0f;
                _waypointPosition = _hidingspot.transform.position;
            }
        }

        protected void NewChaseWaypoint(Vector3 targetPosition)
        {
            _waypointPosition = targetPosition;
            _stuckWaypointTime = 0f;
        }

        protected void NewChaseWaypoint(Vector3 targetPosition, float waypointDistance, float closeness = 1f)
        {
            // The target is flattened to the animal's height. The step is the gap minus closeness,
            // held at 0.01 or more and capped at waypointDistance; a player 3 away with closeness
            // 2.25 gives 0.75.
            targetPosition.y = transform.position.y;
            Vector3 direction = targetPosition - transform.position;
            float distance = Mathf.Min(Mathf.Clamp(direction.magnitude - closeness, 0.01f, float.PositiveInfinity), waypointDistance);
            _waypointPosition = transform.position + direction.normalized * distance;
            _stuckWaypointTime = 0f;
        }

        protected bool ValidateLandingSpot(HidingSpot hidingSpot)
        {
            var player = PlayerUtilities.FindClosestPlayer(hidingSpot.transform.position, 20f);
            return player.IsNullOrDestroyed();
        }

        protected void CheckBounds()
        {
            // Outside the allowed height band, the animal heads back to StartingPosition.
            if (transform.position.y < minExploreHeight || transform.position.y > maxExploreHeight)
            {
                _waypointPosition = StartingPosition;
            }
        }

        protected void CheckIfStuck()
        {
            _stuckWaypointTime += FixedTime.TimeStep(this);
            // Two separate checks: near-zero measured speed for 3 seconds, or the same waypoint
            // for 15 seconds.
            if (_controllerVelocity < 0.03f)
            {
                _velocityStuckTimer += FixedTime.TimeStep(this);
            }
            else
            {
                _velocityStuckTimer = 0f;
			}
			if (_velocityStuckTimer > 3f)
			{
				_velocityStuckTimer = 0f;
				// Turning around before the new 5-unit waypoint makes the new heading point away
				// from whatever blocked the animal.
				base.transform.Rotate(0f, 180f, 0f);
				NewExploreWaypoint(5f);
			}
			if (_stuckWaypointTime > 15f)
			{
				NewExploreWaypoint(5f);
			}
		}

		protected void SEARCH_FOR_PLAYER()
		{
			closestPlayer = PlayerUtilities.FindClosestPlayer(base.transform.position, float.PositiveInfinity);
			distanceToClosestPlayer = float.PositiveInfinity;
			if (!closestPlayer.IsNullOrDestroyed())
			{
				distanceToClosestPlayer = (base.transform.position - closestPlayer.transform.position).magnitude;
			}
		}

		protected bool CAN_SEE_PLAYER(IPlayer player)
		{
			float viewAngle = 100f;
			RaycastHit hit;
			Vector3 start = base.transform.position + base.transform.up * _avoidanceRayYOffset;
			// The 100-degree limit applies either side of forward. The line is drawn from slightly
			// below centre to the player's pivot, and any hit on the avoidance layers blocks
			// sight; the player must not be null.
			if (Vector3.Angle(player.transform.position - start, base.transform.forward) <= viewAngle && !Physics.Linecast(start, player.transform.position, out hit, this._avoidanceMask, QueryTriggerInteraction.Ignore))
			{
				return true;
			}
			return false;
		}

		protected void SteerAvoidance()
		{
			// A timer of zero means run now. After a run it restarts at 0.01 and accumulates until
			// it reaches AvoidanceCheckRate.
			if (avoidanceCheckRateTimer != 0f && avoidanceCheckRateTimer < AvoidanceCheckRate)
			{
				avoidanceCheckRateTimer += FixedTime.TimeStep(this);
				return;
			}
			avoidanceCheckRateTimer = 0.01f;
			RaycastHit hit;
			Vector3 forward = base.transform.forward;
			Vector3 rayOrigin = base.transform.position + base.transform.up * _avoidanceRayYOffset;
			Vector3 rayDirection = Quaternion.AngleAxis(0f, base.transform.up) * forward;
			Vector3 rayEnd = Vector3.zero;
			bool hitRight = false;
			bool hitLeft = false;
			bool hitFront = false;
			float steerFromRight = 0f;
			float steerFromLeft = 0f;
			float rayAngle = 25f;
			float maxSteer = 0.25f;
			// A positive angle about up turns the ray to the right. A hit there yields a negative
			// (leftward) steer from -0.25 at contact down to 0 at full ray length.
			rayDirection = Quaternion.AngleAxis(rayAngle, base.transform.up) * forward;
			rayEnd = rayOrigin + rayDirection * wideRayDistance;
			if (Physics.Raycast(rayOrigin, rayDirection, out hit, wideRayDistance, _avoidanceMask, QueryTriggerInteraction.Ignore)) {
				steerFromRight = Mathf.Lerp(-maxSteer, 0f, hit.distance / wideRayDistance);
				hitRight = true;
			}
			// A ray end leaving the height band counts as a hit, which keeps the animal from
			// walking off the band.
			if ((rayEnd.y < minExploreHeight && base.transform.position.y > minExploreHeight) || (rayEnd.y > maxExploreHeight && base.transform.position.y < maxExploreHeight))
			{
				steerFromRight = -maxSteer;
				hitRight = true;
			}
			rayDirection = Quaternion.AngleAxis(-rayAngle, base.transform.up) * forward;
			rayEnd = rayOrigin + rayDirection * wideRayDistance;
			if (Physics.Raycast(rayOrigin, rayDirection, out hit, wideRayDistance, _avoidanceMask, QueryTriggerInteraction.Ignore)) {
				steerFromLeft = Mathf.Lerp(maxSteer, 0f, hit.distance / wideRayDistance);
				hitLeft = true;
			}
			if ((rayEnd.y < minExploreHeight && this.transform.position.y > minExploreHeight) || (rayEnd.y > maxExploreHeight && base.transform.position.y < maxExploreHeight))
			{
				steerFromLeft = maxSteer;
				hitLeft = true;
			}
			// The straight-ahead ray only sets a steer when neither side did, steering left by up
			// to 1 the closer the obstacle is.
			rayDirection = Quaternion.AngleAxis(0f, base.transform.up) * forward;
			rayEnd = rayOrigin + rayDirection * longRayDistance;
			if (Physics.Raycast(rayOrigin, rayDirection, out hit, longRayDistance, _avoidanceMask, QueryTriggerInteraction.Ignore) || (rayEnd.y > maxExploreHeight && transform.position.y < maxExploreHeight))
			{
				if (steerFromLeft == 0f && steerFromRight == 0f)
				{
					steerFromRight = Mathf.Lerp(-1f, 0f, hit.distance / longRayDistance);
				}
				hitFront = true;
			}
			// Probes down 3 units from a point wideRayDistance ahead; no ground, or ground below
			// minExploreHeight, is treated as a drop.
			Vector3 origin = rayOrigin + transform.forward * wideRayDistance;
			rayDirection = -transform.up;
			float maxDistance = 3f;
			bool noGround = true;
			if (Physics.Raycast(origin, rayDirection, out hit, maxDistance, _groundNormalMask, QueryTriggerInteraction.Ignore) && hit.point.y > minExploreHeight)
			{
				noGround = false;
			}
			if (hitRight || hitLeft || hitFront || noGround)
			{
				if (hitRight && hitLeft)
				{
					// Blocked on both sides, it turns fully toward the side where the waypoint
					// lies; a positive local x means the waypoint is to the right.
					if (base.transform.InverseTransformPoint(_waypointPosition).x > 0f)
					{
						steerFromRight = 0f;
						steerFromLeft = 1f;
					}
					else
					{
						steerFromRight = 1f;
						steerFromLeft = 0f;
					}
				}
				// A drop ahead overrides the sides and always steers fully right.
				if (noGround)
				{
					steerFromRight = 1f;
					steerFromLeft = 0f;
				}
				float steer = steerFromRight + steerFromLeft;
				int steerDistance = 2;
				Vector3 forwardOffset = forward * (float)steerDistance;
				Vector3 sideOffset = transform.right * (float)steerDistance * steer;
				// The new waypoint is 2 units ahead plus 2 times steer sideways; steer -0.25 puts
				// it 0.5 to the left.
				_waypointPosition = transform.position + forwardOffset + sideOffset;
			}
			// This is 0 for a zero or negative left steer and 200 times it otherwise, so any left
			// steer above 0.0025 clamps the target to 0.5.
			float brakeAmount = (Mathf.Abs(steerFromLeft) + steerFromLeft) * 100f;
			float targetBreaking = 1f - Mathf.Clamp(brakeAmount, 0f, 0.5f);
			breakingMultiplier = Mathf.Lerp(breakingMultiplier, targetBreaking, FixedTime.TimeStep(this) * (1f + _currentSpeed));
		}

		public void ReplicatedChangeState(LandAnimalState NewState)
		{
			// Only the server posts the change; every caller also applies it locally.
			if (MPExtensions.IsServer(Game.Mode))
			{
				new ReplicateState {
					newState = NewState,
					stateMachine = this
				}.Post();
			}
			CurrentState = NewState;
		}

        public void ReplicatedPlayAnimation(byte animationId)
        {
            // Only the owning entity broadcasts, but the animation always plays locally.
            if (base.entity.IsOwner)
            {
				new ReplicateAnimation {
					AnimationId = animationId,
					StateMachine = this
				}.Post();
            }
            PlayAnimation(animationId);
        }

        public class ReplicateState : MultiplayerMessage
        {
            [Replicate] public LandAnimal stateMachine;
            /// <summary>
            /// Not marked for replication; it is written and read by hand as one byte after the
            /// base fields, so state values must fit in a byte.
            /// </summary>
            public LandAnimalState newState;

            public override void OnPeer()
            {
                if (stateMachine)
                {
                    stateMachine.CurrentState = newState;
                }
            }

            public override void Read(UdpPacket packet)
            {
                base.Read(packet);
                newState = (LandAnimalState)packet.ReadByte();
            }

            public override void Write(UdpPacket packet)
            {
                base.Write(packet);
                packet.WriteByte((byte)newState);
            }
        }

        public class ReplicateAnimation : MultiplayerMessage
        {
            [Replicate] public byte AnimationId;
			[Replicate] public LandAnimal StateMachine;

            public override void OnPeer()
            {
                if (StateMachine)
                {
                    StateMachine.PlayAnimation(AnimationId);
                }
            }
        }
    }
}
