/*
 * Runs a hog that idles, wanders, chases and bites nearby players, and flees when a player is out
 * of its reach or it is hurt. The state methods only choose a waypoint, set whether it may move
 * and pick a target speed. FixedTick then eases the real speed toward that target and pushes the
 * rigidbody toward the waypoint, and it does this only where the game mode is not a client.
 * Replicas only derive their speed for the animator. In an attack the master decides whether it
 * lands and whether it pushes, then posts ReplicateAttackPlayer so that peers replay the same
 * outcome.
 */
using System;
using System.Collections;
using UnityEngine;
using Prinelix.Utilities;
using Renmelia;

namespace Prinelix
{
	public class Hog : LandAnimal
	{
        private const byte ANIMATION_TAKEDAMAGE = 0;

        private const float _exploreRange = 20f;

		/// <summary>
		/// Bite range, compared against distanceToClosestPlayer in Chase_Update and Attempt_Attack,
		/// and widened by 0.5 when the master checks a hit.
		/// </summary>
		private const float _distance_Attack = 2.5f;

		private const float _distance_Chase = 20f;

		/// <summary>
		/// Damage per successful bite, chosen from the two serialized values below when Awake runs.
		/// </summary>
		private float _attackDamage;

		[SerializeField]
		private float _normalAttackDamage = 75f;

		[SerializeField]
		private float _hardAttackDamage = 90f;

		private const float walkSpeed = 0.5f;

		private const float fleeSpeed = 5.1f;

		private const float chaseSpeed = 5f;

		private bool _canMove;

		private float _idleTimeMax;

		private float _idleTime;

		private float _fleeTime;

		private float _chaseTime;

		private float _outOfReachTime;

		private float _cantSeePlayerTime;

		/// <summary>
		/// Seconds since the last bite, counting upward; a bite is allowed once this exceeds
		/// _attackCooldownSeconds.
		/// </summary>
		private float _lastAttackTime;

		private bool _canAttack = true;

		private float _attackCooldownSeconds = 1.5f;

		/// <summary>
		/// True for three seconds after a stun starts, so that further hits in that window neither
		/// replay the hurt animation nor restart the stun.
		/// </summary>
		private bool _stunned;

		/// <summary>
		/// Cycles 0, 1, 0, 1 and feeds the animator's AttackStyle parameter.
		/// </summary>
		private int attackAnimationStyle;

		private void Awake()
		{
			// Setup must run before the mass is set and before any movement, because it fills the
			// hiding-spot controller and the avoidance ray length that later code reads.
			Setup();
            SetDifficultyParams();
            _rigidbody.mass = 1f;
        }

        private void SetDifficultyParams()
        {
            _attackDamage = _normalAttackDamage;

            if (PlayerUtilities.GetServerGameDifficulty() == EGameDifficultyMode.Hard)
            {
                _attackDamage = _hardAttackDamage;
            }

            if (PlayerUtilities.GetServerWildlifeMode() == EGameWildlifeMode.Passive)
            {
                // In passive wildlife mode the hog never chases or bites, because both
                // Check_Chase_Player and Attempt_Attack return early when this is false.
                _canAttack = false;
            }
        }

