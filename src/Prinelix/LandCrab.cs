/*
 * Drives a crab through idle, explore and flee behaviour with per-state enter and update methods
 * named in the State_Event form that StateMachine looks up by reflection. Only the non-client side
 * steers: FixedTick eases speed toward a target, pushes the rigidbody horizontally toward the
 * current waypoint and adds gravity by hand, while clients only recompute velocity and animation
 * in ReplicantUpdate. State changes go through ReplicatedChangeState, and attacks go through
 * ReplicatedAttack, which on the server posts a ReplicateAttack message so peers run the same
 * Attack. Difficulty and wildlife mode are read once in Awake and fix the damage and whether the
 * crab may attack at all.
 */
using System;
using System.Collections;

using System.Collections.Generic;
using Prinelix.Utilities;
using Renmelia;
using UnityEngine;

namespace Prinelix
{
	public class LandCrab : LandAnimal
	{
		//=======================================================================

		[SerializeField]
		public Animation anim;

		/// <summary>
		/// Radius for new explore waypoints, and the player distance that wakes an idle crab or
		/// makes an exploring one start avoiding.
		/// </summary>
		private const float _exploreRange = 5.0f;

		private const float _distance_AvoidPlayer = 5.0f;

		/// <summary>
		/// Closer than this, explore switches to flee; flee returns to explore once the player is
		/// beyond it.
		/// </summary>
		private const float _distance_FleePlayer = 3.5f;

		/// <summary>
		/// Set in SetDifficultyParams from the normal or hard serialized value.
		/// </summary>
		private float _attackDamage;

		/// <summary>
		/// Cleared in passive wildlife mode, after which Flee_Update never calls ReplicatedAttack.
		/// </summary>
		private bool _canAttack = true;

		[SerializeField]
		private float _normalAttackDamage = 5.0f;

		[SerializeField]
		private float _hardAttackDamage = 6.0f;

		private const float walkSpeed = 0.6f;

		private const float avoidSpeed = 0.6f;

		private const float fleeSpeed = 1.1f;

		/// <summary>
		/// Gates all steering in FixedTick; idle clears it, and explore and flee set it.
		/// </summary>
		public bool _canMove;

		private float _currentIdleTime;

		/// <summary>
		/// Idle duration in seconds, drawn again on each idle entry.
		/// </summary>
		private float _idleTime;

		//=======================================================================

		private float _lastAttack;

		//=======================================================================

		private bool _dead;

		//=======================================================================

		void Awake()
		{
			Setup();
			Animation_Setup();
			// Server difficulty and wildlife mode are read only here, so later changes do not
			// reach an existing crab.
			SetDifficultyParams();
		}

		/// <summary>
		/// Starts from normal damage and switches to hard damage only in Hard difficulty; Passive
		/// wildlife disables attacking whatever the difficulty.
		/// </summary>
		private void SetDifficultyParams()
		{
			_attackDamage = _normalAttackDamage;

			if (PlayerUtilities.GetServerGameDifficulty() == EGameDifficultyMode.Hard)
			{
				_attackDamage = _hardAttackDamage;
			}

			if(PlayerUtilities.GetServerWildlifeMode() == EGameWildlifeMode.Passive)
			{
				_canAttack = false;
			}
		}

		public override void FixedTick()
		{
			// On the first tick with built-in gravity still on, rotation is frozen and built-in
			// gravity is turned off, because gravity is applied by the AddForce below on each
			// tick.
			if (_rigidbody.useGravity)
			{
				_rigidbody.constraints = RigidbodyConstraints.FreezeRotation;
				_rigidbody.useGravity = false;
			}

			// Clients stop here, so speed easing, steering and the manual gravity run only on the
			// non-client side.
			if (MPExtensions.IsClient(Game.Mode))
				return;

			// Eases speed toward the state's target by twice the tick step; e.g. with a 0.1 step,
			// going from 0 toward 1.1 gives 0.22 after one tick.
			_currentSpeed = Mathf.Lerp(_currentSpeed, _adjustedSpeed, FixedTime.TimeStep(this) * 2);

			if (_canMove)
			{

				// Levels the waypoint to the crab's own height so the normalized direction below
				// is purely horizontal and its full length goes into speed.
				_waypointPosition = new Vector3(_waypointPosition.x, transform.position.y, _waypointPosition.z);

				CheckBounds();

				SteerAvoidance();

				MatchGroundNormal();

				Vector3 dirNormal = _waypointPosition - transform.position;
				dirNormal.Normalize();
				Vector3 desiredVelocity = dirNormal * _currentSpeed;
				desiredVelocity.y = 0;
				// Steering is the horizontal difference between desired and current velocity;
				// applied as VelocityChange, it makes up that whole difference in one step and
				// leaves vertical motion to gravity.
				Vector3 steering = desiredVelocity - _rigidbody.velocity;
				steering.y = 0;

				_rigidbody.AddForce(steering, ForceMode.VelocityChange);
			}

			// Stands in for built-in gravity, which was switched off above, and runs whether or
			// not the crab is moving.
			_rigidbody.AddForce(Physics.gravity, ForceMode.Acceleration);


			// Animation reads the measured velocity, so the choice between walk and idle follows
			// actual motion rather than the target speed.
			_controllerVelocity = CalculateTrueVelocity();
			Animation_Move();
		}

