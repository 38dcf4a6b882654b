/*
 * A boar that drives a LandAnimal state machine through Idle, Explore, Flee and Chase, each with
 * an _EnterState coroutine and an _Update method. On non-client peers, FixedTick pushes the
 * rigidbody toward _waypointPosition with a small sideways sway, while ReplicantUpdate on clients
 * only refreshes the movement animation. A bite is applied locally and, on the master, also posted
 * as a ReplicateAttack_Bite message so peers run the same bite. _lastAttackTime is shared between
 * FixedTick, which counts it up, and Attack_Bite, which resets it, and it gates the Flee-to-Chase
 * switch.
 */
using UnityEngine;
using Prinelix.Utilities;
using Renmelia;

namespace Prinelix
{
    public class Boar : LandAnimal
    {
        /// <summary>
        /// Damage per bite; SetDifficultyParams picks this one or the hard value once in Awake.
        /// </summary>
        [SerializeField] private float _normalAttackDamage = 75;
        [SerializeField] private float _hardAttackDamage = 90;

        private const float _exploreRange = 15;

        private const float _distance_Attack = 2.5f;
        private const float _distance_AttackChase = 4;
        private const float _distance_AvoidPlayer = 12;
        private const float _distance_FleePlayer = 6;

        private float _attackDamage;
        /// <summary>
        /// Seconds that must pass after a bite before Flee_Update may turn into a chase.
        /// </summary>
        private float _attackCooldownSeconds = 5;

        private const float walkSpeed = 0.5f;
        private const float avoidSpeed = 2;
        private const float fleeSpeed = 5f;

        /// <summary>
        /// Gates the steering force in FixedTick; Idle clears it so the boar stands still while
        /// gravity and animation keep running.
        /// </summary>
        public bool _canMove;

        private float _idleTime;
        private float _idleTimeToWait;
        
        private float _lastAttackTime;
        private float _fleeTime;
        private float _chaseTimer;

        private void Awake()
        {
            // Setup runs before the difficulty read and the mass change, which then override
            // whatever it configured.
            Setup();
            SetDifficultyParams();
            _rigidbody.mass = 1f;
        }

        private void SetDifficultyParams()
        {
            _attackDamage = _normalAttackDamage;

            // On Hard the bite goes from 75 to 90 with the default serialized values.
            if (PlayerUtilities.GetServerGameDifficulty() == EGameDifficultyMode.Hard)
                _attackDamage = _hardAttackDamage;
        }

        public override void FixedTick()
        {
            // On the first fixed tick, built-in gravity is turned off and rotation frozen; gravity
            // is then added by hand below, so it applies only on non-client peers.
            if (_rigidbody.useGravity)
            {
                _rigidbody.constraints = RigidbodyConstraints.FreezeRotation;
                _rigidbody.useGravity = false;
            }

            if (!Game.Mode.IsClient())
            {
                // Eases the current speed toward the state's target speed scaled by
                // breakingMultiplier, closing about twice the timestep's fraction of the gap each
                // tick.
                _currentSpeed = Mathf.Lerp(_currentSpeed, _adjustedSpeed * breakingMultiplier, FixedTime.TimeStep(this) * 2f);

                if (_canMove)
                {
                    // The waypoint is flattened to the boar's own height so the steering direction
                    // stays horizontal.
                    _waypointPosition = new Vector3(_waypointPosition.x, transform.position.y, _waypointPosition.z);

                    CheckBounds();
                    SteerAvoidance();
                    MatchGroundNormal();
                    
                    Vector3 direction = _waypointPosition - transform.position;
                    direction.Normalize();
                    // PingPong over [0,2] minus 1 gives a sway factor in [-1,1]; for example, a
                    // PingPong input of 0.5 gives t = -0.5, a slight push to the left.
                    float t = Mathf.PingPong(Time.time * (_currentSpeed * 0.5f), 2.0f) - 1.0f;
                    Vector3 velocity = transform.right * t * 1.5f * FixedTime.TimeStep(this);
                    velocity = direction * _currentSpeed + velocity;
                    velocity.y = 0;

                    // Only the horizontal gap to the target velocity is applied as a
                    // VelocityChange, so vertical motion from the manual gravity is left alone.
                    var _differenceVelocity = velocity - _rigidbody.velocity;
                    _differenceVelocity.y = 0;

                    _rigidbody.AddForce(_differenceVelocity, ForceMode.VelocityChange);
                }

                _controllerVelocity = CalculateTrueVelocity();
                _rigidbody.AddForce(Physics.gravity, ForceMode.Force);

                // Counting stops just past the cooldown (6 s with the default of 5), which is
                // enough for the > 5 check in Flee_Update.
                if (_lastAttackTime < _attackCooldownSeconds + 1)
                    _lastAttackTime += FixedTime.TimeStep(this);

                Animation_Move();
            }
        }
        
