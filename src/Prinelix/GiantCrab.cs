/*
 * Runs a crab-like land animal as a state machine: each state has an EnterState coroutine that
 * sets speed, movement and waypoints, and an Update method that checks player distance,
 * reachability and line of sight before calling ReplicatedChangeState. FixedTick steers the
 * rigidbody toward the waypoint with a side-to-side sway, but only off the client, while
 * ReplicantUpdate only drives animation on replicas. Attacks are decided where Attempt_Attack
 * runs; the master then recomputes whether the player is close enough and broadcasts
 * ReplicateAttackPlayer so every peer plays the same attack and damage decision. Game difficulty
 * and wildlife mode, read in Awake, set the damage and whether the crab may attack at all.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Prinelix.Serialization.Json;
using Renmelia;
using UnityEngine;
using Prinelix;
using Prinelix.Utilities;

namespace Prinelix
{
	public class GiantCrab : LandAnimal
	{
		/// <summary>
		/// Id sent through ReplicatedPlayAnimation and matched again in PlayAnimation to fire the
		/// TakeDamage trigger.
		/// </summary>
		const byte ANIMATION_TAKEDAMAGE = 0;
		/// <summary>
		/// Cleared in passive wildlife mode, after which Check_Chase_Player and Attempt_Attack
		/// always fail, so the crab never chases or bites.
		/// </summary>
		bool _canAttack = true;

		//fields
		[SerializeField]
		float _normalAttackDamage = 75;
		[SerializeField]
		float _hardAttackDamage = 90;
		/// <summary>
		/// Set in SetDifficultyParams to the normal value, or to the hard value in hard difficulty.
		/// </summary>
		float _attackDamage;
		const float _exploreRange = 20;
		/// <summary>
		/// Inside this range the crab stops to bite; CheckPlayerOutOfReach also uses twice this
		/// (4.5) as its close-range height check.
		/// </summary>
		const float _distance_Attack = 2.25f;
		/// <summary>
		/// A chase starts within 20 units and is dropped at once beyond twice that, 40.
		/// </summary>
		const float _distance_Chase = 20;
		/// <summary>
		/// Attacks are allowed once _lastAttackTime exceeds this.
		/// </summary>
		float _attackCooldownSeconds = 1.5f;
		/// <summary>
		/// Also sets the sway frequency in FixedTick, together with the current speed.
		/// </summary>
		const float walkSpeed = 0.5f;
		const float fleeSpeed = 2.1f;
		const float chaseSpeed = 2.5f;

		//state stuff
		bool _canMove;
		float _idleTimeMax;
		float _idleTime;
		float _fleeTime;
		float _chaseTime = 0;
		/// <summary>
		/// Seconds the player has been unreachable in a row; any reachable check resets it to
		/// exactly zero.
		/// </summary>
		float _outOfReachTime = 0;
		float _cantSeePlayerTime = 0;
		/// <summary>
		/// Despite the name, this counts seconds since the last bite and is set to zero when one
		/// lands.
		/// </summary>
		float _lastAttackTime = 0;

		bool _stunned;

		void Awake()
		{
			Setup();
			SetDifficultyParams();
			_rigidbody.mass = 1;
		}

		void SetDifficultyParams()
		{
			_attackDamage = _normalAttackDamage;
			if( PlayerUtilities.GetServerGameDifficulty() == EGameDifficultyMode.Hard )
			{
				_attackDamage = _hardAttackDamage;
			}

			if( PlayerUtilities.GetServerWildlifeMode() == EGameWildlifeMode.Passive )
			{
				_canAttack = false;
			}
		}

		public override void FixedTick()
		{
			// Runs only while built-in gravity is on: rotation is frozen and gravity is switched
			// off, so gravity is then added by hand below each tick.
			if(_rigidbody.useGravity)
			{
				_rigidbody.constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ;
				_rigidbody.useGravity = false;
			}

			// Steering runs only off the client; the state and position reach clients by other
			// means.
			if(Game.Mode.IsClient())
			{
				return;
			}

			// Eases toward the state's target speed: with a 0.02 s step, each tick closes 4% of
			// the gap.
			_currentSpeed = Mathf.Lerp( _currentSpeed, _adjustedSpeed, FixedTime.TimeStep( this ) * 2 );

			if(_canMove)
			{
				// Keeps the waypoint at the crab's own height so the steering direction stays
				// horizontal.
				_waypointPosition = new Vector3( _waypointPosition.x, transform.position.y, _waypointPosition.z );
				CheckBounds();
				SteerAvoidance();
				MatchGroundNormal();

				var desiredVelocity = _waypointPosition - transform.position;
				desiredVelocity.Normalize();

				// PingPong over [0,2] minus one swings between -1 and 1, faster as the crab moves
				// faster, giving a sideways wobble.
				var t = Mathf.PingPong( Time.time * ( _currentSpeed * walkSpeed ), 2 ) - 1;

				// The wobble adds at most 1.5 × the time step of sideways speed.
				var veloRight = transform.right * t * 1.5f * FixedTime.TimeStep( this );
				var targetVelo = desiredVelocity * _currentSpeed;
				targetVelo += veloRight;
				targetVelo.y = 0;
				// VelocityChange by the difference sets horizontal velocity to the target in one
				// step, while y is zeroed so falling is left to gravity.
				var steerVelo = targetVelo - _rigidbody.velocity;
				steerVelo.y = 0;
				_rigidbody.AddForce( steerVelo, ForceMode.VelocityChange );
			}

			// Added even when not moving, so an idle crab still settles onto the ground.
			_rigidbody.AddForce( Physics.gravity, ForceMode.Acceleration );

			_controllerVelocity = CalculateTrueVelocity();

			// Stops counting just past the cooldown (about 2.5 s), which is still enough to allow
			// an attack.
			if(_lastAttackTime < _attackCooldownSeconds + 1)
			{
				_lastAttackTime += FixedTime.TimeStep( this );
			}

			Animation_Move();
		}

		protected override void ReplicantUpdate()
		{
			if(LevelLoader.IsLoading())
			{
				return;
			}

			_controllerVelocity = CalculateTrueVelocity();
			Animation_Move();
		}

		IEnumerator Idle_EnterState()
		{
			_canMove = false;

			_idleTime = 0;
			// Integer Random.Range excludes the upper bound, so idling lasts 30 to 119 whole
			// seconds.
			_idleTimeMax = UnityEngine.Random.Range( 30, 120 );

			// A point one unit ahead keeps the stationary crab's target in front of it.
			_waypointPosition = transform.position + transform.forward;
			MatchGroundNormal();

			yield break;
		}

		void Idle_Update()
		{
			_idleTime += FixedTime.TimeStep( this );
			if(_idleTime > _idleTimeMax)
			{
				ReplicatedChangeState( LandAnimalState.Explore );
				return;
			}
			else if(Check_Chase_Player() && CAN_SEE_PLAYER(closestPlayer))
			{
				ReplicatedChangeState( LandAnimalState.Chase );
				return;
			}
			else
			{
				SEARCH_FOR_PLAYER();
			}
		}

		IEnumerator Explore_EnterState()
		{
			NewExploreWaypoint( _exploreRange );
			_canMove = true;
			_adjustedSpeed = walkSpeed;
			_stuckWaypointTime = 0;
			yield break;
		}

		void Explore_Update()
		{
			if(Check_Chase_Player() && CAN_SEE_PLAYER(closestPlayer))
			{
				ReplicatedChangeState( LandAnimalState.Chase );
				return;
			}
			else if(CheckWaypointDist())
			{
				// At a reached waypoint there is a 25% chance of another explore leg; otherwise it
				// goes idle and still runs the stuck check and player search below.
				if(UnityEngine.Random.value < 0.25f)
				{
					NewExploreWaypoint( _exploreRange );
					return;
				}
				else
				{
					ReplicatedChangeState( LandAnimalState.Idle );
				}
			}
			CheckIfStuck();
			SEARCH_FOR_PLAYER();
		}

		/// <summary>
		/// True only when attacks are allowed and a player is within 20 units and reachable on this
		/// very check; it also updates _outOfReachTime as a side effect.
		/// </summary>
		bool Check_Chase_Player()
		{
			if(!_canAttack)
			{
				return false;
			}

			if(!closestPlayer.IsNullOrDestroyed())
			{
				if(distanceToClosestPlayer < _distance_Chase) //chase within this range
				{
					CheckPlayerOutOfReach( closestPlayer );
					if(_outOfReachTime == 0)
					{
						return true;
					}
				}
			}

			return false;
		}

		IEnumerator Chase_EnterState()
		{
			// Entering a chase with no player falls straight back to Idle.
			if(closestPlayer.IsNullOrDestroyed())
			{
				ReplicatedChangeState( LandAnimalState.Idle );
				yield break;
			}
			_canMove = true;
			_adjustedSpeed = chaseSpeed;
			_stuckWaypointTime = 0;
			_chaseTime = 0;
			NewChaseWaypoint( closestPlayer.transform.position );
			yield break;
		}

		void Chase_Update()
		{
			_chaseTime += FixedTime.TimeStep( this );
			// Ends any chase after 120 seconds, or when the player is gone.
			if(closestPlayer.IsNullOrDestroyed() || _chaseTime > 120)  //stop chasing someone for more than 2 min
			{
				ReplicatedChangeState( LandAnimalState.Explore );
				return;
			}

			if(distanceToClosestPlayer > ( _distance_Chase * 2 ))  //stop chasing when player gets out
			{
				ReplicatedChangeState( LandAnimalState.Explore );
				return;
			}

			CheckPlayerOutOfReach( closestPlayer );
			// After 5 unreachable seconds the crab explores if the player is past 20 units, and
			// flees otherwise.
			if(_outOfReachTime > 5)
			{
				if(distanceToClosestPlayer > _distance_Chase)
				{
					ReplicatedChangeState( LandAnimalState.Explore );
					return;
				}
				ReplicatedChangeState( LandAnimalState.Flee );
				return;
			}

			if(!CAN_SEE_PLAYER( closestPlayer ))
			{
				_cantSeePlayerTime += FixedTime.TimeStep( this );
				// Five seconds in a row without line of sight ends the chase; any sighting resets
				// the count.
				if(_cantSeePlayerTime > 5)
				{
					ReplicatedChangeState( LandAnimalState.Explore );
					_cantSeePlayerTime = 0;
					return;
				}
			}
			else
			{
				_cantSeePlayerTime = 0;
			}

			// Within bite range it stops and aims at the player; farther out it moves and
			// retargets only when the current waypoint is reached.
			if(distanceToClosestPlayer < _distance_Attack)
			{
				//stop and wait
				_canMove = false;
				MatchGroundNormal();

				_waypointPosition = closestPlayer.transform.position;
			}
			else
			{
				_canMove = true;
				if(CheckWaypointDist())
				{
					NewChaseWaypoint( closestPlayer.transform.position );
				}
				CheckIfStuck();
			}
			SEARCH_FOR_PLAYER();
			Attempt_Attack();
		}

		IEnumerator Flee_EnterState()
		{
			NewAvoidWaypoint( 4f, 0f );
			_canMove = true;
			_fleeTime = 0;
			_adjustedSpeed = fleeSpeed;
			_stuckWaypointTime = 0;
			yield break;
		}

		void Flee_Update()
		{
			if(CheckWaypointDist())
			{
				NewAvoidWaypoint( 4f, 0f );
			}
			_fleeTime += FixedTime.TimeStep( this );

			if(closestPlayer.IsNullOrDestroyed())
			{
				ReplicatedChangeState( LandAnimalState.Explore );
				return;
			}

			// && binds before ||, so this reads (past 20 units and fled over 10 s) or fled over 25
			// s; e.g. 12 s at 25 units ends the flight.
			if(distanceToClosestPlayer > _distance_Chase && _fleeTime > 10 || _fleeTime > 25)  //get away from player
			{
				ReplicatedChangeState( LandAnimalState.Explore );
				return;
			}

			// A fleeing crab turns back to chase once the player is reachable and visible.
			if(Check_Chase_Player() && CAN_SEE_PLAYER(closestPlayer))
			{
				ReplicatedChangeState( LandAnimalState.Chase );
				return;
			}

			CheckIfStuck();
			SEARCH_FOR_PLAYER();
			Attempt_Attack();
		}

		/// <summary>
		/// Bites only if attacks are allowed, a player is within 2.25 units, the cooldown is over,
		/// the player is in line of sight and the ray to the camera is clear.
		/// </summary>
		void Attempt_Attack()
		{
			if(!_canAttack)
			{
				return;
			}

			SEARCH_FOR_PLAYER();
			if(closestPlayer.IsNullOrDestroyed())
			{
				return;
			}

			if(distanceToClosestPlayer < _distance_Attack)
			{
				if(_lastAttackTime > _attackCooldownSeconds)
				{
					if(!CAN_SEE_PLAYER(closestPlayer))
					{
						return;
					}

					// Aims 0.17 units below the player's camera.
					var toPlayerCam = closestPlayer.PlayerCamera.transform.position + ( -Vector3.up * .17f ) - transform.position;
					RaycastHit hitInfo;

					// The ray is only as long as the vector, so only avoidance-mask colliders
					// between crab and target block the bite.
					if(!Physics.Raycast( transform.position, toPlayerCam,
									out hitInfo, toPlayerCam.magnitude, (int)_avoidanceMask, QueryTriggerInteraction.Ignore ))
					{
						ReplicatedAttack_Player( closestPlayer );
						_lastAttackTime = 0;
						return;
					}
				}
			}
		}

		/// <summary>
		/// Posted by the master so that peers replay the attack with the master's distance result.
		/// </summary>
		public class ReplicateAttackPlayer : MultiplayerMessage
		{
			[Replicate]
			public LandAnimal Animal;

			[Replicate]
			public IPlayer Player;

			[Replicate]
			public bool CorrectDistance;

			public override void OnPeer()
			{
				// A null Animal passes the cast and is then caught by the null check.
				GiantCrab crab = (GiantCrab)Animal;
				if(crab != null && Player != null)
				{
					crab.ReplicatedAttack_Player( Player, CorrectDistance );
				}
			}
		}

		/// <summary>
		/// Cycles 0, 1, 2 in Animation_Attack to vary the attack blend.
		/// </summary>
		int attackAnimationStyle = 0;
		public void ReplicatedAttack_Player( IPlayer player, bool correctDistance = false )
		{
			OnAttacked();
			Animation_Attack();

			// The master discards the passed flag and uses a squared-distance check against 3
			// units: at 2.5 units, 6.25 < 9, so damage applies.
			if(Game.Mode.IsMaster())
			{
				correctDistance = ( player.transform.position - transform.position ).sqrMagnitude < 3.0f.Sqr();
				new ReplicateAttackPlayer()
				{
					Player = player,
					Animal = this,
					CorrectDistance = correctDistance
				}.Post();
			}

			if(correctDistance)
			{
				// Applied wherever correctDistance is true, using the damage chosen for the
				// difficulty.
				player.Statistics.ApplyDamage( _attackDamage, transform.position, "Giant Crab Nip" );
			}
		}

		/// <summary>
		/// Turns off the movement collider and this component on death.
		/// </summary>
		IEnumerator Dying_EnterState()
		{
			_movementCollider.enabled = false;
			this.enabled = false;
			yield break;
		}

		/// <summary>
		/// Starts the hit animation and stun only if not already stunned, then picks a response
		/// state from reach, visibility and chase checks.
		/// </summary>
		public void TakeDamage()
		{
			if(!_stunned)
			{
				ReplicatedPlayAnimation( ANIMATION_TAKEDAMAGE );
				StartCoroutine( TakeDamageStun() );
			}

			SEARCH_FOR_PLAYER();
			// Flees if the player has been out of reach for more than a second.
			if(_outOfReachTime > 1)
			{
				ReplicatedChangeState( LandAnimalState.Flee );
				return;
			}
			if(closestPlayer.IsNullOrDestroyed())
			{
				ReplicatedChangeState( LandAnimalState.Explore );
				return;
			}

			if(!CAN_SEE_PLAYER( closestPlayer ))  //if player is out of LOS, flee
			{
				ReplicatedChangeState( LandAnimalState.Flee );
				return;
			}

			if(Check_Chase_Player())
			{
				ReplicatedChangeState( LandAnimalState.Chase );
				return;
			}
			else
			{
				ReplicatedChangeState( LandAnimalState.Flee );
			}
		}

		/// <summary>
		/// Holds speed at zero for 1 s, then keeps stun on for 2 s more, so new hits within 3 s add
		/// no animation or stun.
		/// </summary>
		IEnumerator TakeDamageStun()
		{
			_stunned = true;

			var originalCurrentSpeed = _currentSpeed;
			var originalAdjustedSpeed = _adjustedSpeed;

			_currentSpeed = 0;
			_adjustedSpeed = 0;

			yield return new WaitForSeconds( 1 );

			// Restores a saved speed only if it is larger than the current one, so a faster speed
			// set during the stun is kept.
			if(originalCurrentSpeed > _currentSpeed)
				_currentSpeed = originalCurrentSpeed;
			if(originalAdjustedSpeed > _adjustedSpeed)
				_adjustedSpeed = originalAdjustedSpeed;

			yield return new WaitForSeconds( 2 );

			_stunned = false;
		}

		/// <summary>
		/// Counts as unreachable when climbing a ladder or more than 4 units above; also when below
		/// minExploreHeight, in a vehicle, in water, or within 4.5 units and more than 1.5 above.
		/// </summary>
		void CheckPlayerOutOfReach( IPlayer player )
		{
			var noReach = false;

			if(player.Movement.ClimbingLadder)
			{
				noReach = true;
			}
			else if(player.transform.position.y - transform.position.y > 4)
			{
				noReach = true;
			}

			if(player.transform.position.y < minExploreHeight)
			{
				noReach = true;
			}
			else if(player.Movement.CheckVehicle())
			{
				noReach = true;
			}
			else if(player.Movement.InWater)
			{
				noReach = true;
			}
			else if(distanceToClosestPlayer < ( _distance_Attack * 2 ) && player.transform.position.y - transform.position.y > 1.5f)
			{
				noReach = true;
			}

			if(noReach)
			{
				_outOfReachTime += FixedTime.TimeStep( this );
			}
			else
			{
				_outOfReachTime = 0;
			}
		}

		//ANIMATION
		void Animation_TakeDamage()
		{
			if(_animator == null)
			{
				return;
			}

			_animator.SetTrigger( "TakeDamage" );
		}
		void Animation_Die()
		{
			if(_animator == null)
			{
				return;
			}

			_animator.CrossFade( "Die", 0.2f );
		}

		void Animation_Attack()
		{
			if(_animator == null)
			{
				return;
			}
			else
			{
				// Wraps after 2 so values cycle 0, 1, 2.
				if(attackAnimationStyle > 2)
				{
					attackAnimationStyle = 0;
				}

				_animator.SetFloat( "AttackStyle", attackAnimationStyle );
				attackAnimationStyle += 1;

				_animator.Play( "Attack" );
			}
		}

		void Animation_Move()
		{
			if(_animator == null)
			{
				return;
			}
			else
			{
				_animator.SetFloat( "Speed", _controllerVelocity );
			}
		}

		/// <summary>
		/// Only the take-damage id is handled; other ids do nothing.
		/// </summary>
		protected override void PlayAnimation( byte animationId )
		{
			if(animationId == ANIMATION_TAKEDAMAGE)
			{
				Animation_TakeDamage();
			}
		}
	}
}
