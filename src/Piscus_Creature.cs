/*
 * Drives a networked sea creature that explores a circular home area, circles a nearby swimmer,
 * attacks by biting, grabbing, ramming rafts, jumping and nudging, and then flees or dies.
 * Behaviour is a state machine over PiscusBehaviour. Each state has enter, per-step and exit
 * handlers that pick a waypoint in _movementPosition and a goal speed in _currentSpeed.
 * UPDATE_MOVEMENT turns these into rigidbody motion after obstacle avoidance and bounds checks.
 * The host computes speed and waypoint and writes them into the networked state, which clients
 * read back. Attacks and state changes go through Replicated* methods, which post a
 * MultiplayerMessage from the master or server and then run the same logic locally; peers rerun it
 * in OnPeer.
 */
using Prinelix;
using UdpKit;
using UnityEngine;
using Renmelia;
using System;
using System.Collections;
using Prinelix.Utilities;

public class Piscus_Creature : StateMachine<Piscus_Creature>, IPlayerProximityHandler
{
	/// <summary>
	/// Animation ids carried by ReplicateAnimations and mapped to calls in PlayAnimation; any other
	/// id is ignored there.
	/// </summary>
	private const byte ANIMATION_BITE = 0;
	private const byte ANIMATION_ATTACKING = 1;

	/// <summary>
	/// Count of the animation ids defined in this class (0 and 1).
	/// </summary>
	protected const byte PISCUS_CREATURE_ANIMATION_COUNT = 2;

	/// <summary>
	/// Sent by the master when an attack ends. On a peer, OnPeer calls ReplicatedFinishAttack,
	/// which does not post again because the peer is not master, and then runs FinishAttack with
	/// the same flags.
	/// </summary>
	public class ReplicateFinishAttack : Renmelia.MultiplayerMessage
	{
		[Renmelia.Replicate]
		public Piscus_Creature Animal;
		[Renmelia.Replicate]
		public bool CompletedAttack;
		[Renmelia.Replicate]
		public bool Destroyed;
		public override void OnPeer()
		{
			var animal = Animal;

			if (animal != null)
			{
				animal.ReplicatedFinishAttack(CompletedAttack, Destroyed);
			}
		}
	}
	/// <summary>
	/// Carries the bite force so peers apply the same push: 6 for a normal bite, 10 at the end of a
	/// jump.
	/// </summary>
	public class ReplicateAttackBite : Renmelia.MultiplayerMessage
	{
		[Renmelia.Replicate]
		public Piscus_Creature Animal;
		[Renmelia.Replicate]
		public float Force;

		public override void OnPeer()
		{
			var animal = Animal;

			if (animal != null)
			{
				animal.ReplicatedAttack_Player_Bite(Force);
			}
		}
	}
	/// <summary>
	/// Sets the target before calling Attack_Nudge because that method reads _currentTarget for
	/// both damage and push.
	/// </summary>
	public class ReplicateAttackNudge : Renmelia.MultiplayerMessage
	{
		[Renmelia.Replicate]
		public Piscus_Creature Animal;
		[Renmelia.Replicate]
		public IPlayer CurrentTarget;
		public override void OnPeer()
		{
			Animal.CurrentTarget = CurrentTarget;
			Animal.Attack_Nudge();
		}
	}
	public class ReplicateAnimations : Renmelia.MultiplayerMessage
	{
		[Renmelia.Replicate]
		public byte AnimationId;
		[Renmelia.Replicate]
		public Piscus_Creature StateMachine;
		public override void OnPeer()
		{
			StateMachine.PlayAnimation(AnimationId);
		}
	}

	/// <summary>
	/// NewState has no Replicate attribute. Write appends it by hand as a single byte after the
	/// replicated fields, which works because every PiscusBehaviour value (0 to 8) fits in a byte.
	/// Read must call base.Read before ReadByte so the bytes are consumed in the order Write
	/// produced them.
	/// </summary>
	public class ReplicateState : Renmelia.MultiplayerMessage
	{
		[Renmelia.Replicate]
		public Piscus_Creature StateMachine;
		public PiscusBehaviour NewState;
		[Renmelia.Replicate]
		public IPlayer CurrentTarget;
		[Renmelia.Replicate]
		public bool FinishAttack;
		public override void OnPeer()
		{
			if (StateMachine)
			{
				StateMachine.ReplicatedChangeState(NewState, CurrentTarget, FinishAttack);
			}
		}
		public override void Read(UdpPacket packet)
		{
			base.Read(packet);
			NewState = (PiscusBehaviour)packet.ReadByte();
		}

		public override void Write(UdpPacket packet)
		{
			base.Write(packet);
			packet.WriteByte((byte)NewState);
		}
	}
	/// <summary>
	/// Values are cast to and from byte for replication, so they must stay within 0 to 255 and keep
	/// the same numbers on every peer.
	/// </summary>
	public enum PiscusBehaviour
	{
		Idle = 0,
		Explore = 1,
		CircleTarget = 2,
		AttackPlayer = 3,
		AttackingPlayer = 4,
		AttackRaft = 5,
		AttackJump = 6,
		Flee = 7,
		Die = 8
	};

#pragma warning disable
    /// <summary>
    /// When set, SetDifficultyParams also applies the server wildlife mode; the Hard-difficulty
    /// damage scaling happens regardless.
    /// </summary>
    [SerializeField]
	private bool _applyDifficulty;
	/// <summary>
	/// Enables writing _debugWaypointType and _debugCurrentState and drawing the steering and
	/// waypoint rays.
	/// </summary>
	bool _debug;
	[SerializeField]
	private PiscusBehaviour _debugCurrentState;
	[SerializeField]
	private string _debugWaypointType;

	private PiscusManager _manager;

	[PREFAB_PROCESSOR_GetComponent, SerializeField]
	private InteractiveObject _interactiveObject;
	[PREFAB_PROCESSOR_GetComponent, SerializeField]
	private Rigidbody _rigidBody;
	[PREFAB_PROCESSOR_GetComponent, SerializeField]
	private Piscus_Animation _animation;

	private IPlayer _currentTarget;

	[Header("AVOIDANCE")]
	[SerializeField]
	private int _avoidanceRayDistance = 6;
	[SerializeField]
	private float _avoidanceRayWidth = 1f;
	[SerializeField]
	private LayerMask _avoidanceMask;

	/// <summary>
	/// Seconds since SteerAvoidance last found an obstacle, counted up only while below 30.
	/// CircleTarget skips choosing circle waypoints until this passes one second.
	/// </summary>
	private float _timeSinceLastAvoidance;

	[Header("MOVEMENT")]
	[SerializeField]
	private float _minSpeed = 3f;
	[SerializeField]
	private float _maxSpeed = 10f;
	/// <summary>
	/// Smoothed speed actually used for motion; _currentSpeed is the goal it eases toward.
	/// </summary>
	private float _lerpedSpeed;
	private float _currentSpeed;
	[SerializeField]
	private float _minExploreDepth = -30f;
	[SerializeField]
	private float _maxExploreDepth;
	/// <summary>
	/// Centre of the home area, always with y 0; waypoints are clamped horizontally to a circle of
	/// _biomeSize around it.
	/// </summary>
	private Vector3 _biomePosition;
	private float _biomeSize;

	private Vector3 _movementPosition;
	/// <summary>
	/// Distance from the creature to _movementPosition, recomputed by each state before its arrival
	/// check and also inside UPDATE_MOVEMENT on the host.
	/// </summary>
	private float _distanceToMovePos;
	[SerializeField]
	private float _waypointArrivalDist = 2f;
	/// <summary>
	/// Default step length for explore, bounds-return and raft or jump approach waypoints.
	/// </summary>
	private const float _waypointDistance = 12f;

	[Header("BEHAVIOUR")]
	[SerializeField]
	private float _circleRadius = 15f;
	[SerializeField]
	private float _maxCircleRadius = 30f;
	private float _currentCircleTime;
	[SerializeField]
	private float _randCircleFreq = 0.5f;
	/// <summary>
	/// Seconds a target may stay out of reach before CircleTarget gives up; zero or less disables
	/// the check.
	/// </summary>
	[SerializeField]
	private float _targetOutOfReachTime = -1f;
	/// <summary>
	/// Seconds of circling before the creature gives up and flees. A negative value disables the
	/// limit, and 0 stops SEARCH_FOR_PLAYER from engaging at all.
	/// </summary>
	[SerializeField]
	private float _circleTargetTime = -1f;
	[SerializeField]
	private bool _avoidRepellent = true;
	[SerializeField]
	private float _engagePlayerDistance = 10f;

	[Header("ATTACKING")]
	[SerializeField]
	private bool _canAttack;
	[SerializeField]
	private bool _canAttackRafts;
	[SerializeField]
	private bool _canAttackJump;
	[SerializeField]
	private bool _canAttackNudge;

	/// <summary>
	/// Set only when a water bite or jump attack is launched and cleared by FinishAttack; while it
	/// is set, damage causes no dodge.
	/// </summary>
	private IPlayer _currentAttackTarget;
	[SerializeField]
	private float _attackRate = 10f;
	[SerializeField]
	private float _aggression = 1f;
	[SerializeField]
	private float _normalAttackDamage = 100f;
	[SerializeField]
	private float _normalAttackCritDamage = 200f;

	/// <summary>
	/// Aggression meter kept in 0 to 1. It raises circling speed and radius and triggers
	/// Attempt_Attacks once it reaches 1.
	/// </summary>
	private float _attackPoints;

