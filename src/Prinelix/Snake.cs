/*
 * Drives a snake through idle, explore, hide, chase, flee and attack-stance behaviour using
 * per-state enter, update and exit methods in the State_Event form that StateMachine looks up.
 * Only the non-client side steers the rigidbody in FixedTick, adding a side-to-side sway and
 * advancing the bite and rattle timers, while clients update animation in ReplicantUpdate. A
 * player coming close pushes the snake from explore to flee, and from flee into an attack stance
 * where it rattles and bites once the cooldown allows, then flees again half a second later. Bites
 * and rattles are replicated through ReplicateAttack_Bite and ReplicatePlayRattle, and the master
 * decides whether a bite lands and so deals damage and poison.
 */
using System;
using System.Collections;

using System.Collections.Generic;
using Prinelix.Utilities;
using Renmelia;
using UnityEngine;

namespace Prinelix
{


	public class Snake : LandAnimal
	{
		//======================================================================
		//= Bite
		//=======================================================================

		[SerializeField]
		private Transform _head;

		/// <summary>
		/// Waypoint radius for exploring, and the player distance beyond which chase and flee give
		/// up.
		/// </summary>
		private const float _exploreRange = 20.0f;

		/// <summary>
		/// Bite reach: inside it, chase hands over to the attack stance, and the stance bites.
		/// </summary>
		private const float _distance_Attack = 1.5f;

		/// <summary>
		/// Within this distance the stance rattles, and flee may turn into the stance.
		/// </summary>
		private const float _distance_AttackStance = 6.5f;

		/// <summary>
		/// This distance wakes an idle snake and slows an exploring one, and beyond it the attack
		/// stance ends.
		/// </summary>
		private const float _distance_AvoidPlayer = 10.0f;

		/// <summary>
		/// Inside this distance, an exploring snake switches to flee.
		/// </summary>
		private const float _distance_FleePlayer = 8.0f;

		private float _attackDamage;

		private bool _canAttack = true;

		[SerializeField]
		private float _normalAttackDamage = 75.0f;

		[SerializeField]
		private float _hardAttackDamage = 90.0f;

		/// <summary>
		/// Minimum seconds between bites, measured by _lastAttackTime.
		/// </summary>
		private float _attackCooldownSeconds = 5.0f;

		private const float walkSpeed = 0.5f;

		private const float fleeSpeed = 2.1f;

		private bool _canMove;

		private float _currentIdleTime;

		private float _idleTime;

		//=======================================================================

		private float _lastAttackTime;
		private float _headRaise; // The value that is sent to the animator   0 for huddled, 1 for orientated
		private float _headRaiseLerped; // The smoothed current value  0 for huddled, 1 for orientated

		//Snake rattle stuff ====================================================

		private float _lastRattle = 100.0f;

		/// <summary>
		/// Random gap of 3 to 8 whole seconds until the next rattle, drawn again at each rattle.
		/// </summary>
		private float _rattleTimer;

		/// <summary>
		/// Raised locally on the server for each rattle, and on each peer that handles
		/// ReplicatePlayRattle.
		/// </summary>
		public event Action Rattled;

		//=======================================================================

		private float _currentHidingTime;

		//Player Avoiding
		//=======================================================================

		//Chasing
		//==============================

		private float _chaseTimer;
		/// <summary>
		/// Seconds since flee began; fleeing ends after 30 of them at the latest.
		/// </summary>
		private float _fleeTime;

		//==============================

		void Awake()
		{
			Setup();
			SetDifficultyParams();
			_rigidbody.mass = 1;
		}

		/// <summary>
		/// Follows the same rule as the crab: Hard difficulty raises bite damage, from 75 to 90
		/// with the serialized defaults, and passive wildlife mode disables attacking.
		/// </summary>
		private void SetDifficultyParams()
		{
			_attackDamage = _normalAttackDamage;

			if (PlayerUtilities.GetServerGameDifficulty() == EGameDifficultyMode.Hard)
			{
				_attackDamage = _hardAttackDamage;
			}

			if (PlayerUtilities.GetServerWildlifeMode() == EGameWildlifeMode.Passive)
			{
				_canAttack = false;
			}
		}