        public override void FixedTick()
		{
			if (_rigidbody.useGravity)
			{
				// On the first tick Unity's own gravity is switched off and tilting about X and Z
				// is frozen; gravity is then added by hand each tick further down.
				_rigidbody.constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ;
				_rigidbody.useGravity = false;
			}
			if (MPExtensions.IsClient(Game.Mode))
			{
				return;
			}
			// Eases the speed toward the state's target at a rate of twice the step; with a 0.02
			// step, 0 moves toward 5 by 4% of the gap, reaching 0.2.
			_currentSpeed = Mathf.Lerp(_currentSpeed, _adjustedSpeed, FixedTime.TimeStep(this) * 2f);
			if (_canMove)
			{
				// Flattening the waypoint to the hog's own height keeps the steering direction
				// horizontal.
				_waypointPosition = new Vector3(_waypointPosition.x, base.transform.position.y, _waypointPosition.z);
				CheckBounds();
				SteerAvoidance();
				MatchGroundNormal();
				Vector3 direction = _waypointPosition - base.transform.position;
				direction.Normalize();
				// PingPong runs from 0 to 2, so sway swings between -1 and 1, and it swings faster
				// at higher speed. The sideways offset is at most 1.5 times the step.
				float sway = Mathf.PingPong(Time.time * (_currentSpeed * 0.5f), 2f) - 1f;
				Vector3 swayOffset = base.transform.right * sway * 1.5f * FixedTime.TimeStep(this);
				Vector3 desiredVelocity = direction * _currentSpeed + swayOffset;
				desiredVelocity.y = 0f;
				// Only the horizontal gap to the desired velocity is applied as a velocity change,
				// so the hog reaches that horizontal velocity at once and the manual gravity alone
				// shapes vertical motion.
				Vector3 velocityChange = desiredVelocity - _rigidbody.velocity;
				velocityChange.y = 0f;
				_rigidbody.AddForce(velocityChange, ForceMode.VelocityChange);
			}
			_rigidbody.AddForce(Physics.gravity, ForceMode.Force);
			_controllerVelocity = CalculateTrueVelocity();
			// The counter stops at the cooldown plus one second (2.5), which is already enough to
			// allow a bite.
			if (_lastAttackTime < _attackCooldownSeconds + 1f)
			{
				_lastAttackTime += FixedTime.TimeStep(this);
			}
			Animation_Move();
		}

		protected override void ReplicantUpdate()
		{
			if (LevelLoader.IsLoading())
			{
				return;
			}
			_controllerVelocity = CalculateTrueVelocity();
			Animation_Move();
		}

		private IEnumerator Idle_EnterState()
		{
			_canMove = false;
			_idleTime = 0f;
			// The integer Random.Range excludes its upper bound, so the idle time is between 15
			// and 59 seconds.
			_idleTimeMax = (float)UnityEngine.Random.Range(15, 60);
			// A waypoint one unit straight ahead lets MatchGroundNormal keep the current heading
			// while standing.
			_waypointPosition = transform.position + transform.forward;
			MatchGroundNormal();
			yield break;
		}

		private void Idle_Update()
		{
			_idleTime += FixedTime.TimeStep(this);
			// Reaching the idle timeout takes priority over spotting a player.
			if (_idleTime > _idleTimeMax)
			{
				ReplicatedChangeState(LandAnimalState.Explore);
			}
			else if (Check_Chase_Player() && CAN_SEE_PLAYER(closestPlayer))
			{
				ReplicatedChangeState(LandAnimalState.Chase);
			}
			else
			{
				SEARCH_FOR_PLAYER();
			}
		}

		private IEnumerator Explore_EnterState()
		{
			NewExploreWaypoint(20f);
			_canMove = true;
			_adjustedSpeed = 0.5f;
			_stuckWaypointTime = 0f;
			yield break;
		}

		private void Explore_Update()
		{
			if (Check_Chase_Player() && CAN_SEE_PLAYER(closestPlayer))
			{
				ReplicatedChangeState(LandAnimalState.Chase);
			}
			else
			{
				if (CheckWaypointDist())
				{
					// On arrival, one time in four it picks a fresh waypoint and returns at once.
					// Otherwise it goes idle, but the stuck check and player search still run in
					// this same tick.
					if (UnityEngine.Random.value < 0.25f)
					{
						NewExploreWaypoint(20f);
						return;
					}
					ReplicatedChangeState(LandAnimalState.Idle);
				}
				CheckIfStuck();
				SEARCH_FOR_PLAYER();
			}
		}