	private float _attackDamage;
	private float _attackCritDamage;
	/// <summary>
	/// Seconds since the last completed attack. Starting at 100 means the first attack is not
	/// blocked by the cooldown with the default _attackRate of 10.
	/// </summary>
	private float _lastAttack = 100f;
	[SerializeField]
	private Transform _mouthPosition;
	[SerializeField]
	private Transform _mouthPlayerPosition;
	[SerializeField]
	private float _attackEventChance = 0.3f;
	[SerializeField]
	private float _attackRaftForce = 10f;
	/// <summary>
	/// Seconds since the last nudge, counted up only while a nudge is possible; starting at 100
	/// means the first nudge needs no wait.
	/// </summary>
	private float _lastNudgeAttackTime = 100f;
	private float _attackingTimer;
	/// <summary>
	/// Seconds the target has spent outside the creature's forward arc during attack attempts; past
	/// 5, the circling step turns the creature around.
	/// </summary>
	private float _targetBehindBossTimer;
	private float _wayPointStuckTime;
	private float _underTerrainTime;
	private float _targetOutOfReachTimer;
	private float _fleeTimer;
	private float _rayRightAngle = 20f;
	private float _rayLeftAngle = 20f;
	[Header("EVENTS")]
	public UnityEngine.Events.UnityEvent EnteredTargetProximity;
	public UnityEngine.Events.UnityEvent LeftTargetProximity;
	public UnityEngine.Events.UnityEvent AttackedPlayer;


	Vector3 IPlayerProximityHandler.Position => transform.position;
	float IPlayerProximityHandler.ProximityDistance => _engagePlayerDistance;
	bool IPlayerProximityHandler.InProximity { get; set; }
	/// <summary>
	/// Records that this creature incremented the target's IsBusy, so unfreezing decrements it at
	/// most once and never without a prior freeze.
	/// </summary>
	private bool _playerFreezed;
	private bool _jumped;
	private float _jumpTimer;
	private float _outOfBoundsTimer;
	/// <summary>
	/// Grows while both side rays hit and shrinks otherwise. It both slows the creature in
	/// UPDATE_MOVEMENT and locks in a turn direction.
	/// </summary>
	private float _cornerTrapTimer;
	private bool hit_Left;
	private bool hit_Right;
	private bool hit_Forward;
	private bool hit_ForwardUp;
	private bool selectTurnLeft;
	private bool selectTurnRight;
	/// <summary>
	/// Steering weights run from 1 for a hit at the ray origin down to 0.05 at full ray length, and
	/// are 0 when the ray misses.
	/// </summary>
	private float hit_Left_Weight;
	private float hit_Right_Weight;
	private float newInputSteer;

	void IPlayerProximityHandler.OnEnteredPlayerProximity(PlayerData playerData)
	{
		EnteredTargetProximity?.Invoke();
	}
	void IPlayerProximityHandler.OnLeftPlayerProximity(PlayerData playerData)
	{
		LeftTargetProximity?.Invoke();
	}
#pragma warning restore

	public PiscusManager Manager
	{
		get
		{
			return _manager;
		}
		set
		{
			_manager = value;
		}
	}
	public Piscus_Animation Animation
	{
		get
		{
			return _animation;
		}
	}

	public IPlayer CurrentTarget
	{
		get
		{
			return _currentTarget;
		}
		set
		{
			_currentTarget = value;
		}
	}

	public float AvoidanceRayWidth
	{
		get
		{
			return _avoidanceRayWidth;
		}
	}

	public float MinSpeed
	{
		get
		{
			return _minSpeed;
		}
	}

	public float MaxSpeed
	{
		get
		{
			return _maxSpeed;
		}
	}

	public float CurrentSpeed
	{
		get
		{
			return _currentSpeed;
		}
		set
		{
			_currentSpeed = value;
		}
	}

	public Vector3 BiomePosition
	{
		get
		{
			return _biomePosition;
		}
		set
		{
			_biomePosition = value;
		}
	}

	public float BiomeSize
	{
		get
		{
			return _biomeSize;
		}
		set
		{
			_biomeSize = value;
		}
	}

	public Vector3 MovementPosition
	{
		get
		{
			return _movementPosition;
		}
		set
		{
			_movementPosition = value;
		}
	}

	public float CircleRadius
	{
		get
		{
			return _circleRadius;
		}
	}

	public float MaxCircleRadius
	{
		get
		{
			return _maxCircleRadius;
		}
	}

	public bool CanAttack
	{
		get
		{
			return _canAttack;
		}
	}

	public bool CanAttackRafts
	{
		get
		{
			return _canAttackRafts;
		}
	}

	public bool CanAttackJump
	{
		get
		{
			return _canAttackJump;
		}
	}

	public bool CanAttackNudge
	{
		get
		{
			return _canAttackNudge;
		}
	}

	public IPlayer CurrentAttackTarget
	{
		get
		{
			return _currentAttackTarget;
		}
		set
		{
			_currentAttackTarget = value;
		}
	}

	public float EngagePlayerDistance
	{
		get
		{
			return _engagePlayerDistance;
		}
		set
		{
			_engagePlayerDistance = value;
		}
	}

	public float LastAttack
	{
		get { return _lastAttack; }
		set { _lastAttack = value; }
	}

	public event Action Awakened;
	protected virtual void OnAwakened()
	{
		Awakened?.Invoke();
	}

	public event Action Attacked;
	protected virtual void OnAttacked()
	{
		Attacked?.Invoke();
	}

	public event Action AttackedRaft;
	protected virtual void OnAttackedRaft()
	{
		AttackedRaft?.Invoke();
	}

	public event Action Jumped;
	protected virtual void OnJumped()
	{
		Jumped?.Invoke();
	}

	public event Action Landed;
	protected virtual void OnLanded()
	{
		Landed?.Invoke();
	}

	private void Awake()
	{
		_rigidBody.isKinematic = true;
	}

	/// <summary>
	/// Initialize runs before the disconnect listener is added; OnDestroy removes the same
	/// listener.
	/// </summary>
	protected virtual void Start()
	{
		Initialize();
		Prinelix.Events.EventManager.AddListener<Renmelia.PlayerDisconnectedEvent>(EventManager_PlayerDisconnected);
	}

	/// <summary>
	/// Registers with the inspection and proximity managers when they exist. It then sets the home
	/// area before SetDifficultyParams and finally enters Explore, whose first waypoint is clamped
	/// to that home area.
	/// </summary>
	protected virtual void Initialize()
	{
		_rigidBody.isKinematic = true;
		PiscusInspectionManager.Instance?.piscuses.Add(this);
		PlayerProximityManager.Instance?.Subcribe(this);

		Setup_Position();
		SetDifficultyParams();
		CurrentState = PiscusBehaviour.Explore;
	}

	/// <summary>
	/// Damage is reset from the normal values on each call, so calling again never compounds the
	/// 1.2 factor; on Hard, 100 and 200 become 120 and 240. Passive wildlife turns off bite, jump
	/// and raft attacks but leaves nudges enabled, and it sets a 240-second circling limit only
	/// when none was configured.
	/// </summary>
	public void SetDifficultyParams()
	{
		_attackDamage = _normalAttackDamage;
		_attackCritDamage = _normalAttackCritDamage;

		if (PlayerUtilities.GetServerGameDifficulty() == EGameDifficultyMode.Hard)
		{
			_attackDamage = _normalAttackDamage * 1.2f;
			_attackCritDamage = _normalAttackCritDamage * 1.2f;
		}

		if (!_applyDifficulty)
		{
			return;
		}

		if (PlayerUtilities.GetServerWildlifeMode() == EGameWildlifeMode.Passive)
		{
			_canAttack = false;
			_canAttackJump = false;
			_canAttackRafts = false;

			if (_circleTargetTime == -1)
			{
				_circleTargetTime = 4f * 60f;
			}
		}
	}

	/// <summary>
	/// FinishAttack with destroyed set releases a frozen player and clears targets without choosing
	/// a new state or searching for a player again.
	/// </summary>
	private void OnDestroy()
	{
		Prinelix.Events.EventManager.RemoveListener<Renmelia.PlayerDisconnectedEvent>(EventManager_PlayerDisconnected);

		FinishAttack(false, true);
		PiscusInspectionManager.Instance?.piscuses.Remove(this);
		PlayerProximityManager.Instance?.Unsubscribe(this);
		Awakened = null;
		Attacked = null;
		AttackedRaft = null;
		Jumped = null;
		Landed = null;
		AttackedPlayer.RemoveAllListeners();
		AttackedPlayer = null;
	}

	/// <summary>
	/// With a manager, the creature is moved onto the manager and uses the manager's horizontal
	/// position as the home centre, leaving BiomeSize as already set. Without one, the creature
	/// stays put, uses its own position, and takes a radius of 50.
	/// </summary>
	public void Setup_Position()
	{
		if (_manager != null)
		{
			_biomePosition = new Vector3(_manager.transform.position.x, 0f, _manager.transform.position.z);
			transform.position = _manager.transform.position;
		}
		else
		{
			_biomePosition = new Vector3(transform.position.x, 0f, transform.position.z);
			BiomeSize = 50;
		}
	}