		/// <summary>
		/// Client-side counterpart of FixedTick that does no physics, only velocity measurement and
		/// animation, and is skipped while a level loads.
		/// </summary>
		protected override void ReplicantUpdate()
		{
			if (LevelLoader.IsLoading())
			{
				return;
			}

			_controllerVelocity = CalculateTrueVelocity();
			Animation_Move();
		}

		//=======================================================================

		#region Idle
		//=======================================================================

		private IEnumerator Idle_EnterState()
		{
			_canMove = false;
			_currentIdleTime = 0;
			// The int overload of Random.Range excludes its maximum, so idle lasts a whole number
			// of seconds from 5 to 24.
			_idleTime = UnityEngine.Random.Range(5, 25);
			MatchGroundNormal();
			_waypointPosition = transform.position;
			yield break;
		}

		private void Idle_Update()
		{
			// The idle clock accumulates frame time (Time.deltaTime).
			_currentIdleTime += Time.deltaTime;

			if (_currentIdleTime > _idleTime)
			{
				ReplicatedChangeState(LandAnimalState.Explore);
				return;
			}

			// A nearby player cuts idling short; there is no return here, so SEARCH_FOR_PLAYER
			// still runs after the change is requested.
			if (closestPlayer.IsNotNullOrDestroyed() && distanceToClosestPlayer < _exploreRange)
			{
				ReplicatedChangeState(LandAnimalState.Explore);
			}

			SEARCH_FOR_PLAYER();
		}

		#endregion
		//=======================================================================
		#region Explore
		//=======================================================================

		IEnumerator Explore_EnterState()
		{
			// Picks a waypoint within explore range, resumes movement and resets
			// _stuckWaypointTime for the new route.
			NewExploreWaypoint(_exploreRange);
			_canMove = true;
			_adjustedSpeed = avoidSpeed;
			_stuckWaypointTime = 0;
			yield break;
		}

		void Explore_Update()
		{
			_adjustedSpeed = avoidSpeed;

			// Within explore range the crab re-routes away whenever it nears its waypoint, and
			// under 3.5 units it flees outright; e.g. at 4 units it re-routes, and at 3 it
			// switches to flee.
			if (closestPlayer.IsNotNullOrDestroyed() && distanceToClosestPlayer < _exploreRange)
			{
				_adjustedSpeed = walkSpeed;

				//Player got close whilst we were moving, go to a new location for safety
				if (CheckWaypointDist())
				{
					NewAvoidWaypoint(2f, 1f);
				}
				//Player is too close, feck this shit
				if (distanceToClosestPlayer < _distance_FleePlayer)
				{
					ReplicatedChangeState(LandAnimalState.Flee);
					return;
				}
			}

			//>=================== Player is out of range
			if (distanceToClosestPlayer > _exploreRange)
			{
				//We are close to our waypoint destination
				if (CheckWaypointDist())
				{
					//Keep exploring
					if (UnityEngine.Random.value < 0.25f)
					{
						// About one arrival in four picks a fresh waypoint; the rest drop to idle.
						NewExploreWaypoint(_exploreRange);
						return;
					}
					//Go somewhere and idle for a bit
					else
					{
						ReplicatedChangeState(LandAnimalState.Idle);
					}
				}
			}

			CheckIfStuck();

			SEARCH_FOR_PLAYER();
		}

		#endregion
		//=======================================================================
		#region Flee
		//=======================================================================

		IEnumerator Flee_EnterState()
		{
			NewAvoidWaypoint(2f, 1f);
			_canMove = true;
			// Starting the timer at 100 seconds lets the first attack happen as soon as the player
			// is within reach.
			_lastAttack = 100.0f;
			_adjustedSpeed = fleeSpeed;
			_stuckWaypointTime = 0;
			yield break;
		}