		/// <summary>
		/// Uses closestPlayer and its distance from the last SEARCH_FOR_PLAYER. Calling
		/// CheckPlayerOutOfReach also moves the out-of-reach timer, so the result is true only when
		/// the player is currently reachable and within 20 units.
		/// </summary>
		private bool Check_Chase_Player()
		{
			if (!_canAttack)
			{
				return false;
			}
			if (!closestPlayer.IsNullOrDestroyed() && distanceToClosestPlayer < 20f)
			{
				CheckPlayerOutOfReach(closestPlayer);
				if (_outOfReachTime == 0f)
				{
					return true;
				}
			}
			return false;
		}

		private IEnumerator Chase_EnterState()
		{
			if (closestPlayer.IsNullOrDestroyed())
			{
				ReplicatedChangeState(LandAnimalState.Idle);
				yield break;
			}
			_canMove = true;
			_adjustedSpeed = 5f;
			_stuckWaypointTime = 0f;
			_chaseTime = 0f;
			_cantSeePlayerTime = 0f;
			// Steps at most 4 units toward the player and stops 1.875 short of it; a player 10
			// units away gives min(10 - 1.875, 4) = 4.
			NewChaseWaypoint(closestPlayer.transform.position, 4f, 1.875f);
			yield break;
		}

		private void Chase_Update()
		{
			_chaseTime += FixedTime.TimeStep(this);
			// Gives up after 120 seconds of chasing, or when the player is more than 40 units
			// away.
			if (closestPlayer.IsNullOrDestroyed() || _chaseTime > 120f || distanceToClosestPlayer > 40f)
			{
				ReplicatedChangeState(LandAnimalState.Explore);
				return;
			}
			CheckPlayerOutOfReach(closestPlayer);
			// Once the player has been unreachable for more than 5 seconds, the hog wanders off if
			// the player is far, and flees if the player is within 20 units.
			if (_outOfReachTime > 5f)
			{
				if (distanceToClosestPlayer > 20f)
				{
					ReplicatedChangeState(LandAnimalState.Explore);
				}
				else
				{
					ReplicatedChangeState(LandAnimalState.Flee);
				}
				return;
			}
			if (!CAN_SEE_PLAYER(closestPlayer))
			{
				_cantSeePlayerTime += FixedTime.TimeStep(this);
				if (_cantSeePlayerTime > 5f)
				{
					ReplicatedChangeState(LandAnimalState.Explore);
					_cantSeePlayerTime = 0f;
					return;
				}
			}
			else
			{
				_cantSeePlayerTime = 0f;
			}
			// Inside bite range it stops moving and turns to face the player, so that
			// Attempt_Attack below can bite.
			if (distanceToClosestPlayer < _distance_Attack)
			{
				_canMove = false;
				MatchGroundNormal();
				_waypointPosition = closestPlayer.transform.position;
			}
			else
			{
				_canMove = true;
				if (CheckWaypointDist(0.75f))
				{
					// Renews the waypoint each time it is reached, now stopping 2.25 short of the
					// player.
					NewChaseWaypoint(closestPlayer.transform.position, 4f, 2.25f);
				}
				CheckIfStuck();
			}
			SEARCH_FOR_PLAYER();
			Attempt_Attack();
		}

		private IEnumerator Flee_EnterState()
		{
			NewAvoidWaypoint(4f, 0f);
			_canMove = true;
			_fleeTime = 0f;
			_adjustedSpeed = 5.1f;
			_stuckWaypointTime = 0f;
			yield break;
		}

		private void Flee_Update()
		{
			if (CheckWaypointDist(0.75f))
			{
				NewAvoidWaypoint(4f, 0f);
			}
			_fleeTime += FixedTime.TimeStep(this);
			if (closestPlayer.IsNullOrDestroyed())
			{
				ReplicatedChangeState(LandAnimalState.Explore);
			}
			else if ((distanceToClosestPlayer > 20f && _fleeTime > 10f) || _fleeTime > 25f)
			{
				ReplicatedChangeState(LandAnimalState.Explore);
			}
			else if (Check_Chase_Player() && CAN_SEE_PLAYER(closestPlayer))
			{
				ReplicatedChangeState(LandAnimalState.Chase);
			}
			else
			{
				CheckIfStuck();
				SEARCH_FOR_PLAYER();
				// A hog that is fleeing can still bite a player who comes within range.
				Attempt_Attack();
			}
		}