	/// <summary>
	/// Only the host ticks the cooldown, runs the avoidance, bounds and stuck checks, and decides
	/// the speed. It publishes speed and waypoint in the networked state, and clients take both
	/// from there, so the smoothing, turning and animation below run from the same inputs on every
	/// peer.
	/// </summary>
	protected virtual void UPDATE_MOVEMENT(bool checkAvoidance = true)
	{
		float timeDelta = FixedTime.TimeStep(this);
		float setSpeed = 0f;

		if (!MPExtensions.IsClient(Prinelix.Game.Mode))
		{

			// The cooldown advances only while it is active, so _lastAttack stops growing once it
			// reaches _attackRate.
			if (CheckAttackTimer())
			{
				_lastAttack += timeDelta;
			}

			if (checkAvoidance)
			{
				SteerAvoidance();
			}

			_distanceToMovePos = (transform.position - _movementPosition).magnitude;

			CheckWaypointBounds();

			CheckWaypointStuck();

			// A trapped creature slows toward 0.2: with _currentSpeed 10 and _cornerTrapTimer 0.5,
			// this gives Lerp(10, 0.2, 0.5) = 5.1, and at a timer of 1 or more the result is 0.2.
			float cornerTrapLerped = Mathf.Lerp(_currentSpeed, 0.2f, Mathf.Clamp01(_cornerTrapTimer));

			setSpeed = _cornerTrapTimer > 0f ? cornerTrapLerped : _currentSpeed;

			((Photon.Bolt.IPiscus_CreatureState)state).CurrentSpeed = setSpeed;

			((Photon.Bolt.IPiscus_CreatureState)state).MovementPosition = _movementPosition;
		}
		else
		{
			setSpeed = ((Photon.Bolt.IPiscus_CreatureState)state).CurrentSpeed;

			_movementPosition = ((Photon.Bolt.IPiscus_CreatureState)state).MovementPosition;
		}

		// Speed eases toward the goal by 2 times the step of the remaining gap: at a 0.02 step,
		// going from 3 toward 10 closes 4 percent of the gap, about 0.28, per step.
		_lerpedSpeed = Mathf.Lerp(_lerpedSpeed, setSpeed, 2f * timeDelta);

		// Turn rate grows with speed: with speeds 3 to 10 and a lerped speed of 5, the factor is
		// 6, so at a 0.02 step the rotation moves 12 percent of the way toward facing the
		// waypoint.
		float speedMagnitude = 1f + Mathf.Clamp(_lerpedSpeed, _minSpeed, _maxSpeed);

		Quaternion attemptToFaceWaypoint =
			Quaternion.Lerp(transform.localRotation,
				Quaternion.LookRotation(_movementPosition - transform.position),
				speedMagnitude * timeDelta);

		// The creature only moves along its own forward axis, so reaching a waypoint depends on
		// the rotation turning it there.
		Vector3 movementAmount = transform.forward * _lerpedSpeed * timeDelta;

		Apply_Movement(attemptToFaceWaypoint, movementAmount);

		_animation.UpdateAnimation(_movementPosition, _lerpedSpeed, _minSpeed, _maxSpeed);
	}

	/// <summary>
	/// Only non-clients move the kinematic rigidbody, through MovePosition and MoveRotation.
	/// </summary>
	protected void Apply_Movement(Quaternion rotation, Vector3 velocity)
	{
		if (!MPExtensions.IsClient(Prinelix.Game.Mode))
		{
			_rigidBody.MoveRotation(rotation);
			_rigidBody.MovePosition(transform.position + velocity);
		}
	}

	protected override void ReplicantFixedUpdate()
	{
		if (LevelLoader.IsLoading()) { return; }

		if (_currentTarget != null && (PiscusBehaviour)CurrentState == PiscusBehaviour.AttackingPlayer) // ONLY THE ATTACKING PLAYER STATE NEEDS TO CONTINUALLY UPDATE TARGET POSITION, OTHER STATES THAT UPDATE MOVEMENT DO SO INDIRECTLY
		{
			BiteSnapUpdate();
		}

		UPDATE_MOVEMENT();
	}

	/// <summary>
	/// Places the held player at the mouth anchor, lifted by half their character height along the
	/// anchor's up axis, and copies the anchor's rotation, so the player rides along with the
	/// creature while grabbed.
	/// </summary>
	private void BiteSnapUpdate()
	{
		_currentTarget.transform.position = _mouthPlayerPosition.position + (_mouthPlayerPosition.up * (_currentTarget.Movement.GetCharacterHeight() / 2));
		_currentTarget.transform.rotation = _mouthPlayerPosition.transform.rotation;
	}

	/** EXPLORE **/
	protected IEnumerator Explore_EnterState()
	{
		// Explore enter: slow down, drop any target and pick a waypoint 12 units out.
		_currentSpeed = _minSpeed;
		_currentTarget = null;
		NewExploreWaypoint(_waypointDistance);
		yield break;
	}

	/// <summary>
	/// Replaces the waypoint whenever it is within _waypointArrivalDist, then looks for a player
	/// before moving.
	/// </summary>
	protected void Explore_FixedUpdate()
	{
		if (LevelLoader.IsLoading(this.gameObject))
		{
			return;
		}

		_distanceToMovePos = (transform.position - _movementPosition).magnitude;

		if (_distanceToMovePos < _waypointArrivalDist)
		{
			NewExploreWaypoint(_waypointDistance);
		}

		SEARCH_FOR_PLAYER();

		UPDATE_MOVEMENT();
	}

	/// <summary>
	/// Finds the closest player within _engagePlayerDistance. With none, it asks for Explore, which
	/// ReplicatedChangeState ignores when already exploring with the same target. A found player
	/// counts only inside the home circle, compared squared: with _biomeSize 50, the squared
	/// distance must be under 2500. Repellent on the target sends the creature to Flee instead of
	/// CircleTarget.
	/// </summary>
	protected virtual void SEARCH_FOR_PLAYER()
	{
		float distanceToPlayer;

		IPlayer foundPlayer = PlayerUtilities.FindClosestPlayer(transform.position, out distanceToPlayer, _engagePlayerDistance);

		if (foundPlayer.IsNullOrDestroyed())
		{
			ReplicatedChangeState(PiscusBehaviour.Explore, _currentTarget);
			return;
		}

		if ((foundPlayer.transform.position - _biomePosition).sqrMagnitude < _biomeSize.Sqr())
		{

			_currentTarget = foundPlayer;

			if (_circleTargetTime != 0f)
			{
				ReplicatedChangeState(CheckTargetRepellent() ? PiscusBehaviour.Flee : PiscusBehaviour.CircleTarget, _currentTarget);
			}
		}
	}
	/** CIRCLE TARGET **/
	protected virtual IEnumerator CircleTarget_EnterState()
	{
		// CircleTarget enter: with no target, fall back to Explore.
		if (_currentTarget == null)
		{
			CurrentState = PiscusBehaviour.Explore;
			yield break;
		}

		// Picks a point 100 units from the target on the creature's side at the creature's depth,
		// pulls it back to _maxCircleRadius from the target, then steps 6 units toward it. With a
		// target 20 units away and a radius of 30, the point lands 30 units from the target behind
		// the creature, and the waypoint lies 6 units out along that line.
		var avoidPos = Avoid(new Vector3(_currentTarget.transform.position.x, transform.position.y, _currentTarget.transform.position.z), 100f);

		Vector2 newWaypoint = ClampPositionToCircle(new Vector2(_currentTarget.transform.position.x, _currentTarget.transform.position.z), _maxCircleRadius, new Vector2(avoidPos.x, avoidPos.z));

		Vector3 newWaypoint2 = new Vector3(newWaypoint.x, transform.position.y, newWaypoint.y) - transform.position;

		_movementPosition = transform.position + (newWaypoint2.normalized * 6f);

		_movementPosition = ClampToBounds(_movementPosition);

		if (_debug)
		{
			_debugWaypointType = "CircleEnter";
		}

		// Circle time restarts here, so the limit counts only circling since the last entry into
		// this state.
		_currentCircleTime = 0f;
		_currentSpeed = _minSpeed;
		yield break;
	}

	/// <summary>
	/// Each step checks the give-up conditions first. Only on reaching the waypoint does it
	/// re-check the player, update speed and pick the next circling waypoint; CalculateAttack and
	/// movement run every step.
	/// </summary>
	protected virtual void CircleTarget_FixedUpdate()
	{
		if (_currentTarget == null)
		{
			ReplicatedChangeState(PiscusBehaviour.Explore, _currentTarget);
			return;
		}

		if (CirclingTimerExpiry()) // CIRCLING TIME EXPIRY IS ONLY CHECKED WHILE CIRCLETARGET STATE IS ACTIVE, DOES NOT CONTINUE COUNTING WHILE ATTACKING/FLEEING ETC --> CURRENTCIRCLETIME RESET TO ZERO IN ENTER STATE
		{
			_currentSpeed = _minSpeed;
			ReplicatedChangeState(PiscusBehaviour.Flee, _currentTarget);
			return;
		}

		if (TargetOutOfReach())
		{
			_currentSpeed = _minSpeed;
			ReplicatedChangeState(PiscusBehaviour.Flee, _currentTarget);
			return;
		}

		float currentDistance = (transform.position - _currentTarget.transform.position).magnitude;

		_distanceToMovePos = (transform.position - _movementPosition).magnitude;

		if (_distanceToMovePos < _waypointArrivalDist)
		{
			// Re-searching can clear or swap the target, and returning on null avoids reading its
			// position below.
			SEARCH_FOR_PLAYER();

			if (_currentTarget == null)
			{
				return;
			}

			if (CheckTargetRepellent())
			{
				ReplicatedChangeState(PiscusBehaviour.Flee, _currentTarget);
				return;
			}

			// The bonus is clamped to 1, so speed stays between _minSpeed and _minSpeed + 1. With
			// speeds 3 to 10 and 0.1 attack points, Clamp01(0.7) gives 3.7; from about 0.143
			// points upward, speed stays at 4.
			float attackPercentOfSpeedDifference = Mathf.Clamp01((_maxSpeed - _minSpeed) * _attackPoints);
			float calculateModifiedSpeed = _minSpeed + attackPercentOfSpeedDifference;
			_currentSpeed = Mathf.Clamp(calculateModifiedSpeed, _minSpeed, _maxSpeed);

			if (_timeSinceLastAvoidance > 1f)
			{
				// Radius grows with aggression: with 15 and 30, 0.5 attack points gives 15 + 15 *
				// 0.5 = 22.5.
				float modifiedCircleRadiusWithAggression = _circleRadius + ((_maxCircleRadius - _circleRadius) * _attackPoints);
				Vector3 waypointDirection = transform.forward;

				if (UnityEngine.Random.value < _randCircleFreq && currentDistance > _circleRadius) // RANDOM DIRECTION WITHIN CIRCLE

				{
					float OutterCircle = UnityEngine.Random.value < 0.5 ? 1 : -1;

					// 50% chance to go behind outside of circle, every x seconds;  bias waypoint in chosen random direction and in direction of target

					Vector3 lerpPosition = Vector3.Lerp(waypointDirection, UnityEngine.Random.insideUnitSphere * OutterCircle, 0.4f);
					Vector3 avoidPosition = _currentTarget.transform.position + (lerpPosition * modifiedCircleRadiusWithAggression);
					// The waypoint is halfway between one unit ahead and the detour point, which
					// limits how sharply the creature turns.
					_movementPosition = Vector3.Lerp(transform.position + transform.forward, avoidPosition, 0.5f);

					_movementPosition = ClampToBounds(_movementPosition);

					if (_debug)
					{
						_debugWaypointType = "CircleRandom";
					}

				}
				else
				{

					if (_targetBehindBossTimer > 5f) // IF PLAYER TURNED AROUND BEHIND CREATURE FOR 5 SECONDS, WALK TO EXPOSE
					{
						// Turns back the way it came, 30 degrees to either side, then clears the
						// timer so the turn does not repeat on every step.
						waypointDirection = Quaternion.AngleAxis(UnityEngine.Random.value < 0.5 ? 30 : -30, Vector3.up) * -transform.forward;
						_targetBehindBossTimer = 0f;
					}
					// IF NOT AROUND RANDOM WAYPOINT, WALK IN FRONT OF TARGET
					Vector2 pointCenter = new Vector2(_currentTarget.transform.position.x, _currentTarget.transform.position.z);
					Vector3 calculatePos = transform.position + (waypointDirection * 6f);
					Vector2 point = new Vector2(calculatePos.x, calculatePos.z);

					Vector2 newWaypoint = ClampPositionToCircle(pointCenter, modifiedCircleRadiusWithAggression, point);

					float newY = Mathf.Lerp(_movementPosition.y, _currentTarget.transform.position.y, 8f * FixedTime.TimeStep(this)); // Lerp up or down with target depending on final position

					Vector3 newWaypoint2 = new Vector3(newWaypoint.x, newY, newWaypoint.y);

					_movementPosition = Vector3.Lerp(transform.position + transform.forward, newWaypoint2, 0.5f);

					_movementPosition = ClampToBounds(_movementPosition);

					if (_debug)
					{
						_debugWaypointType = "Circle";
					}
				}
			}
			else
			{
				NewExploreWaypoint(6f); // PICKED POINT TO CIRCLE UNREACHABLE, REDIRECT TO NEW EXPLORE WAYPOINT
			}
		}

		CalculateAttack();

		UPDATE_MOVEMENT();
	}