		void Flee_Update()
		{
			// Counts up from the last attack; Attack resets it to zero.
			_lastAttack += Time.deltaTime;

			if (CheckWaypointDist())
			{
				NewAvoidWaypoint(2f, 1f);
			}

			if (closestPlayer.IsNullOrDestroyed())
			{
				ReplicatedChangeState(LandAnimalState.Explore);
				return;
			}

			// Attacks only within 1 unit, at most once every 0.5 seconds, and never in passive
			// mode; the crab keeps fleeing while it attacks.
			if (distanceToClosestPlayer < 1.0f && _lastAttack > 0.5f && _canAttack)
			{
				ReplicatedAttack(closestPlayer);
			}

			// Returns to explore once the player is beyond 3.5 units; a missing player ends
			// fleeing earlier, above.
			if (distanceToClosestPlayer > _distance_FleePlayer)
			{
				ReplicatedChangeState(LandAnimalState.Explore);
			}

			CheckIfStuck();

			SEARCH_FOR_PLAYER();
		}

		#endregion
		//=======================================================================
		#region Attack
		//=======================================================================

		private void Attack(IPlayer player)
		{
			// Runs locally and, through ReplicateAttack, on receiving peers; it resets the attack
			// timer, applies damage tagged "Crab", plays the attack clip and calls OnAttacked.
			_lastAttack = 0.0f;

			player.Statistics.ApplyDamage(_attackDamage, transform.position, "Crab");

			Animation_Attack();
			OnAttacked();
		}

		private void ReplicatedAttack(IPlayer player)
		{
			// Only the server posts the message, but the local Attack follows in either case.
			if (MPExtensions.IsServer(Game.Mode))
			{
				new ReplicateAttack() { player = player, animal = this }.Post();
			}

			Attack(player);
		}

		/// <summary>
		/// After the base handling, OnKilledDisable loosens the body and stops the component.
		/// </summary>
		protected override void OnKilled()
		{
			base.OnKilled();
			OnKilledDisable();
		}

		/// <summary>
		/// Once the crab is dead, proximity entries no longer reach the base handler.
		/// </summary>
		protected override void OnEnteredPlayerProximity()
		{
			if (_dead == false)
			{
				base.OnEnteredPlayerProximity();
			}
		}

		public void OnKilledDisable()
		{
			// A mass of 1 and no constraints let the body tumble freely, disabling the component
			// stops its Update calls, and _dead blocks later proximity handling.
			_rigidbody.mass = 1;
			_rigidbody.constraints = RigidbodyConstraints.None;
			Animation_Die();
			enabled = false;
			_dead = true;
		}

		private IEnumerator Dying_EnterState()
		{
			// Performs the same shutdown as OnKilled, so either path leaves the crab disabled.
			OnKilledDisable();
			yield break;
		}

		#endregion
		//=======================================================================

		//=======================================================================
		//=======================================================================

		//DAMAGE / ANIMATIONS
		//=======================================================================

		public void TakeDamage()
		{
			Animation_TakeDamage();
		}

		//=======================================================================

		private void Animation_Setup()
		{
			if (anim == null) return;

			// Loop is the default for clips, and Death and Attack are then switched to play once.
			anim.wrapMode = WrapMode.Loop;

			// Playing Death at normalizedTime 1 and sampling once poses the model at the last
			// frame of Death during setup.
			anim["Death"].wrapMode = WrapMode.Once;
			anim["Death"].normalizedTime = 1.0f;
			anim.Play("Death");
			anim.Sample();

			anim["Attack"].wrapMode = WrapMode.Once;
			// Attack sits on layer 2, above the looping idle and walk clips, so it can play over
			// them.
			anim["Attack"].layer = 2;
	}

		private void Animation_TakeDamage()
		{
			if (anim == null) return;

			anim.CrossFade("Death");
		}

		private void Animation_Die()
		{
			if (anim == null) return;

			anim.CrossFade("Death");
		}

		private void Animation_Attack()
		{
			if (anim == null) return;

			// A 0.01 second fade starts the attack almost at once.
			anim.CrossFade("Attack", 0.01f);
		}

		private void Animation_Move()
		{
			if (anim == null)
			{
				return;
			}

			//Not moving
			if (_controllerVelocity < 0.01f)
			{
				// Below 0.01 of measured velocity the crab counts as standing still.
				anim.CrossFade("Idle");
			}
			else
			{
				// Walk playback scales with velocity; e.g. a velocity of 0.6 gives a clip speed of
				// 3.0.
				anim["Walk"].speed = 5.0f * _controllerVelocity;
				anim.CrossFade("Walk");
			}
		}

		//=======================================================================
		public class ReplicateAttack : MultiplayerMessage
		{
			/// <summary>
			/// The server posts this from ReplicatedAttack with the crab and its target, and OnPeer
			/// replays Attack on the receiver.
			/// </summary>
			[Replicate]
			public LandAnimal animal;

			[Replicate]
			public IPlayer player;

			public override void OnPeer()
			{
				// A direct cast, so a null animal stays null and is skipped by the check below.
				LandCrab realManAnimal = (LandCrab)animal;

				if (realManAnimal != null && player != null)
				{
					realManAnimal.Attack(player);
				}
			}
		}
	}
}