        /// <summary>
        /// Clients do not simulate movement; they only derive speed from the replicated motion to
        /// drive the animator.
        /// </summary>
        protected override void ReplicantUpdate()
        {
            if (global::LevelLoader.IsLoading())
                return;

            _controllerVelocity = CalculateTrueVelocity();
            Animation_Move();
        }

        private System.Collections.IEnumerator Idle_EnterState()
        {
            _canMove = false;
            _idleTime = 0;
            // The integer overload gives a whole number of seconds from 5 to 24, because its
            // maximum is exclusive.
            _idleTimeToWait = UnityEngine.Random.Range(5, 25);
            // A waypoint one unit ahead keeps a valid facing while standing.
            _waypointPosition = transform.position + transform.forward;
            
            Animation_Idle();
            MatchGroundNormal();
            yield break;
        }

        private void Idle_Update()
        {
			_idleTime += FixedTime.TimeStep(this);
			if (_idleTime > _idleTimeToWait)
			{
			    ReplicatedChangeState(LandAnimalState.Explore);
			    return;
			}

			// A player inside the avoid range (12) wakes the boar into Explore, where the
			// avoid-and-flee logic lives.
			if (!closestPlayer.IsNullOrDestroyed() && distanceToClosestPlayer < _distance_AvoidPlayer)
			{
				ReplicatedChangeState(LandAnimalState.Explore);
			}

			SEARCH_FOR_PLAYER();
		}

        private System.Collections.IEnumerator Explore_EnterState()
        {
            NewExploreWaypoint(_exploreRange);
            _canMove = true;
            _adjustedSpeed = walkSpeed;
            _stuckWaypointTime = 0;
            yield break;
        }

        private void Explore_Update()
        {
            _adjustedSpeed = walkSpeed;
            // Within 12 units the boar walks at avoid speed and picks avoid waypoints; within 6 it
            // switches to Flee.
            if (!closestPlayer.IsNullOrDestroyed() && distanceToClosestPlayer < _distance_AvoidPlayer)
            {
                _adjustedSpeed = avoidSpeed;
                if (CheckWaypointDist())
                    NewAvoidWaypoint(4, 4);

                if(distanceToClosestPlayer < _distance_FleePlayer)
                {
                    ReplicatedChangeState(LandAnimalState.Flee);
                    return;
                }
            }

            // Only with no player near and the waypoint reached: 25% of the time it wanders on,
            // otherwise it rests.
            if (distanceToClosestPlayer > _distance_AvoidPlayer && CheckWaypointDist())
            {
                if (Random.value < 0.25)
                {
                    NewExploreWaypoint(_exploreRange);
                    return;
                }

                ReplicatedChangeState(LandAnimalState.Idle);
            }
            
			CheckIfStuck();
			SEARCH_FOR_PLAYER();
		}

		private System.Collections.IEnumerator Chase_EnterState()
		{
			// Chase needs a live target; without one it falls back to Explore.
			if (closestPlayer.IsNullOrDestroyed())
			{
				ReplicatedChangeState(LandAnimalState.Explore);
				yield break;
			}
			NewChaseWaypoint(closestPlayer.transform.position);
			_canMove = true;
			// Chasing uses the same top speed (5) as fleeing.
			_adjustedSpeed = fleeSpeed;
			_stuckWaypointTime = 0;
			_chaseTimer = 0;
			yield break;
		}