	/// <summary>
	/// Counts on every call, so it must be called once per circling step; with the default negative
	/// limit it never fires. When it fires, the count restarts.
	/// </summary>
	private bool CirclingTimerExpiry()
	{
		_currentCircleTime += FixedTime.TimeStep(this);

		if (_circleTargetTime > 0f && _currentCircleTime > _circleTargetTime)
		{
			_currentCircleTime = 0f;
			return true;
		}

		return false;
	}

	/// <summary>
	/// Attack points rise by _aggression * 0.01 per second, so with aggression 1 the meter fills in
	/// 100 seconds and stays clamped at 1. Once full, Attempt_Attacks is tried every step until a
	/// completed attack lets FinishAttack reset it. Nudges are tried only while the meter is not
	/// full.
	/// </summary>
	private void CalculateAttack()
	{
		if (!_canAttack)
		{
			return;
		}

		_attackPoints += _aggression * 0.01f * FixedTime.TimeStep(this);
		_attackPoints = Mathf.Clamp01(_attackPoints);

		if (_attackPoints >= 1f)
		{
			Attempt_Attacks();
			return;
		}

		if (_canAttackNudge)
		{
			Attempt_Player_Attack_Nudge();
		}
	}

	/// <summary>
	/// Chooses one attack kind from where the target is: a swimming player gets the water bite, a
	/// player on a platform gets a raft attack when allowed, and any other player gets a jump
	/// attack when allowed and validated.
	/// </summary>
	protected virtual void Attempt_Attacks()
	{
		if (_currentTarget == null)
		{
			return;
		}

		if (_currentTarget.Movement.InWater)
		{
			Attempt_Attack_Player_InWater();
			return;
		}

		if (_canAttackRafts && _currentTarget.Movement.ActivePlatform != null) // IF TARGET IS ON RAFT OR SURFACE
		{
			Attempt_Attack_Raft();
			return;
		}

		if (_canAttackJump && Validate_Jump_Attack() == true)
		{
			Attempt_Attack_Jump();
		}
	}

	/// <summary>
	/// Nudges need the target in water, more than 10 seconds since the last nudge and more than 5
	/// seconds since the last full attack. The nudge timer counts up only until it passes 30.
	/// </summary>
	private void Attempt_Player_Attack_Nudge()
	{
		if (_currentTarget == null)
		{
			return;
		}
		if (!_currentTarget.Movement.InWater)
		{
			return;
		}

		if (_lastNudgeAttackTime < 30f)
		{
			_lastNudgeAttackTime += FixedTime.TimeStep(this);
		}

		if (_mouthPosition != null && _lastNudgeAttackTime > 10f && _lastAttack > 5f)
		{
			// Fires within 2.5 units of the mouth and within 120 degrees of facing; otherwise the
			// time counts toward _targetBehindBossTimer.
			if ((_mouthPosition.position - _currentTarget.transform.position).magnitude < 2.5f && Vector3.Angle(transform.forward, _currentTarget.transform.position - transform.position) < 120f)
			{
				// instant attacks from up close, prevents player from kiting forever
				_targetBehindBossTimer = 0f;
				ReplicatedAttack_Nudge();
			}
			else
			{
				_targetBehindBossTimer += FixedTime.TimeStep(this);
			}
		}
	}

	/// <summary>
	/// Pushes the player away from the mouth with strength 6 and deals 20 percent of _attackDamage:
	/// 20 normally, or 24 on Hard with the default values.
	/// </summary>
	public void Attack_Nudge()
	{
		Animation.Animation_Damage(_currentTarget.transform.position);

		Vector3 direction = _currentTarget.transform.position - _mouthPosition.position;

		_currentTarget.Movement.AddVelocity(direction, 6);

		_currentTarget.Statistics.ApplyDamage(_attackDamage * 0.2f, transform.position, "Shark Nudge");

		_lastNudgeAttackTime = 0f;
	}

	/// <summary>
	/// Aims where the target will be one second ahead by adding its velocity to its position. The
	/// attempt stops on cooldown, on an invalid attack position, or when the target is more than
	/// 100 degrees off the creature's forward axis, which also adds to _targetBehindBossTimer. A
	/// sphere cast toward the aim point blocks the attack only when it hits something other than
	/// the target or the creature itself.
	/// </summary>
	public void Attempt_Attack_Player_InWater(bool retaliation = false)
	{
		if (_currentTarget == null)
		{
			return;
		}

		if (CheckAttackTimer())
		{
			return;
		}

		Vector3 targetVelocity = _currentTarget.Movement.GetVelocity();

		Vector3 attackPosition = _currentTarget.transform.position + targetVelocity;

		if (!IsAttackPositionValid_Player_InWater(attackPosition))
		{
			return;
		}

		if (Vector3.Angle(transform.forward, _currentTarget.transform.position - transform.position) > 100f)
		{
			_targetBehindBossTimer += FixedTime.TimeStep(this);
			return;
		}
		else
		{
			_targetBehindBossTimer = 0f;
		}

		bool pathToTargetClear = true;

		RaycastHit hit;

		Vector3 targetDir = attackPosition - transform.position;
		if (Physics.SphereCast(transform.position, _avoidanceRayWidth, targetDir, out hit, targetDir.magnitude, _avoidanceMask, QueryTriggerInteraction.Ignore))
		{
			if (hit.collider.gameObject.transform != _currentTarget.transform && hit.collider.gameObject.transform != transform)
			{
				pathToTargetClear = false;
			}
		}

		if (pathToTargetClear)
		{
			_currentAttackTarget = _currentTarget;
			ReplicatedChangeState(PiscusBehaviour.AttackPlayer, _currentTarget);
		}
	}

	/// <summary>
	/// Subclasses may override this; here the predicted point must be below y 0.
	/// </summary>
	protected virtual bool IsAttackPositionValid_Player_InWater(Vector3 attackPosition)
	{
		return attackPosition.y < 0f;
	}

	/// <summary>
	/// Sets the bite waypoint at the target's position one second ahead, clamped to bounds.
	/// </summary>
	protected IEnumerator AttackPlayer_EnterState()
	{
		if (_currentTarget == null)
		{
			FinishAttack();
			yield break;
		}

		AttackedPlayer?.Invoke();

		Vector3 targetVelocity = _currentTarget.Movement.GetVelocity();
		_movementPosition = _currentTarget.transform.position + targetVelocity;

		_movementPosition = ClampToBounds(_movementPosition, false);

		if (_debug)
		{
			_debugWaypointType = "AttackPlayerEnter";
		}
		yield break;
	}

	protected void AttackPlayer_FixedUpdate()
	{
		if (_currentTarget == null)
		{
			ReplicatedFinishAttack();
			return;
		}

		// The bite animation plays on every step that the target is within 4.5 units of the mouth
		// during the approach.
		if ((_mouthPosition.position - _currentTarget.transform.position).magnitude < 4.5f)
		{
			ReplicatedPlayAnimation(ANIMATION_BITE);
		}

		float targetSpeed = _currentTarget.Movement.GetVelocity().magnitude;
		// Adding the target's speed and clamping always yields _maxSpeed: for example, 10 + 3 = 13
		// clamps to 10.
		_currentSpeed = _maxSpeed + targetSpeed;

		_currentSpeed = Mathf.Clamp(_currentSpeed, _minSpeed, _maxSpeed);

		_distanceToMovePos = (transform.position - _movementPosition).magnitude;

		// On reaching the aim point, a target within 3 units of the mouth and 90 degrees of facing
		// is grabbed with chance _attackEventChance (0.3 by default) or else bitten. Otherwise the
		// attack ends as a miss, which keeps the cooldown and attack points unchanged.
		if (_distanceToMovePos < _waypointArrivalDist)
		{
			if ((_mouthPosition.position - _currentTarget.transform.position).magnitude < 3f && Vector3.Angle(transform.forward, _currentTarget.transform.position - transform.position) < 90f)
			{
				if (UnityEngine.Random.value < _attackEventChance)
				{
					ReplicatedChangeState(PiscusBehaviour.AttackingPlayer, _currentTarget);
					return;
				}
				else
				{
					if (_currentTarget == null)
					{
						ReplicatedFinishAttack();
						return;
					}

					ReplicatedAttack_Player_Bite();
					return;
				}
			}
			else
			{
				FinishAttack();
			}
		}

		UPDATE_MOVEMENT();
	}