		private void Attempt_Attack()
		{
			if (!_canAttack)
			{
				return;
			}
			SEARCH_FOR_PLAYER();
			if (closestPlayer.IsNullOrDestroyed())
			{
				return;
			}
			// The cooldown is reset only when the bite actually goes out, so a blocked attempt can
			// be retried on the next tick.
			if (distanceToClosestPlayer < _distance_Attack && _lastAttackTime > _attackCooldownSeconds)
			{
				// Aims at a point 0.17 below the player's camera; any hit on the avoidance layers
				// along that line cancels the bite.
				Vector3 toPlayerHead = closestPlayer.PlayerCamera.transform.position + -Vector3.up * 0.17f - transform.position;
				RaycastHit hit;
				if (!Physics.Raycast(base.transform.position, toPlayerHead, out hit, toPlayerHead.magnitude, _avoidanceMask, QueryTriggerInteraction.Ignore)) {
					ReplicatedAttack_Player(this.closestPlayer);
					this._lastAttackTime = 0f;
				}
			}
		}

		private void ReplicatedAttack_Player(IPlayer player, bool correctDistance = false, bool pushPlayer = false)
		{
			// Raises Attacked on every machine that runs this, including peers that receive the
			// replicated message.
			OnAttacked();
			if (MPExtensions.IsMaster(Game.Mode))
			{
				// The master overrides the arguments. A hit needs a squared distance under (2.5 +
				// 0.5)² = 9, and a push is a coin flip. Peers receive these same values through
				// ReplicateAttackPlayer.
				correctDistance = (player.transform.position - transform.position).sqrMagnitude < PrinelixMath.Sqr(_distance_Attack + 0.5f);
				pushPlayer = UnityEngine.Random.value < 0.5f;
				new ReplicateAttackPlayer {
					Player = player,
					Animal = this,
					CorrectDistance = correctDistance,
					PushPlayer = pushPlayer
				}.Post();
			}
			if (correctDistance)
			{
				player.Statistics.ApplyDamage(_attackDamage, transform.position, "Hog");
				if (pushPlayer)
				{
					Animation_JumpAttack();
					Vector3 position = transform.position;
					Vector3 pushDirection = player.transform.position - position;
					// The push runs along the raw offset to the player, which is not normalised,
					// so a farther player is pushed harder, and it adds 2.5 upward.
					player.Movement.AddVelocity(pushDirection + Vector3.up * _distance_Attack, 4f);
				}
				else
				{
					Animation_Attack();
				}
			}
		}

		private IEnumerator Dying_EnterState()
		{
			_movementCollider.enabled = false;
			enabled = false;
			yield break;
		}

		public void TakeDamage()
		{
			if (!_stunned)
			{
				ReplicatedPlayAnimation(ANIMATION_TAKEDAMAGE);
				StartCoroutine(TakeDamageStun());
			}
			SEARCH_FOR_PLAYER();
			// Hurt while the player is unreachable or unseen, it flees; with no player, it
			// explores; otherwise it chases if Check_Chase_Player allows and flees if not.
			if (_outOfReachTime > 1f)
			{
				ReplicatedChangeState(LandAnimalState.Flee);
			}
			else if (closestPlayer.IsNullOrDestroyed())
			{
				ReplicatedChangeState(LandAnimalState.Explore);
			}
			else if (!CAN_SEE_PLAYER(closestPlayer))
			{
				ReplicatedChangeState(LandAnimalState.Flee);
			}
			else if (Check_Chase_Player())
			{
				ReplicatedChangeState(LandAnimalState.Chase);
			}
			else
			{
				ReplicatedChangeState(LandAnimalState.Flee);
			}
		}