		private void Chase_Update()
		{
			_chaseTimer += FixedTime.TimeStep(this);

			// A chase is abandoned after 30 seconds even if the player is still near.
			if (_chaseTimer > 30f)
			{
				ReplicatedChangeState(LandAnimalState.Explore);
				return;
			}

			if (closestPlayer.IsNullOrDestroyed())
			{
				ReplicatedChangeState(LandAnimalState.Explore);
				return;
			}
			// Within 2.5 units the boar bites once and immediately flees, so each chase ends with
			// at most one bite.
			if (distanceToClosestPlayer < _distance_Attack)
			{
                ReplicatedAttack_Bite(closestPlayer);
				ReplicatedChangeState(LandAnimalState.Flee);
				return;
			}
			if (CheckWaypointDist())
				NewChaseWaypoint(closestPlayer.transform.position);

			CheckIfStuck();
			SEARCH_FOR_PLAYER();
		}

		private System.Collections.IEnumerator Flee_EnterState()
		{
			NewAvoidWaypoint(4, 4);
			_canMove = true;
			_fleeTime = 0;
			_adjustedSpeed = fleeSpeed;
			_stuckWaypointTime = 0;
			yield break;
		}

		private void Flee_Update()
		{
			if (CheckWaypointDist())
				NewAvoidWaypoint(4, 4);

			_fleeTime += FixedTime.TimeStep(this);

			if (closestPlayer.IsNullOrDestroyed())
			{
				ReplicatedChangeState(LandAnimalState.Explore);
				return;
			}
			// Flight ends once the player is over 20 units away after at least 10 s, or after 30 s
			// in any case.
			if ((distanceToClosestPlayer > 20 && _fleeTime > 10) || _fleeTime > 30)
			{
				ReplicatedChangeState(LandAnimalState.Explore);
				return;
			}
			// A player who catches up within the attack chase distance is turned on and bitten, once the last bite's
			// cooldown has passed.
			if (distanceToClosestPlayer < _distance_AttackChase && _lastAttackTime > _attackCooldownSeconds)
			{
				ReplicatedChangeState(LandAnimalState.Chase);
				return;
			}

			CheckIfStuck();
			SEARCH_FOR_PLAYER();
		}

		/// <summary>
		/// Runs on the caller and, through the replicated message, on every other peer; it resets
		/// the cooldown timer and applies bleeding plus difficulty-based damage.
		/// </summary>
		private void Attack_Bite(IPlayer player)
		{
            transform.LookAt(player.transform.position);
            // The explicit LookRotation replaces the LookAt result, so both give the same full
            // facing toward the player, including pitch.
            transform.rotation = Quaternion.LookRotation(player.transform.position - transform.position);

            _lastAttackTime = 0;
            OnAttacked();
            Animation_Attack();

            player.Statistics.ApplyStatusEffect(StatusEffect.BLEEDING, false);
            player.Statistics.ApplyDamage(_attackDamage, transform.position, "Boar");
        }

        public void ReplicatedAttack_Bite(IPlayer player)
		{
            // Only the master broadcasts; every caller, master or not, then applies the bite
            // locally.
            if (Game.Mode.IsMaster())
            {
                new ReplicateAttack_Bite()
                {
                    player = player,
                    animal = this
                }.Post();
            }

            Attack_Bite(player);
        }

        public class ReplicateAttack_Bite : MultiplayerMessage
        {
            [Replicate] public LandAnimal animal;
            [Replicate] public IPlayer player;

            public override void OnPeer()
            {
                // The replicated LandAnimal is cast back to Boar, and the bite is skipped if
                // either side did not resolve.
                var boar = (Boar)animal;
                if (boar != null && player != null)
                    boar.Attack_Bite(player);
            }
        }

        public void TakeDamage()
        {
            // Sets the state directly instead of using ReplicatedChangeState as the state handlers
            // do.
            CurrentState = LandAnimalState.Flee;
            Animation_TakeDamage();
        }

        private void Animation_TakeDamage()
        {
            if (_animator == null)
                return;

            _animator.SetTrigger("TakeDamage");
        }

        private void Animation_Idle()
        {
            if (_animator == null)
                return;

            // The integer Range returns 0 or 1, so one of two idle variants is chosen.
            _animator.SetFloat("IdleState", Mathf.Round(UnityEngine.Random.Range(0, 2)));
        }

        private void Animation_Attack()
		{
            if (_animator == null)
                return;

            _animator.Play("Attack");
        }

        private void Animation_Move()
        {
            if (_animator == null)
                return;

            // The animator's Speed comes from the measured velocity, not the target speed.
            _animator.SetFloat("Speed", _controllerVelocity);
        }
    }
}