	/// <summary>
	/// When the state just set is AttackingPlayer, the attack continues as a grab, so the target
	/// and frozen controls are kept; any other exit ends the attack.
	/// </summary>
	protected IEnumerator AttackPlayer_ExitState()
	{
		if (!CurrentState.Equals(PiscusBehaviour.AttackingPlayer))
		{
			ReplicatedFinishAttack();
		}
		yield break;
	}

	/// <summary>
	/// Pushes the player away from the creature's centre, raises Attacked, and ends the attack as
	/// completed, which starts the cooldown and empties the attack points.
	/// </summary>
	public void Attack_Player_Bite(float force = 6f)
	{
		_currentTarget.Statistics.ApplyDamage(_attackDamage, transform.position, "Shark Bite");
		Vector3 direction = _currentTarget.transform.position - transform.position;
		_currentTarget.Movement.AddVelocity(direction, force);

		OnAttacked();

		FinishAttack(true);
	}

	/// <summary>
	/// Grab: freezes the player's movement and mouse look, applies bleeding and critical damage
	/// (200, or 240 on Hard with defaults), then swims off along explore waypoints while holding
	/// the player.
	/// </summary>
	protected IEnumerator AttackingPlayer_EnterState()
	{
		if (_currentTarget == null)
		{
			FinishAttack();
			yield break;
		}

		AttackedPlayer?.Invoke();

		FreezePlayerControls(true);

		Animation.Animation_Attacking();

		_currentTarget.Statistics.ApplyStatusEffect(StatusEffect.BLEEDING);

		_currentTarget.Statistics.ApplyDamage(_attackCritDamage, transform.position, "Shark Bite"); // Critical attack

		NewExploreWaypoint(_waypointDistance);

		OnAttacked();

		yield break;
	}

	protected void AttackingPlayer_FixedUpdate()
	{

		if (_currentTarget == null)
		{
			ReplicatedFinishAttack();
			return;
		}

		BiteSnapUpdate();

		_currentSpeed = _minSpeed; // Slow down to eat

		_distanceToMovePos = (transform.position - _movementPosition).magnitude;

		if (_distanceToMovePos < _waypointArrivalDist)
		{
			NewExploreWaypoint(_waypointDistance);
		}

		// After more than 5 seconds the player is pushed away and the grab ends as completed;
		// ReplicatedAddVelocity is used here so the push reaches other peers.
		_attackingTimer += FixedTime.TimeStep(this);

		if (_attackingTimer > 5f) // Cancel attack if it goes on too long...
		{
			_attackingTimer = 0f;

			Vector3 direction = _currentTarget.transform.position - transform.position;
			_currentTarget.Movement.ReplicatedAddVelocity(direction, 6);

			ReplicatedFinishAttack(true);
		}

		UPDATE_MOVEMENT();
	}

	protected IEnumerator AttackingPlayer_ExitState()
	{
		ReplicatedFinishAttack();
		yield break;
	}

	/// <summary>
	/// Works through the target's IsBusy counter so it adds to, rather than overwrites, any other
	/// holds on that player. Unfreezing restores mouse look only for the player object owned by
	/// this peer.
	/// </summary>
	private void FreezePlayerControls(bool freeze)
	{
		if (_currentTarget == null)
		{
			return;
		}


		if (freeze)
		{
			_playerFreezed = true;

			if (_currentTarget.Movement)
			{
				_currentTarget.Movement.IsBusy++;
				_currentTarget.PlayerCamera.MouseLook.enabled = false;
			}
		}
		else if (_playerFreezed)
		{
			_playerFreezed = false;

			if (_currentTarget.Movement)
			{
				_currentTarget.Movement.IsBusy--;
				_currentTarget.PlayerCamera.MouseLook.enabled = _currentTarget.IsOwner;
			}
		}
	}

	protected IEnumerator AttackRaft_EnterState()
	{

		// AttackRaft enter: needs a target standing on a platform. It aims one second ahead of the
		// platform's rigidbody velocity, or at the platform's position when it has no rigidbody.
		if (_currentTarget == null)
		{
			FinishAttack();
			yield break;
		}

		var objBelow = _currentTarget.Movement.ActivePlatform;

		if (objBelow == null)
		{
			FinishAttack();
			yield break;
		}

		AttackedPlayer?.Invoke();

		Vector3 targetVelocity = Vector3.zero;

		if (objBelow.GetComponent<Rigidbody>())
		{
			targetVelocity = objBelow.GetComponent<Rigidbody>().velocity;
		}
		else
		{
			UnityEngine.Debug.LogWarning("Piscus_Creature :: No Rigidbody found on Raft target");
		}

		_movementPosition = objBelow.transform.position + targetVelocity; // Hunt towards boat

		_movementPosition = ClampToBounds(_movementPosition);

		if (_debug)
		{
			_debugWaypointType = "AttackRaftEnter";
		}

		yield break;
	}

	/// <summary>
	/// Charges at full speed. On reaching the aim point, a platform within 3 units of the mouth
	/// receives an impulse of forward * _attackRaftForce plus 2 upward, applied at the mouth.
	/// Either way the attack then ends, and only a landed ram restarts the cooldown.
	/// </summary>
	protected void AttackRaft_FixedUpdate()
	{
		if (_currentTarget == null)
		{
			ReplicatedFinishAttack();
			return;
		}

		var objBelow = _currentTarget.Movement.ActivePlatform;

		if (objBelow == null)
		{
			ReplicatedFinishAttack();
			return;
		}

		_currentSpeed = _maxSpeed;

		if ((_mouthPosition.position - objBelow.transform.position).magnitude < 5f)
		{
			ReplicatedPlayAnimation(ANIMATION_BITE);
		}

		_distanceToMovePos = (transform.position - _movementPosition).magnitude;

		if (_distanceToMovePos < _waypointArrivalDist)
		{
			if ((_mouthPosition.position - objBelow.transform.position).magnitude < 3f)
			{

				if (objBelow.GetComponent<Rigidbody>())
				{
					objBelow.GetComponent<Rigidbody>().AddForceAtPosition(transform.forward * _attackRaftForce + Vector3.up * 2f, _mouthPosition.position, ForceMode.Impulse); // Attack Raft
				}

				OnAttackedRaft();

				_lastAttack = 0f;
			}

			ReplicatedFinishAttack();
		}

		UPDATE_MOVEMENT();
	}

	/// <summary>
	/// Raft attacks need the platform at y 5 or lower and the creature at least 3 units below it,
	/// with no terrain between them; anything within 3 units beneath the creature cancels the
	/// attempt. When the path is blocked, each reached waypoint is replaced by one 12 units ahead,
	/// pulled to within _maxCircleRadius of the platform and set 5 units below it.
	/// </summary>
	public void Attempt_Attack_Raft()
	{
		if (CheckAttackTimer())
		{
			return;
		}

		var objBelow = _currentTarget.Movement.ActivePlatform;

		if (objBelow == null)
		{
			return;
		}

		if (objBelow.transform.position.y > 5f)
		{
			return;
		}

		bool pathToRaftIsClear = transform.position.y < objBelow.transform.position.y - 3f;

		RaycastHit hit;

		Vector3 targetDir = objBelow.position - transform.position;
		if (Physics.SphereCast(transform.position, _avoidanceRayWidth, targetDir, out hit, targetDir.magnitude, 1 << Layers.TERRAIN, QueryTriggerInteraction.Ignore))
		{
			if (hit.collider)
			{
				pathToRaftIsClear = false;
			}
		}

		if (Physics.SphereCast(transform.position, _avoidanceRayWidth, -transform.up, out hit, 3f, _avoidanceMask, QueryTriggerInteraction.Ignore))
		{
			return;
		}

		if (pathToRaftIsClear)
		{
			ReplicatedChangeState(PiscusBehaviour.AttackRaft, _currentTarget);
			return;
		}

		_distanceToMovePos = (transform.position - _movementPosition).magnitude;

		if (_distanceToMovePos < _waypointArrivalDist)
		{
			Vector3 calculatePos = transform.position + (transform.forward * _waypointDistance); // Move around raft until vertical line is clear
			Vector2 destination = ClampPositionToCircle(new Vector2(objBelow.transform.position.x, objBelow.transform.position.z), _maxCircleRadius, new Vector2(calculatePos.x, calculatePos.z));
			_movementPosition = new Vector3(destination.x, objBelow.transform.position.y - 5f, destination.y);
			_movementPosition = ClampToBounds(_movementPosition);

			if (_debug)
			{
				_debugWaypointType = "AttackRaftPrep";
			}
		}
	}

	/// <summary>
	/// Rejects the jump during cooldown, without a target, with the target above y 4, or when
	/// terrain tagged Terrain lies within 8 units below the target's spot at y 0.
	/// </summary>
	private bool Validate_Jump_Attack()
	{
		if (CheckAttackTimer())
		{
			return false;
		}

		if (_currentTarget == null)
		{
			return false;
		}

		float maxHeight = 4f;

		if (_currentTarget.transform.position.y > maxHeight)
		{
			return false;
		}

		// Check beneath feet if the seabed is flat. Time to attack is 0.554s Prey: 20ms - 100ms. Jump height relates to swim speed. At max height it takes approx 0.177 seconds to fall to water level.
		RaycastHit hit;
		if (Physics.Raycast(new Vector3(_currentTarget.transform.position.x, 0f, _currentTarget.transform.position.z), Vector3.down, out hit, 8f, 1 << Layers.TERRAIN, QueryTriggerInteraction.Ignore))
		{

			if (hit.collider && hit.collider.gameObject.tag == "Terrain")
			{ // Target is close to shore - no jump attack
				return false;
			}
		}

		return true;
	}