		private void OnDestroy()
		{
			// Clears every Rattled subscriber when the snake is destroyed.
			Rattled = null;
		}

		public override void FixedTick()
		{
			// Built-in gravity is switched off on the first tick and applied by hand below, with
			// rotation frozen.
			if (_rigidbody.useGravity)
			{
				_rigidbody.constraints = RigidbodyConstraints.FreezeRotation;
				_rigidbody.useGravity = false;
			}

			// Clients return here, so the steering, the timers and Animation_Move below run only
			// on the non-client side.
			if (MPExtensions.IsClient(Game.Mode))
				return;

			_currentSpeed = Mathf.Lerp(_currentSpeed, _adjustedSpeed, FixedTime.TimeStep(this) * 2);

			if (_canMove)
			{
				// Levelling the waypoint keeps the direction horizontal before it is normalized.
				_waypointPosition = new Vector3(_waypointPosition.x, transform.position.y, _waypointPosition.z);

				CheckBounds();

				SteerAvoidance();

				MatchGroundNormal();

				Vector3 dirNormal2 = _waypointPosition - transform.position;
				dirNormal2.Normalize();

				// PingPong over a length of 2, minus 1, swings between -1 and 1 at half the
				// current speed; at the flee speed of 2.1, one full swing back and forth takes
				// about 4 / 1.05 = 3.8 seconds.
				float lateralSpeed = Mathf.PingPong(Time.time * (_currentSpeed * 0.5f), 2.0f) - 1.0f;
				// The sway runs along the snake's right axis, is scaled by 1.5 and by the tick
				// step, and is added to the forward desired velocity.
				Vector3 lateralMovement = transform.right * lateralSpeed * 1.5f * FixedTime.TimeStep(this);

				Vector3 desiredVelocity = dirNormal2 * _currentSpeed + lateralMovement;
				desiredVelocity.y = 0;
				// As with the crab, VelocityChange makes up the whole horizontal difference in one
				// step.
				Vector3 steering = desiredVelocity - _rigidbody.velocity;
				steering.y = 0;

				_rigidbody.AddForce(steering, ForceMode.VelocityChange);
			}

			_rigidbody.AddForce(Physics.gravity, ForceMode.Acceleration);

			_controllerVelocity = CalculateTrueVelocity();

			// Both timers stop growing one second past their thresholds, so they stay bounded
			// while still reading as elapsed; e.g. _lastAttackTime stops just past 6.
			if (_lastAttackTime < _attackCooldownSeconds + 1.0f)
			{
				_lastAttackTime += FixedTime.TimeStep(this);
			}

			if (_lastRattle < _rattleTimer + 1.0f)
			{
				_lastRattle += FixedTime.TimeStep(this);
			}


			Animation_Move();
		}

		/// <summary>
		/// Clients only measure velocity and feed the animator, and this is skipped while a level
		/// loads.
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

		IEnumerator Idle_EnterState()
		{
			_canMove = false;
			_currentIdleTime = 0;
			// Idles for a whole 30 to 119 seconds, since the int Random.Range excludes its
			// maximum.
			_idleTime = UnityEngine.Random.Range(30, 120);
			// The waypoint sits one unit ahead of the snake rather than on it.
			_waypointPosition = transform.position + transform.forward;
			MatchGroundNormal();
			yield break;
		}

		void Idle_Update()
		{
			// Counts with the fixed tick step rather than frame time.
			_currentIdleTime += FixedTime.TimeStep(this);

			if (_currentIdleTime > _idleTime)
			{
				ReplicatedChangeState(LandAnimalState.Explore);
				return;
			}

			// A player within 10 units ends idling early; SEARCH_FOR_PLAYER still runs after the
			// request.
			if (closestPlayer.IsNotNullOrDestroyed() && distanceToClosestPlayer < _distance_AvoidPlayer)
			{
				ReplicatedChangeState(LandAnimalState.Explore);
			}

			SEARCH_FOR_PLAYER();
		}