		private IEnumerator TakeDamageStun()
		{
			_stunned = true;
			float originalCurrentSpeed = _currentSpeed;
			float originalAdjustedSpeed = _adjustedSpeed;
			_currentSpeed = 0f;
			_adjustedSpeed = 0f;
			yield return new WaitForSeconds(1f);
			// After one second each speed is put back only if the saved value is higher, so a
			// larger speed set by a state change during the stun is kept.
			if (originalCurrentSpeed > _currentSpeed)
			{
				_currentSpeed = originalCurrentSpeed;
			}
			if (originalAdjustedSpeed > _adjustedSpeed)
			{
				_adjustedSpeed = originalAdjustedSpeed;
			}
			yield return new WaitForSeconds(2f);
			_stunned = false;
			yield break;
		}

		/// <summary>
		/// Each call adds one time step while any condition holds and resets to zero otherwise, so
		/// two calls in one tick count twice.
		/// </summary>
		private void CheckPlayerOutOfReach(IPlayer player)
		{
			bool outOfReach = false;
			if (player.Movement.ClimbingLadder)
			{
				outOfReach = true;
			}
			if (player.transform.position.y - base.transform.position.y > 3f)
			{
				outOfReach = true;
			}
			if (player.transform.position.y < minExploreHeight)
			{
				outOfReach = true;
			}
			if (player.Movement.CheckVehicle())
			{
				outOfReach = true;
			}
			if (player.Movement.InWater)
			{
				outOfReach = true;
			}
			// Near the hog, even a smaller rise of 1.5 units counts as out of reach.
			if (distanceToClosestPlayer < 5f && player.transform.position.y - base.transform.position.y > 1.5f)
			{
				outOfReach = true;
			}
			if (outOfReach)
			{
				_outOfReachTime += FixedTime.TimeStep(this);
			}
			else
			{
				_outOfReachTime = 0f;
			}
		}

        private void Animation_TakeDamage()
        {
            if (_animator == null)
            {
                return;
            }
            _animator.SetTrigger("TakeDamage");
        }
        private void Animation_Die()
        {
            if (_animator == null)
            {
                return;
            }
            _animator.CrossFade("Die", 0.2f);
        }

        private void Animation_Attack()
		{
			if (_animator == null)
			{
				return;
			}
			// Resets before use and increments after it, so successive bites send 0, 1, 0, 1.
			if (this.attackAnimationStyle > 1)
			{
				this.attackAnimationStyle = 0;
			}
            _animator.SetFloat("AttackStyle", (float)attackAnimationStyle);
            this.attackAnimationStyle++;
			_animator.Play("Attack");
		}

		private void Animation_JumpAttack()
		{
			if (_animator == null)
			{
				return;
			}
            _animator.Play("JumpAttack");
		}

		private void Animation_Move()
		{
			if (_animator == null)
			{
				return;
			}
			// Any true speed of 1 or more shows as full speed.
			_animator.SetFloat("Speed", Mathf.Clamp01(_controllerVelocity));
		}

        protected override void PlayAnimation(byte animationId)
        {
            // Only the take-damage id plays anything; other ids are ignored.
            switch (animationId)
            {
                case ANIMATION_TAKEDAMAGE:
                    Animation_TakeDamage();
                    break;
                default:
                    break;
            }
        }

        public class ReplicateAttackPlayer : MultiplayerMessage
        {
            [Replicate] public LandAnimal Animal;
            [Replicate] public IPlayer Player;
            [Replicate] public bool CorrectDistance;
            [Replicate] public bool PushPlayer;

            public override void OnPeer()
            {
                // A direct cast, so an Animal that is not a Hog throws here instead of yielding
                // null.
                var hog = (Hog) Animal;
                if (hog != null && Player != null)
                    hog.ReplicatedAttack_Player(Player, CorrectDistance, PushPlayer);
            }
        }
    }
}