	/// <summary>
	/// Each call first moves the waypoint to an approach point around the target and eases its
	/// depth toward -6.5, then launches only if every gate below passes.
	/// </summary>
	public void Attempt_Attack_Jump()
	{
		if (CheckAttackTimer())
		{
			return;
		}

		if (_currentTarget == null)
		{
			return;
		}

		Vector3 calculatePosition = transform.position + (transform.forward * _waypointDistance);
		Vector2 destination = ClampPositionToCircle(new Vector2(_currentTarget.transform.position.x, _currentTarget.transform.position.z), _maxCircleRadius, new Vector2(calculatePosition.x, calculatePosition.z)); // For approximate position before flying at target...
		_movementPosition = new Vector3(destination.x, Mathf.Lerp(_movementPosition.y, -6.5f, 8f * FixedTime.TimeStep(this)), destination.y);

		_movementPosition = ClampToBounds(_movementPosition);

		if (_debug)
		{
			_debugWaypointType = "JumpAttackPrep";
		}

		Vector3 ValidatePos = new Vector3(_currentTarget.transform.position.x, 0f, _currentTarget.transform.position.z);
		Vector3 ValidatePos2 = new Vector3(transform.position.x, 0f, transform.position.z);
		float ValidateDistance = Vector3.Distance(ValidatePos, ValidatePos2);

		// With _circleRadius 15, this returns for horizontal distances between 3 and 7.5.
		if (ValidateDistance < _circleRadius * 0.5f && ValidateDistance > _circleRadius * 0.2f)
		{ // Must be circling at a distance and not already moving in for a jump attack...
			return;
		}

		if (transform.position.y < -8f)
		{ // Cannot be too deep
			return;
		}

		if (transform.position.y > -1f)
		{ // Must be already under water
			return;
		}

		RaycastHit hit;
		// The path to the midpoint apex must be free of terrain.
		Vector3 jumpTarget = NewJumpWaypoint() - transform.position;
		if (Physics.SphereCast(transform.position, _avoidanceRayWidth, jumpTarget, out hit, jumpTarget.magnitude, 1 << Layers.TERRAIN, QueryTriggerInteraction.Ignore))
		{ // Cannot jump through the terrain
			if (hit.collider)
			{
				return;
			}
		}
		_currentAttackTarget = _currentTarget;
		ReplicatedChangeState(PiscusBehaviour.AttackJump, _currentTarget);
	}

	protected IEnumerator AttackJump_EnterState()
	{
		// Resets the jump phase so the first waypoint is the midpoint apex.
		_jumped = false;
		_jumpTimer = 0f;
		_movementPosition = NewJumpWaypoint();

		if (_debug)
		{
			_debugWaypointType = "JumpAttack";
		}

		AttackedPlayer?.Invoke();
		yield break;
	}

	/// <summary>
	/// Times out after 10 seconds. Avoidance is skipped so steering rays do not replace the jump
	/// waypoints, and the _distanceToMovePos read below is the value UPDATE_MOVEMENT just computed
	/// on the host. The first arrival, at the apex, starts the leap toward a point one unit above
	/// the target. The second arrival sets a landing waypoint and bites with force 10 if the mouth
	/// is within 2 units. Once the creature drops below y 0, the cooldown restarts and the attack
	/// ends.
	/// </summary>
	protected void AttackJump_Update()
	{
		_jumpTimer += FixedTime.TimeStep(this);

		if (_jumpTimer > 10f)
		{
			ReplicatedFinishAttack();
			return;
		}

		_currentSpeed = _maxSpeed * 2f; // Accelerate when jumping

		UPDATE_MOVEMENT(false);

		float mouthPositionDistance = (_currentTarget.transform.position - _mouthPosition.transform.position).magnitude;

		if (mouthPositionDistance < 5.5f)
		{
			ReplicatedPlayAnimation(ANIMATION_ATTACKING);
		}

		if (!_jumped)
		{
			if (_distanceToMovePos < _waypointArrivalDist)
			{
				_jumped = true;
				OnJumped();
				_movementPosition = _currentTarget.transform.position + Vector3.up * 1f;

				if (_debug)
				{
					_debugWaypointType = "JumpAttackPlayer";
				}
			}
		}
		else
		{
			if (_distanceToMovePos < _waypointArrivalDist)
			{

				_movementPosition = NewJumpLandWaypoint();

				if (_debug)
				{
					_debugWaypointType = "JumpAttackLand";
				}

				if (mouthPositionDistance < 2f)
				{ // on the way down the players can't be grabbed
					ReplicatedPlayAnimation(ANIMATION_ATTACKING);
					if (_currentTarget == null)
					{
						ReplicatedFinishAttack();
						return;
					}

					ReplicatedAttack_Player_Bite(10f);
					return;
				}
			}

			if (transform.position.y < 0f)
			{ // Back under the water...

				_lastAttack = 0f;

				ReplicatedFinishAttack();

				OnLanded();
			}
		}
	}

	/// <summary>
	/// Landing point 10 units ahead at depth -10.
	/// </summary>
	private Vector3 NewJumpLandWaypoint()
	{
		Vector3 targetPos = transform.position + (transform.forward * 10f);
		targetPos.y = -10f;
		return targetPos;
	}

	/// <summary>
	/// Horizontal midpoint between target and creature, raised to y 2: a creature at (0, -5, 0) and
	/// a target at (10, 0, 0) give (5, 2, 0).
	/// </summary>
	private Vector3 NewJumpWaypoint()
	{
		Vector3 ValidatePos = new Vector3(_currentTarget.transform.position.x, 0f, _currentTarget.transform.position.z);
		Vector3 ValidatePos2 = new Vector3(transform.position.x, 0f, transform.position.z);
		Vector3 distanceMidPoint = Vector3.Lerp(ValidatePos, ValidatePos2, 0.5f);
		return distanceMidPoint + Vector3.up * 2f;
	}

	/// <summary>
	/// Order matters. Controls are unfrozen before the target is cleared because
	/// FreezePlayerControls needs _currentTarget, and the next state is chosen from the target
	/// before it is cleared: CircleTarget if there was one, Explore otherwise. A completed attack
	/// sets a waypoint 6 units ahead and restarts the cooldown and attack points. On the master, a
	/// normal finish immediately searches again, which can restore a target.
	/// </summary>
	protected void FinishAttack(bool completedAttack = false, bool destroyed = false)
	{
		if (completedAttack)
		{
			_lastAttack = 0f;
			_attackPoints = 0f;
		}

		FreezePlayerControls(false);
		_animation.Animation_Attack_Complete();

		_currentSpeed = _maxSpeed; // Rush away after attack

		if (!destroyed)
		{
			CurrentState = _currentTarget == null ? PiscusBehaviour.Explore : PiscusBehaviour.CircleTarget;
		}

		if (_currentTarget != null && completedAttack)
		{
			_movementPosition = transform.position + (transform.forward * 6f);
			_movementPosition = ClampToBounds(_movementPosition);

			if (_debug)
			{
				_debugWaypointType = "FinishAttack";
			}
		}

		_currentAttackTarget = null;

		_currentTarget = null;

		if (!destroyed && MPExtensions.IsMaster(Prinelix.Game.Mode)) // IF THE ATTACK FAILED/PREEMPTIVELY ENDED, TRY TO FIND THE PLAYER AGAIN - this also helps to prevent tagging a null target when they have moved too far away during the attack
		{
			SEARCH_FOR_PLAYER();
		}
	}

	/** FLEE **/
	protected IEnumerator Flee_EnterState()
	{
		// Flee enter: with no target, explore instead. Otherwise head 6 units away from the target
		// with a random sideways offset; UnityEngine.Random.Range with integer bounds returns 1 to
		// 5, so the offset is at most 5 either way.
		if (_currentTarget == null)
		{
			CurrentState = PiscusBehaviour.Explore;
			yield break;
		}

		_movementPosition = Avoid(_currentTarget.transform.position, 6f, UnityEngine.Random.Range(1, 6));

		_movementPosition = ClampToBounds(_movementPosition);

		_fleeTimer = 0f;

		if (_debug)
		{
			_debugWaypointType = "EnterFleeAvoid";
		}

		yield break;
	}

	/// <summary>
	/// Flee ends after 30 seconds, when the target is lost, or once the target is farther than
	/// _engagePlayerDistance; each reached waypoint is replaced by a new flee point.
	/// </summary>
	protected void Flee_FixedUpdate()
	{
		_fleeTimer += FixedTime.TimeStep(this);

		if (_fleeTimer > 30f)
		{
			_fleeTimer = 0f;
			ReplicatedChangeState(PiscusBehaviour.Explore, _currentTarget);
			return;
		}

		if (_currentTarget == null)
		{
			ReplicatedChangeState(PiscusBehaviour.Explore, _currentTarget);
			return;
		}

		_distanceToMovePos = (transform.position - _movementPosition).magnitude;

		if (_distanceToMovePos < _waypointArrivalDist)
		{
			_movementPosition = Avoid(_currentTarget.transform.position, 6f, UnityEngine.Random.Range(1, 6));
			_movementPosition = ClampToBounds(_movementPosition);

			if (_debug)
			{
				_debugWaypointType = "FleeAvoid";
			}
		}

		if ((transform.position - _currentTarget.transform.position).magnitude > _engagePlayerDistance)
		{
			ReplicatedChangeState(PiscusBehaviour.Explore, _currentTarget);
		}

		UPDATE_MOVEMENT();
	}

	/// <summary>
	/// Hook for subclasses, called from Die_EnterState before the 4-second wait.
	/// </summary>
	protected virtual void Die()
	{

	}

	/// <summary>
	/// Starts the dead animation, runs Die, waits 4 seconds, then disintegrates the interactive
	/// object when it implements IDisintegratable and destroys it otherwise.
	/// </summary>
	public IEnumerator Die_EnterState()
	{
		Animation.AnimatorController.SetTrigger("Dead");

		Die(); // Spawn Dead Shark, Xmas Gift etc before destroy

		yield return new WaitForSeconds(4f);

		var disintegratable = _interactiveObject as IDisintegratable;

		if (!disintegratable.IsNullOrDestroyed())
		{
			disintegratable.Disintegrate();
		}
		else
		{
			_interactiveObject.Destroy();
		}
	}