		#endregion
		//=======================================================================
		#region Explore
		//=======================================================================

		private IEnumerator Explore_EnterState()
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

			// With a player inside 10 units the snake slows to 0.1 and re-routes away whenever it
			// nears its waypoint, and inside 8 it flees; e.g. at 9 units it creeps away, and at 7
			// it flees.
			if (closestPlayer.IsNotNullOrDestroyed() && distanceToClosestPlayer < _distance_AvoidPlayer)
			{
				_adjustedSpeed = 0.1f;

				//Player got close whilst we were moving, go to a new location for safety
				if (CheckWaypointDist())
				{
					NewAvoidWaypoint(4.0f, 0f);
				}
				//Player is too close, feck this shit
				if (distanceToClosestPlayer < _distance_FleePlayer)
				{
					ReplicatedChangeState(LandAnimalState.Flee);
					return;
				}
			}

			//>=================== Player is out of range
			if (distanceToClosestPlayer > _distance_AvoidPlayer)
			{
				//We are close to our waypoint destination
				if (CheckWaypointDist())
				{
					//Keep exploring
					var val = UnityEngine.Random.value;

					// A single random draw decides: below 0.25 a new explore waypoint, from 0.25
					// up to 0.45 a hide if FindHidingSpot succeeds, and anything else idle. About
					// a fifth of arrivals try to hide, FindHidingSpot is only called inside that
					// band, and a failed search falls through to idle.
					if (val < 0.25f)
					{
						NewExploreWaypoint(_exploreRange);
						return;
					}
					//Go somewhere and idle for a bit
					else if (val < 0.45f && FindHidingSpot())
					{
						ReplicatedChangeState(LandAnimalState.Hide);
						return;
					}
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
		#region Hide
		//=======================================================================

		IEnumerator Hide_EnterState()
		{
			// Heads for a hide waypoint at flee speed, and the hiding timer restarts so the 30
			// second limit counts from here.
			NewHideWaypoint();
			_canMove = true;
			_stuckWaypointTime = 0;
			_currentHidingTime = 0;
			_adjustedSpeed = fleeSpeed;

			yield break;
		}

		void Hide_Update()
		{
			// Without a hiding spot there is nothing to reach, so the snake explores again.
			if (_hidingspot == null)
			{
				ReplicatedChangeState(LandAnimalState.Explore);
				return;
			}

			_currentHidingTime += FixedTime.TimeStep(this);

			// Gives up after 30 seconds of trying to reach the spot.
			if (_currentHidingTime > 30.0f)
			{
				ReplicatedChangeState(LandAnimalState.Explore);
				return;
			}

			//Distance to our hiding spot
			var hidingDist = (new Vector2(_hidingspot.transform.position.x, _hidingspot.transform.position.z) - new Vector2(transform.position.x, transform.position.z)).magnitude;

			//We're close to the hiding spot, idle here forever
			if (hidingDist < 0.75f)
			{
				// Within 0.75 units, measured on x and z only so height differences are ignored,
				// the snake idles; leaving Hide runs Hide_ExitState.
				ReplicatedChangeState(LandAnimalState.Idle);
				return;
			}

			// Each time the current waypoint is reached, a new hide waypoint is picked.
			if (CheckWaypointDist())
			{
				NewHideWaypoint(); //We're near where we curled up earlier
			}
		}

		IEnumerator Hide_ExitState()
		{
			// Releases the hiding spot on any exit from Hide by clearing its occupant and its
			// occupied flag.
			if (_hidingspot != null)
			{
				_hidingspot.HideChild = null;
				_hidingspot.Occupied = false;
				_hidingspot = null;
			}

			yield break;
		}

		#endregion
		//=======================================================================
		#region Chase
		//=======================================================================
		private IEnumerator Chase_EnterState()
		{
			// Without a target the chase ends at once in idle, before movement is enabled.
			if (closestPlayer.IsNullOrDestroyed())
			{
				ReplicatedChangeState(LandAnimalState.Idle);
				yield break;
			}

			_canMove = true;
			_adjustedSpeed = fleeSpeed;
			_stuckWaypointTime = 0;
			_chaseTimer = 0;
			yield break;
		}

		private void Chase_Update()
		{
			_chaseTimer += FixedTime.TimeStep(this);

			//No need for chasing
			if (closestPlayer.IsNullOrDestroyed() || _chaseTimer > _exploreRange)
			{
				// The chase gives up when the player is gone or once _chaseTimer exceeds
				// _exploreRange, which is 20.
				ReplicatedChangeState(LandAnimalState.Explore);
				return;
			}

			// A player beyond 20 units also ends the chase.
			if (distanceToClosestPlayer > _exploreRange)
			{
				ReplicatedChangeState(LandAnimalState.Explore);
				return;
			}

			//We're close enough to bite!
			if (distanceToClosestPlayer < _distance_Attack)
			{
				// Inside 1.5 units the attack stance takes over and performs the actual bite.
				ReplicatedChangeState(LandAnimalState.AttackStance);
				return;
			}

			//Our waypoint is getting close, so generate another
			if (CheckWaypointDist())
			{
				// Each time a waypoint is reached, the next one is aimed at the player's current
				// position.
				NewChaseWaypoint(closestPlayer.transform.position);
			}

			CheckIfStuck();

			SEARCH_FOR_PLAYER();
		}
		#endregion
		#region Flee
		//=======================================================================

		IEnumerator Flee_EnterState()
		{
			// Flee starts with an avoid waypoint using the same 4 and 0 arguments as explore, at
			// flee speed and with a fresh flee clock.
			NewAvoidWaypoint(4.0f, 0f);
			_canMove = true;
			_fleeTime = 0;
			_adjustedSpeed = fleeSpeed;
			_stuckWaypointTime = 0;
			yield break;
		}

		void Flee_Update()
		{
			if (CheckWaypointDist())
			{
				NewAvoidWaypoint(4.0f, 0f);
			}

			_fleeTime += FixedTime.TimeStep(this);

			if (closestPlayer.IsNullOrDestroyed())
			{
				ReplicatedChangeState(LandAnimalState.Explore);

				return;
			}

			// A cornered snake can turn to fight: inside 6.5 units, with the bite cooldown
			// elapsed, it enters the attack stance unless passive wildlife mode forbids attacks.
			if (_canAttack && distanceToClosestPlayer < _distance_AttackStance && _lastAttackTime > _attackCooldownSeconds)
			{
				ReplicatedChangeState(LandAnimalState.AttackStance);
			}

			// Fleeing ends when the player is past 20 units and more than 10 seconds have passed,
			// or after 30 seconds in any case; e.g. a player at 25 units after 12 seconds ends it,
			// while one at 15 units lets it run to 30. The snake then hides if a spot is found and
			// explores otherwise.
			if ((distanceToClosestPlayer > _exploreRange && _fleeTime > _distance_AvoidPlayer) || _fleeTime > 30.0f)
			{
				if (FindHidingSpot() == true) // Wanna give the Snake a chance to flee further than it does.
				{
					ReplicatedChangeState(LandAnimalState.Hide);
				}
				else
				{
					ReplicatedChangeState(LandAnimalState.Explore);
				}
			}

			CheckIfStuck();

			SEARCH_FOR_PLAYER();
		}

		#endregion
		//=======================================================================
		#region AttackStance
		//=======================================================================

		IEnumerator AttackStance_EnterState()
		{
			_canMove = false;
			// Raises the head at once, and AttackStance_Update then sets it to 1 only between 2
			// and 10 units.
			_headRaise = 1;

			// Presetting the timer to the cooldown means the next FixedTick pushes it past the
			// threshold, so a bite is available almost at once.
			_lastAttackTime = _attackCooldownSeconds;

			MatchGroundNormal();

			yield break;
		}

		private void ReplicatedPlayRattleNoise()
		{
			// The server posts the message, and any caller, peers handling it included, then
			// raises Rattled locally.
			if (MPExtensions.IsServer(Game.Mode))
			{
				new ReplicatePlayRattle() { animal = this }.Post();
			}

			Rattled?.Invoke();
		}

		void AttackStance_Update()
		{
			if (closestPlayer.IsNullOrDestroyed())
			{
				ReplicatedChangeState(LandAnimalState.Explore);
				return;
			}

			// Beyond 10 units the stance drops straight to idle.
			if (distanceToClosestPlayer > _distance_AvoidPlayer)
			{
				ReplicatedChangeState(LandAnimalState.Idle);
				return;
			}

			//Player got into range, lets bite em!
			if (distanceToClosestPlayer < _distance_Attack)
			{
				if (_lastAttackTime > _attackCooldownSeconds)
				{
					// Aims at a point 0.17 units below the player's camera, measured from the
					// head.
					var direction = closestPlayer.PlayerCamera.transform.position + -Vector3.up * 0.17f - _head.position;
					RaycastHit hit;

					// The ray starts at the snake's origin, uses that head-to-target direction and
					// length, and ignores triggers; any hit on the avoidance mask blocks the bite.
					if (!Physics.Raycast(transform.position, direction, out hit, direction.magnitude, _avoidanceMask, QueryTriggerInteraction.Ignore))
					{
						ReplicatedAttack_Bite(closestPlayer);
						// After the bite, flee is requested 0.5 seconds later and the cooldown
						// restarts.
						StartCoroutine(AttackFleeDelay());
						_lastAttackTime = 0.0f;
						return;
					}
				}
			}

			//Player is really close, rattle!
			if (distanceToClosestPlayer < _distance_AttackStance && _lastRattle > _rattleTimer)
			{
				// Rattles at most once per drawn gap of 3 to 8 seconds while the player is inside
				// 6.5 units.
				_lastRattle = 0.0f;

				_rattleTimer = UnityEngine.Random.Range(3, 9);

				ReplicatedPlayRattleNoise();
			}


			//Player is still around, but not close enough to bite, stay in position, and maybe undulate
			_headRaise = (distanceToClosestPlayer < _distance_AvoidPlayer && distanceToClosestPlayer > 2) ? 1.0f : 0.0f;

			SEARCH_FOR_PLAYER();
		}

		IEnumerator AttackFleeDelay()
		{
			// As a coroutine this lets the stance keep ticking for half a second before flee is
			// requested.
			yield return new WaitForSeconds(0.5f);
			ReplicatedChangeState(LandAnimalState.Flee);
		}

		IEnumerator AttackStance_ExitState()
		{
			// Lowering the target lets Animation_Move ease the head back down.
			_headRaise = 0;
			yield break;
		}

		#endregion
		//=======================================================================

		private void ReplicatedAttack_Bite(IPlayer player, bool correctDistance = false)
		{
			// Turns the whole snake to face the player, then calls OnAttacked and plays the
			// attack.
			transform.LookAt(player.transform.position);

			transform.rotation = Quaternion.LookRotation(player.transform.position - transform.position);
			OnAttacked();

			Animation_Attack();

			if (MPExtensions.IsMaster(Game.Mode))
			{
				// Only the master decides whether the bite lands: within 3 units of the head,
				// compared as squared distances against 9, so e.g. 2.5 units gives 6.25 and lands.
				// The result travels in the message so peers apply the same outcome, and other
				// callers use the passed flag, which defaults to false.
				correctDistance = (player.transform.position - _head.position).sqrMagnitude < (3.0f).Sqr();
				new ReplicateAttack_Bite() { Player = player, Animal = this, CorrectDistance = correctDistance }.Post();
			}

			if (correctDistance)
			{
				// Damage and poison follow only a landed bite.
				player.Statistics.ApplyDamage(_attackDamage, transform.position, "Snake Bite");
				player.Statistics.ApplyStatusEffect(StatusEffect.POISON);
			}
		}

		#region Dying
		//=======================================================================

		private IEnumerator Dying_EnterState()
		{
			// Loosens the body and starts the die animation before this.Destroy() is called.
			_rigidbody.mass = 1;
			_rigidbody.constraints = RigidbodyConstraints.None;
			Animation_Die();
			this.Destroy();
			yield break;
		}

		#endregion
		//=======================================================================

		//DAMAGE / ANIMATIONS
		//=======================================================================

		public void TakeDamage()
		{
			// Refreshes the closest player first so the decision below uses a current target and
			// distance.
			SEARCH_FOR_PLAYER();

			if (closestPlayer.IsNullOrDestroyed())
			{
				ReplicatedChangeState(LandAnimalState.Explore);
				return;
			}

			// Within 10 units, a snake that may attack and whose cooldown has elapsed chases, and
			// otherwise it flees; beyond 10 units the state is left unchanged.
			if (distanceToClosestPlayer < _distance_AvoidPlayer)
			{
				//We're close enough to attack them by surprise
				if (_canAttack && _lastAttackTime > _attackCooldownSeconds)
				{
					ReplicatedChangeState(LandAnimalState.Chase);
				}
				//Nah we're not close enough!, lets just run away
				else
				{
					ReplicatedChangeState(LandAnimalState.Flee);
				}
			}
		}

		//=======================================================================

		private void Animation_Die()
		{
			if (_animator == null) return;

			// Fades to Die over 0.2 seconds.
			_animator.CrossFade("Die", 0.2f);

		}

		private void Animation_Attack()
		{
			if (_animator == null) return;

			// Uses Play rather than CrossFade, so the bite starts without blending.
			_animator.Play("Attack");

		}

		private void Animation_Move()
		{
			if (_animator == null)
			{
				return;
			}

			// Speed follows the measured velocity.
			_animator.SetFloat("Speed", _controllerVelocity);

			// Eases the head value by three times the tick step; with a 0.1 step each call closes
			// 30% of the gap, e.g. 0 toward 1 gives 0.3, then 0.51.
			_headRaiseLerped = Mathf.Lerp(_headRaiseLerped, _headRaise, 3.0f * FixedTime.TimeStep(this));
			_animator.SetFloat("AngerValue", _headRaiseLerped);
		}

		//=======================================================================
		public class ReplicatePlayRattle : MultiplayerMessage
		{
			/// <summary>
			/// The server sends this for each rattle, and peers raise Rattled through the same
			/// method, which posts nothing off the server.
			/// </summary>
			[Replicate]
			public LandAnimal animal;

			public override void OnPeer()
			{
				// A null animal stays null through the cast and is skipped.
				Snake realSnakeAnimal = (Snake)animal;

				if (realSnakeAnimal != null)
				{
					realSnakeAnimal.ReplicatedPlayRattleNoise();
				}
			}
		}

		/// <summary>
		/// Carries the master's landed-or-missed result so that peers apply damage and poison only
		/// when the bite landed.
		/// </summary>
		public class ReplicateAttack_Bite : MultiplayerMessage
		{
			[Replicate]
			public LandAnimal Animal;

			[Replicate]
			public IPlayer Player;

			[Replicate]
			public bool CorrectDistance;

			public override void OnPeer()
			{
				Snake realSnakeAnimal = (Snake)Animal;

				if (realSnakeAnimal != null && this.Player != null)
				{
					// A non-master peer uses the passed flag as is, since only the master
					// recomputes it.
					realSnakeAnimal.ReplicatedAttack_Bite(this.Player, CorrectDistance);
				}
			}
		}

	}
}