	public void Damaged(IBase sender, IBaseActionEventData data)
	{
		// Health is lowered here before ApplyDamage reads it.
		_interactiveObject.HealthPoints -= data.Value;
		ApplyDamage(data.Value);
	}

	/// <summary>
	/// With no current target, this returns before any reaction or death check. At zero health,
	/// passing finishAttack true while grabbing releases the player before dying. During an attack,
	/// damage is otherwise ignored. Outside one, the creature dodges, and if it can attack it
	/// retaliates half the time. The retaliation runs before the cooldown is cleared, so it fires
	/// only if the cooldown had already ended. Afterwards the cooldown is over and the points stay
	/// full, so the next circling step attacks. Creatures that cannot attack flee.
	/// </summary>
	public virtual void ApplyDamage(float damageTaken)
	{
		if (_currentTarget == null)
		{
			return;
		}

		Animation.Animation_Damage(_currentTarget.transform.position);

		if (_interactiveObject.HealthPoints <= 0f)
		{
			if (CurrentState.Equals(PiscusBehaviour.AttackingPlayer))
			{
				ReplicatedChangeState(PiscusBehaviour.Die, _currentTarget, true);
				return;
			}
			ReplicatedChangeState(PiscusBehaviour.Die, _currentTarget);
			return;
		}

		if (_currentAttackTarget != null)
		{
			return; // Already attacking...
		}

		Damage_Avoid();

		if (_canAttack)
		{
			if (UnityEngine.Random.value < 0.5f) // 50% chance it will Attack back on damage
			{
				_attackPoints = 1f;
				Attempt_Attack_Player_InWater(true);
			}

			_lastAttack = _attackRate; // Skip the cooldown for attack! Attacking can be frustrating when fleeing between incoming missiles, so avoid fleeing

			_attackPoints += _aggression * 0.05f;
			_attackPoints = Mathf.Clamp01(_attackPoints);
		}
		else
		{
			CurrentState = PiscusBehaviour.Flee;
		}
	}

	/// <summary>
	/// Runs at full speed toward a point 10 units away from where the target will be in one second.
	/// </summary>
	protected virtual void Damage_Avoid()
	{
		_currentSpeed = _maxSpeed;

		_movementPosition = Avoid(_currentTarget.transform.position + _currentTarget.Movement.GetVelocity(), 10, 1);

		_movementPosition = ClampToBounds(_movementPosition);

		if (_debug)
		{
			_debugWaypointType = "DamageAvoid";
		}
	}

	private bool CheckTargetRepellent()
	{
		// Repellent only matters when _avoidRepellent is set and a target exists.
		return _avoidRepellent && _currentTarget != null && _currentTarget.Statistics.HasStatusEffect(StatusEffect.SHARK_REPELLENT);
	}

	/// <summary>
	/// Outside the home circle, each reached waypoint is replaced by one 12 units toward the
	/// centre, and more than 10 seconds outside teleports the creature to the centre.
	/// </summary>
	private void CheckWaypointBounds()
	{
		if ((transform.position - _biomePosition).magnitude > BiomeSize)
		{
			_outOfBoundsTimer += FixedTime.TimeStep(this);

			if (_distanceToMovePos < _waypointArrivalDist)
			{
				Vector3 step = (_biomePosition - transform.position).normalized;
				_movementPosition = transform.position + (step * _waypointDistance);
				_movementPosition = ClampToBounds(_movementPosition);

				if (_debug)
				{
					_debugWaypointType = "BiomeCenterDirection";
				}
			}
		}
		else
		{
			_outOfBoundsTimer = 0f;
		}

		if (_outOfBoundsTimer > 10f)
		{
			ResetPosition();
		}
	}

	/// <summary>
	/// Moves the creature to the home centre, which has y 0, and picks a new explore waypoint.
	/// </summary>
	private void ResetPosition()
	{
		transform.position = _biomePosition;
		NewExploreWaypoint(_waypointDistance);
	}

	/// <summary>
	/// Spending more than 10 seconds within 5 units of the waypoint sets the distance to 0, so
	/// arrival checks that read _distanceToMovePos before it is next recomputed treat the waypoint
	/// as reached.
	/// </summary>
	private void CheckWaypointStuck()
	{
		if (_distanceToMovePos < 5f)
		{
			_wayPointStuckTime += FixedTime.TimeStep(this);
		}
		else
		{
			_wayPointStuckTime = 0f;
		}

		if (_wayPointStuckTime > 10)
		{
			_wayPointStuckTime = 0f;
			_distanceToMovePos = 0f;
		}
	}

	/// <summary>
	/// True means the cooldown is still running, and the attack attempts bail out on true.
	/// </summary>
	public bool CheckAttackTimer()
	{
		if (_lastAttack < _attackRate)
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Casts three spheres from just below the centre: left and right at 20 degrees out to
	/// _avoidanceRayDistance, and forward to 1.5 times that, truncated to an int (9 with the
	/// default 6). Any hit replaces the waypoint with a short steering point.
	/// </summary>
	private void SteerAvoidance()
	{
		Vector3 forward = transform.forward;
		Vector3 pos = transform.position + -transform.up * 0.2f;
		RaycastHit hit;
		//	distance to look ahead
		int hitForwardRange = (int)(_avoidanceRayDistance * 1.5f);

		if (Physics.SphereCast(pos, _avoidanceRayWidth,
			Quaternion.AngleAxis(-_rayLeftAngle, transform.up) * forward,
			out hit, _avoidanceRayDistance, _avoidanceMask, QueryTriggerInteraction.Ignore))
		{
			// A hit at 3 of 6 units gives Lerp(1, 0.05, 0.5) = 0.525.
			hit_Left_Weight = Mathf.Lerp(1f, 0.05f, hit.distance / _avoidanceRayDistance);
			hit_Left = true;
		}
		else
		{
			hit_Left_Weight = 0;
			hit_Left = false;
		}
		if (Physics.SphereCast(pos, _avoidanceRayWidth,
			Quaternion.AngleAxis(_rayRightAngle, transform.up) * forward,
			out hit, _avoidanceRayDistance, _avoidanceMask, QueryTriggerInteraction.Ignore))
		{
			hit_Right_Weight = Mathf.Lerp(1f, 0.05f, hit.distance / _avoidanceRayDistance);
			hit_Right = true;
		}
		else
		{
			hit_Right_Weight = 0;
			hit_Right = false;
		}

		if (Physics.SphereCast(pos, _avoidanceRayWidth, forward, out hit, (float)hitForwardRange, _avoidanceMask, QueryTriggerInteraction.Ignore))
		{
			hit_Forward = true;
		}
		else
		{
			hit_Forward = false;
		}

		if (_timeSinceLastAvoidance < 30f)
		{
			_timeSinceLastAvoidance += FixedTime.TimeStep(this);
		}

		// Terrain above the creature, found by casting down from 20 units up, counts as being
		// under terrain; the count clears only when no side or forward ray hits.
		if (Physics.Raycast(pos + Vector3.up * 20f, -Vector3.up, out hit, 20f, 1 << Layers.TERRAIN, QueryTriggerInteraction.Ignore))
		{
			_underTerrainTime += FixedTime.TimeStep(this);
		}
		else if (!hit_Left && !hit_Right && !hit_Forward)
		{
			_underTerrainTime = 0f;
		}

		// After 5 seconds under terrain, steering is skipped and the corner trap cleared; after 60
		// seconds, the creature is sent back to the home centre.
		if (_underTerrainTime > 5f)
		{
			_cornerTrapTimer = 0f;

			if (_underTerrainTime > 60f)
			{
				_underTerrainTime = 0f;
				ResetPosition();
			}
			return;
		}

		if (hit_Left && hit_Right)
		{
			_cornerTrapTimer += FixedTime.TimeStep(this);

			// After half a second with both sides blocked, one turn direction is chosen and held
			// until the trap timer drops to 0.1 or both sides clear.
			if (_cornerTrapTimer > 0.5f && !selectTurnLeft && !selectTurnRight)
			{
				if (hit_Left_Weight > hit_Right_Weight)
				{
					selectTurnLeft = true;
				}
				else
				{
					selectTurnRight = true;
				}
			}
		}
		else
		{
			{
				if (_cornerTrapTimer > 0f)
				{
					_cornerTrapTimer -= FixedTime.TimeStep(this);
				}
			}
		}

		if ((!hit_Left && !hit_Right) || _cornerTrapTimer <= 0.1f)
		{
			selectTurnLeft = false;
			selectTurnRight = false;
		}

		if (hit_Left || hit_Right || hit_Forward)
		{
			_timeSinceLastAvoidance = 0f;

			// Steer is positive toward transform.right. Normally it is the left weight minus the
			// right weight; a locked turn uses their sum with a fixed sign, so the direction does
			// not flip from step to step.
			newInputSteer = hit_Left_Weight - hit_Right_Weight;

			if (selectTurnRight)
			{
				newInputSteer = hit_Left_Weight + hit_Right_Weight;
			}
			else if (selectTurnLeft)
			{
				newInputSteer = -(hit_Left_Weight + hit_Right_Weight);
			}
			newInputSteer = Mathf.Clamp(newInputSteer, -1f, 1f);

			// Example: an arrival distance of 2 gives 4 units ahead, and a steer of 0.525 adds 2.1
			// units to the right. The point keeps the creature's height, rising one unit along its
			// up axis when the forward ray hit.
			float distance = _waypointArrivalDist * 2;

			Vector3 newAvoidForward = forward * distance;
			Vector3 newAvoidRight = transform.right * (distance * newInputSteer);

			_movementPosition = transform.position + (newAvoidForward + newAvoidRight);
			_movementPosition.y = transform.position.y;

			if (hit_Forward)
			{
				_movementPosition += transform.up;

				if (_debug)
				{
					Debug.DrawRay(pos, forward * hitForwardRange + transform.up, Color.yellow);
				}
			}

			// Only depth is clamped here; the home circle is not applied to avoidance points.
			_movementPosition = ClampToBounds(_movementPosition, true, false);

			if (_debug)
			{
				_debugWaypointType = "Avoid";
			}
		}

		if (_debug)
		{
			_debugCurrentState = (PiscusBehaviour)CurrentState;

			Debug.DrawRay(transform.position, _movementPosition - transform.position, Color.green);

			Debug.DrawRay(transform.position, _biomePosition - transform.position, Color.red);

			if (hit_Left)
			{
				Debug.DrawRay(pos, Quaternion.AngleAxis(-_rayLeftAngle, transform.up) * forward * (_avoidanceRayDistance), Color.red);
			}
			else
			{
				Debug.DrawRay(pos, Quaternion.AngleAxis(-_rayLeftAngle, transform.up) * forward * (_avoidanceRayDistance), Color.white);
			}

			if (hit_Right)
			{
				Debug.DrawRay(pos, Quaternion.AngleAxis(_rayRightAngle, transform.up) * forward * (_avoidanceRayDistance), Color.red);
			}
			else
			{
				Debug.DrawRay(pos, Quaternion.AngleAxis(_rayRightAngle, transform.up) * forward * (_avoidanceRayDistance), Color.white);
			}

			if (hit_Forward)
			{
				Debug.DrawRay(pos, forward * (float)hitForwardRange, Color.red);
			}
			else
			{
				Debug.DrawRay(pos, Quaternion.AngleAxis(0f, transform.up) * forward * (float)hitForwardRange, Color.green);
			}
		}
	}

	/// <summary>
	/// Returns a point dist away from targetPos on the creature's side, plus a random sideways
	/// offset along transform.right in [-zigzag, zigzag]. When the creature sits exactly on
	/// targetPos, the away direction is zero and only the offset remains.
	/// </summary>
	public Vector3 Avoid(Vector3 targetPos, float dist = 6, float zigzag = 1)
	{
		Vector3 fromTarget = transform.position - targetPos;
		return transform.position + fromTarget.normalized * dist + transform.right * UnityEngine.Random.Range(-zigzag, zigzag);
	}

	/// <summary>
	/// Blends forward with a random direction (40 percent random), steps dist along the result,
	/// pulls it into the home circle and clamps depth.
	/// </summary>
	private void NewExploreWaypoint(float dist = 12)
	{
		float direction = UnityEngine.Random.value < 0.5 ? 1 : -1;
		// 50% chance to go behind outside of circle, every x seconds;  bias waypoint in chosen random direction and in direction of target
		Vector3 lerpPosition = Vector3.Lerp(transform.forward, UnityEngine.Random.insideUnitSphere * direction, 0.4f);
		Vector3 point1 = transform.position + lerpPosition * dist;
		Vector2 point2 = ClampPositionToCircle(new Vector2(_biomePosition.x, _biomePosition.z), _biomeSize, new Vector2(point1.x, point1.z));
		_movementPosition = new Vector3(point2.x, point1.y, point2.y);
		_movementPosition = ClampToBounds(_movementPosition);

		if (_debug)
		{
			_debugWaypointType = "Explore";
		}
	}

	/// <summary>
	/// Optionally clamps horizontally to the home circle, then clamps y between _minExploreDepth
	/// and an upper limit. With an ocean, the upper limit also stays below the lowest wave trough:
	/// level 0, a largest displacement of 1.5 and _maxExploreDepth 0 give min(0, -1.5 - 0) = -1.5,
	/// so y stays in [-30, -1.5] with the default minimum.
	/// </summary>
	public Vector3 ClampToBounds(Vector3 point, bool minClamp = true, bool boundsClamp = true)
	{
		Vector2 vector = boundsClamp ? ClampPositionToCircle(new Vector2(_biomePosition.x, _biomePosition.z), BiomeSize, new Vector2(point.x, point.z)) : new Vector2(point.x, point.z);

		Vector3 result = point;

		if (Ceto.Ocean.Instance != null)
		{
			float maxWaveHeight = Ceto.Ocean.Instance.FindMaxDisplacement(false);

			float lowestPossibleSurface = Ceto.Ocean.Instance.level - maxWaveHeight;

			// Don't go closer than maxExploreDepth to the water surface
			float depthFromSurface = Mathf.Min(_maxExploreDepth, lowestPossibleSurface - _maxExploreDepth);

			result.y = Mathf.Clamp(result.y, _minExploreDepth, depthFromSurface);
		}
		else
		{
			result.y = Mathf.Clamp(result.y, _minExploreDepth, _maxExploreDepth);
		}


		return new Vector3(vector.x, result.y, vector.y);
	}

	/// <summary>
	/// Points inside or on the circle come back unchanged; others are moved onto it along the line
	/// from the centre. For example, centre (0, 0), radius 10 and position (20, 0) give (10, 0).
	/// </summary>
	public Vector2 ClampPositionToCircle(Vector2 center, float radius, Vector2 position)
	{
		Vector2 from_center = position - center;
		float dist = from_center.magnitude;
		if (radius < dist)
		{
			Vector2 normalized = from_center / dist;
			position = center + (normalized * radius);
		}
		return position;
	}

	/// <summary>
	/// Returns true when there is no target. With a positive limit, a target on land (not in water
	/// and not on a platform) or outside the home circle adds to a timer. Reaching the limit
	/// returns true once and resets the timer, and any reachable step resets it as well.
	/// </summary>
	private bool TargetOutOfReach()
	{
		if (_currentTarget == null)
		{
			return true;
		}

		if (_targetOutOfReachTime <= 0f)
		{
			return false;
		}

		bool outOfReach = !_currentTarget.Movement.InWater && _currentTarget.Movement.ActivePlatform == null;

		if (Vector3.Distance(_currentTarget.transform.position, _biomePosition) > BiomeSize)
		{
			outOfReach = true;
		}

		if (outOfReach)
		{
			_targetOutOfReachTimer += FixedTime.TimeStep(this);

			if (_targetOutOfReachTimer >= _targetOutOfReachTime)
			{
				_targetOutOfReachTimer = 0f;
				return true;
			}
		}
		else
		{
			_targetOutOfReachTimer = 0f;
		}

		return false;
	}

	/// <summary>
	/// Ids other than the two constants fall through without playing anything.
	/// </summary>
	protected override void PlayAnimation(byte animationId)
	{
		switch (animationId)
		{
			case ANIMATION_BITE:
				{
					_animation.Animation_Bite();
				}
				break;
			case ANIMATION_ATTACKING:
				{
					_animation.Animation_Attacking();
				}
				break;
		}
	}

	public void PlayDamageAnimation(IPlayer Player)
	{
		if (Player != null)
		{
			_animation.Animation_Damage(Player.transform.position);
		}
	}

	public void ReplicatedFinishAttack(bool completedAttack = false, bool destroyed = false)
	{
		// The master posts the message, then every caller runs FinishAttack locally; peers run it
		// again when the message arrives.
		if (MPExtensions.IsMaster(Prinelix.Game.Mode))
		{
			new ReplicateFinishAttack { Animal = this, CompletedAttack = completedAttack, Destroyed = destroyed }.Post();
		}

		FinishAttack(completedAttack, destroyed);
	}

	public void ReplicatedAttack_Player_Bite(float force = 6f)
	{
		if (MPExtensions.IsMaster(Prinelix.Game.Mode))
		{
			new ReplicateAttackBite { Animal = this, Force = force }.Post();
		}
		Attack_Player_Bite(force);
	}

	public void ReplicatedAttack_Nudge()
	{
		if (MPExtensions.IsMaster(Prinelix.Game.Mode))
		{
			new ReplicateAttackNudge { Animal = this, CurrentTarget = _currentTarget }.Post();
		}
		Attack_Nudge();
	}

	public void ReplicatedPlayAnimation(byte animationId)
	{
		// Gated on IsServer rather than IsMaster; the animation always plays locally too.
		if (MPExtensions.IsServer(Prinelix.Game.Mode))
		{
			new ReplicateAnimations { AnimationId = animationId, StateMachine = this }.Post();
		}
		PlayAnimation(animationId);
	}

	/// <summary>
	/// Does nothing when target, state and finishAttack are all unchanged. FinishAttack runs before
	/// CurrentState is assigned, so NewState overrides whatever state FinishAttack picked. Clients
	/// take the target from the message, while callers in this class pass _currentTarget itself, so
	/// on the host it is already current.
	/// </summary>
	public void ReplicatedChangeState(PiscusBehaviour NewState, IPlayer currentTarget, bool finishAttack = false)
	{
		// Don't update if there is no reason to
		if (currentTarget == _currentTarget && NewState == (PiscusBehaviour)CurrentState && !finishAttack)
		{
			return;
		}
		if (MPExtensions.IsServer(Prinelix.Game.Mode))
		{
			new ReplicateState { NewState = NewState, StateMachine = this, CurrentTarget = currentTarget, FinishAttack = finishAttack }.Post();
		}
		if (finishAttack)
		{
			FinishAttack();
		}
		if (MPExtensions.IsClient(Prinelix.Game.Mode))
		{
			_currentTarget = currentTarget;
		}
		CurrentState = NewState;
	}

	public void EventManager_PlayerDisconnected(Renmelia.PlayerDisconnectedEvent disconnectedEvent)
	{
		EventManager_PlayerDisconnected_Core(disconnectedEvent);
	}
	/// <summary>
	/// A departing attack target ends the attack, which releases any grab and clears
	/// _currentTarget. A departing tracked target is dropped, and the creature returns to exploring
	/// if it is active.
	/// </summary>
	protected virtual void EventManager_PlayerDisconnected_Core(Renmelia.PlayerDisconnectedEvent disconnectedEvent)
	{
		if (_currentAttackTarget != null && PlayerUtilities.GetPlayerId_Safe(_currentAttackTarget) == disconnectedEvent.PlayerId)
		{
			FinishAttack();
		}

		if (_currentTarget != null && PlayerUtilities.GetPlayerId_Safe(_currentTarget) == disconnectedEvent.PlayerId)
		{
			_currentTarget = null;

			if (isActiveAndEnabled)
			{
				CurrentState = PiscusBehaviour.Explore;
			}
		}
	}
}
