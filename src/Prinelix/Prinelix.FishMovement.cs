using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Prinelix.Utilities;

namespace Prinelix
{
	/// <summary>
	/// Plain position and rotation used as the simulated target; the real transform is eased toward
	/// it.
	/// </summary>
	public class TransformProxy
	{
		public Vector3 position;
		public Quaternion rotation;

		public Vector3 up
		{
			get { return rotation * Vector3.up; }
		}

		public Vector3 down
		{
			get { return rotation * Vector3.down; }
		}

		public Vector3 left
		{
			get { return rotation * Vector3.left; }
		}

		public Vector3 right
		{
			get { return rotation * Vector3.right; }
		}

		public Vector3 forward
		{
			get { return rotation * Vector3.forward; }
		}

		public Vector3 back
		{
			get { return rotation * Vector3.back; }
		}

		public TransformProxy(Transform transform)
		{
			position = transform.position;
			rotation = transform.rotation;
		}
	}

	[RequireComponent(typeof(FishBase))]
	public class FishMovement : MonoBehaviour, IFixedTick, ITick
	{
		[SerializeField] private FishBase _fish;

		[SerializeField] private float _minSpeed = 1;
		[SerializeField] private float _maxSpeed = 2;
		[SerializeField] private float _minSteer = 1;
		[SerializeField] private float _maxSteer = 2;

		[SerializeField] private float _minWorldHeight; // absolute minimum y coord value fish are allowed to go to in world space (useful when having rivers and oceans, where fish should stay below the surface)
		[SerializeField] private float _maxWorldHeight; // absolute max y coord value fish are allowed to go to in world space (useful when having rivers and oceans, where fish should stay below the surface)
		[SerializeField] private float _waypointDistance = 3;
		[SerializeField] private float _waypointForwardBias = 0.5f;
		[SerializeField] private LayerMask _avoidanceMask;
		[SerializeField] private float _avoidanceRayLength = 0.7f;
		[SerializeField] private float _positionSmoothing = 10;
		[SerializeField] private float _rotationSmoothing = 7;

		private float _speed;
		private float _steer;
		private float _stuck;
		private float _originalSpeed;
		private float _originalSteer;
		private Vector3 _waypoint;
		private Vector3 _boundsCenter;
		private float _boundsRadius;
		private bool _hooked;
		private bool _validWaypoint;
		private TransformProxy _transformProxy;
        private bool _visible;

		private int _doAvoidanceFrame = -1;
		private static int _avoidanceGroups = 0;
		private const int AVOIDANCE_FRAMES_RANGE = 3; // number of frames to execute the avoidance

		private bool _hitForward;
		private bool _hitLeft;
		private bool _hitRight;
		private bool _hitDown;

		private const int MAX_WAYPOINT_ATTEMPTS = 12;
		private const float MIN_WAYPOINT_LENGTH = 1.0f;
		private const float MIN_WAYPOINT_DISTANCE = 0.02f;
		private const float AVOID_SPEED = 0.2f;
		private const float AVOID_STEER = 8;

		private System.Collections.Generic.List<Vector3> _waypointsCache;
		private static int MAX_WAYPOINTS_CACHE_COUNT = 10;

		private int _tickCount;
		private const int MAX_TICKS_TO_TELEPORT = 60;
		private static int MAX_TELEPORT_ATTEMPTS = 4; // how many times try to teleport the stuck fish before killing it
		private bool _teleportFlag;

		[SerializeField] UnityEvent _waypointFailed;

		/// <summary>
		/// Movement runs at a quarter of the fixed rate, so FixedTime.TimeStep is read as this
		/// object's step.
		/// </summary>
		FixedTickRate IFixedTick.Rate => FixedTickRate.Quarter;
		public bool Active => isActiveAndEnabled;

		private float DeltaTime => FixedTime.TimeStep(this);

		private void Awake()
		{
			_transformProxy = new TransformProxy(transform);
			_waypointsCache = new List<Vector3>();

			// One shared t keeps speed and steering linked: a fast fish also turns fast.
			float t = UnityEngine.Random.value;
			_speed = Mathf.Lerp(_minSpeed, _maxSpeed, t);
			_steer = Mathf.Lerp(_minSteer, _maxSteer, t);
			_originalSpeed = _speed;
			_originalSteer = _steer;
			_fish.Subscribed += Fish_Subscribed;
			_fish.LodChanged += Fish_LodChanged;
			_fish.Hooked += Fish_Hooked;
		}

		private void OnEnable()
		{
			// Fish are spread over three frame groups so only about a third raycast per frame;
			// e.g. the fourth enabled fish gets group 1.
			_doAvoidanceFrame = ++_avoidanceGroups % AVOIDANCE_FRAMES_RANGE;

			Ticker.Instance?.Add(this);
			FixedTicker.Instance?.Add(this);
		}

		private void OnDisable()
		{
			_doAvoidanceFrame = -1;
			_avoidanceGroups--;

			Ticker.Instance?.Remove(this);
			FixedTicker.Instance?.Remove(this);
		}

		private void OnDestroy()
		{
			_fish.Subscribed -= Fish_Subscribed;
			_fish.LodChanged -= Fish_LodChanged;
			_fish.Hooked -= Fish_Hooked;
		}

		public void Wake()
		{
			_waypointsCache.Clear();
			_tickCount = 0;
			_teleportFlag = false;
			enabled = true;
		}

		public void Sleep()
		{
			enabled = false;
		}

		void ITick.Tick()
		{
			_visible = _fish.FishRenderer.IsVisible();
		}

		void IFixedTick.FixedTick()
		{
			if (global::LevelLoader.IsLoading(gameObject))
				return;

			// Hidden or hooked fish do not move or count toward the stuck-at-spawn window.
			if (_hooked || !_visible)
				return;
			
			_tickCount++;
			DoMovement();
			DoAvoidance();
			CheckIfReachedWaypoint();
		}

		private void Fish_Subscribed(ICell cell)
		{
			_transformProxy.position = transform.position;
			_transformProxy.rotation = transform.rotation;

			_speed = _originalSpeed;
			_steer = _originalSteer;
			_boundsCenter = cell.Position;
			// The territory is a circle with half the cell's x size as radius around the cell
			// position.
			_boundsRadius = cell.Size.x / 2.0f;

			Wake();
			GetValidWaypoint();
		}

		private void Fish_LodChanged(int lod)
		{
		}

		private void Fish_Hooked(bool hooked)
		{
			_hooked = hooked;
		}

		private void DoMovement()
		{
			Vector3 direction = (_waypoint - _transformProxy.position).normalized;
			if (direction != Vector3.zero)
				_transformProxy.rotation = Quaternion.Lerp(_transformProxy.rotation, Quaternion.LookRotation(direction), DeltaTime * _steer);

			_transformProxy.position = _transformProxy.position + _transformProxy.forward * _speed * DeltaTime;

			transform.position = Vector3.Lerp(transform.position, _transformProxy.position, DeltaTime * _positionSmoothing);
			transform.rotation = Quaternion.Lerp(transform.rotation, _transformProxy.rotation, DeltaTime * _rotationSmoothing);
		}

		private void DoAvoidance()
		{
			// Once anything is hit, avoidance runs every tick until clear; otherwise only on this
			// fish's frame group.
			if (_hitForward || _hitLeft || _hitRight || _hitDown || Time.frameCount % AVOIDANCE_FRAMES_RANGE == _doAvoidanceFrame)
			{
				bool inLowerThanLake = _transformProxy.position.y < -0.4f;

				Vector3 eulerAngles = _transformProxy.rotation.eulerAngles;
				Quaternion rotation = _transformProxy.rotation;
				float rayLength = _avoidanceRayLength;

				_hitLeft = Physics.Raycast(_transformProxy.position, (_transformProxy.forward - _transformProxy.right).normalized, rayLength, _avoidanceMask);
				_hitRight = Physics.Raycast(_transformProxy.position, (_transformProxy.forward + _transformProxy.right).normalized, rayLength, _avoidanceMask);
				// Forward only counts as blocked when both diagonals are blocked, and it is
				// checked only then.
				_hitForward = _hitLeft && _hitRight && Physics.Raycast(_transformProxy.position, _transformProxy.forward, rayLength, _avoidanceMask);
				_hitDown = inLowerThanLake && Physics.Raycast(_transformProxy.position, (_transformProxy.forward - _transformProxy.up * _fish.GetBounds().size.y).normalized,
					rayLength, _avoidanceMask);

				if (_hitForward)
				{
					// A blocked front turns much harder, 2800 against 400 degrees times step and
					// steer, to swing clear.
					eulerAngles.y -= 2800 * FixedTime.TimeStep(this) * _steer;
					rotation.eulerAngles = eulerAngles;
					_transformProxy.rotation = rotation;
				}
				else if (_hitRight)
				{
					eulerAngles.y -= 400 * FixedTime.TimeStep(this) * _steer;
					rotation.eulerAngles = eulerAngles;
					_transformProxy.rotation = rotation;
				}
				else if (_hitLeft)
				{
					eulerAngles.y += 400 * FixedTime.TimeStep(this) * _steer;
					rotation.eulerAngles = eulerAngles;
					_transformProxy.rotation = rotation;
				}

				if (_hitDown && inLowerThanLake)
				{
					eulerAngles.x -= 100 * FixedTime.TimeStep(this) * _steer;
					rotation.eulerAngles = eulerAngles;
					_transformProxy.rotation = rotation;

					Vector3 position = _transformProxy.position;
					position.y += (100 * FixedTime.TimeStep(this) * 0.01f);
					_transformProxy.position = position;
				}
			}
		}

		private void CheckIfReachedWaypoint()
		{
			var distanceFromWaypoint = (_transformProxy.position - _waypoint).sqrMagnitude;

			// The acceptance radius grows with time spent stuck, so an unreachable waypoint is
			// eventually accepted.
			if (distanceFromWaypoint < PrinelixMath.Sqr(MIN_WAYPOINT_DISTANCE + _stuck))
			{
				_stuck = 0.0f;
				GetValidWaypoint();
			}
			else
				_stuck += DeltaTime;
		}

		private void AdjustSpeedAndTurningSpeed()
		{
			// adjust speed based on distance, so we gently slow down as we reach the waypoint
			float lerp = Mathf.Clamp01((_transformProxy.position - _waypoint).sqrMagnitude / PrinelixMath.Sqr(_waypointDistance));
			_speed = Mathf.Lerp(AVOID_SPEED, _originalSpeed, lerp);

			_steer = Mathf.Lerp(AVOID_STEER, _originalSteer, lerp);
		}

		public void HandleInitialStuck()
		{
			// It is possible for waypoint generation to fail/be stuck only when looking for initial waypoint, most likely at spawn
			// try to teleport at safe location closer to the center, and reduce the complexity of waypoint generation
			if (_teleportFlag && _waypointsCache.Count <= 0)
			{
				Destroy(gameObject);
				return;
			}

			if (_waypointsCache.Count <= 0)
			{
				Vector3 candidatePosition = transform.position;
				for (int i = 0; i < MAX_TELEPORT_ATTEMPTS; i++)
				{
					candidatePosition = new Vector3(
						UnityEngine.Random.Range(_boundsCenter.x - _boundsRadius, _boundsCenter.x + _boundsRadius),
						UnityEngine.Random.Range(_minWorldHeight + _fish.GetBounds().extents.y, _maxWorldHeight - _fish.GetBounds().extents.y),
						UnityEngine.Random.Range(_boundsCenter.z - _boundsRadius, _boundsCenter.z + _boundsRadius));

					// Find terrain and adjust position
					RaycastHit hit;
					// Casting down from a height of 10 finds the ground; a candidate with no
					// ground below is taken as is.
					if (Physics.Linecast(new Vector3(candidatePosition.x, 10, candidatePosition.z), candidatePosition, out hit, _avoidanceMask))
					{
						candidatePosition.y = hit.point.y + _fish.GetBounds().extents.y;
						// ensure it is within its set max and min technological cap
						if (candidatePosition.y > _minWorldHeight && candidatePosition.y < _maxWorldHeight)
						{
							_teleportFlag = true;
							break;
						}
					}
					else
					{
						_teleportFlag = true;
						break;
					}
				}

				if (_teleportFlag)
				{
					transform.position = candidatePosition;
					_transformProxy.position = candidatePosition;
				}
				else
				{
					Destroy(gameObject);
					return;
				}

				// 11 of 12 attempts gives the strongest centre bias and the shortest step.
				GenerateWaypoint(11);
				AdjustSpeedAndTurningSpeed();
			}
		}

		public void DoBacktracking()
		{
			// pick the last point of the cache
			 if (_waypointsCache.Count <= 0)
			{
				GenerateWaypoint(11);
				AdjustSpeedAndTurningSpeed();
				return;
			}

			 _waypoint = _waypointsCache[_waypointsCache.Count - 1];
			 _waypointsCache.RemoveAt(_waypointsCache.Count - 1);
			 _validWaypoint = true;
		}

		private void GetValidWaypoint()
		{
			// We're bounded to our territory (a perimeter of a box)
			// we want to keep moving towards the center, then forward and random
			for (int i = 0; i < MAX_WAYPOINT_ATTEMPTS; ++i)
			{
				GenerateWaypoint(i);
				_validWaypoint = CheckWaypoint(ref _waypoint);
				if (_validWaypoint)
				{
					AdjustSpeedAndTurningSpeed();
					// Keeps at most MAX_WAYPOINTS_CACHE_COUNT + 1 past waypoints for backtracking.
					if (_waypointsCache.Count > MAX_WAYPOINTS_CACHE_COUNT)
						_waypointsCache.RemoveAt(0);

					_waypointsCache.Add(new Vector3(_waypoint.x, _waypoint.y, _waypoint.z));
					return;
				}
			}

			// Early failures are treated as a bad spawn; later ones step back along earlier
			// waypoints.
			if(_tickCount < MAX_TICKS_TO_TELEPORT)
				HandleInitialStuck();
			else
				DoBacktracking();
		}

		private void GenerateWaypoint(int attempts = 0)
		{
			// give a strong bias towards the center of the pool if we fail multiple times
			// bearing in mind that we're trying MAX_WAYPOINT_ATTEMPTS times
			float lerp = Mathf.Clamp01((attempts * 2.0f) / MAX_WAYPOINT_ATTEMPTS);

			// first bias towards center then weigh by how far away from the center we are
			Vector3 posToCenter = _boundsCenter - _transformProxy.position;
			posToCenter.y = 0;

			float dist = posToCenter.sqrMagnitude / PrinelixMath.Sqr(_boundsRadius); // 0 = in the center, 1 = on the edge
			dist *= dist; // [0,1] -> [0,1] : squares it to discourage movement to the center
			dist *= (1 - lerp); // slowy stop forcing to get to the center (opposite of _waypointForwardBias)

			// Goes from one unit ahead to one unit behind as attempts grow, so later tries turn
			// away from the blockage.
			float distanceFromAvoidanceLayer = Mathf.Lerp(MIN_WAYPOINT_LENGTH, -MIN_WAYPOINT_LENGTH, lerp);

			Vector3 plane = _transformProxy.forward * distanceFromAvoidanceLayer;

			// We bias the waypoints to be in the forward direction for a few attempts, for natural movement
			Vector3 random = UnityEngine.Random.onUnitSphere;
			random.z = Mathf.Abs(random.z) * distanceFromAvoidanceLayer;
			random.Normalize();

			float biasedWeight = Mathf.Lerp(_waypointForwardBias, 1.0f, lerp);
			Vector3 direction = Vector3.Lerp(plane, (_transformProxy.rotation * random), biasedWeight);

			direction += posToCenter.normalized * dist; // lerp direction to vector to center by distance from it
			direction.Normalize();

			// waypoint distance controls how near to a fish the waypoint should be.
			float desiredDistance = Mathf.Lerp(_waypointDistance, MIN_WAYPOINT_LENGTH, lerp);
			direction = direction * desiredDistance;
			_waypoint = _transformProxy.position + direction;

			ClampHeightToRange(ref _waypoint);
		}

		private void ClampHeightToRange(ref Vector3 point)
		{
			point.y = Mathf.Clamp(point.y, _minWorldHeight, _maxWorldHeight);
		}

		private bool CheckWaypoint(ref Vector3 position)
		{
			// Find terrain and adjust position
			RaycastHit hit;
			if (Physics.Linecast(new Vector3(position.x, 10, position.z), position, out hit, _avoidanceMask))
			{
				position.y = hit.point.y + _fish.GetBounds().extents.y;

				return position.y > _minWorldHeight && position.y < _maxWorldHeight; //ensure it is within its set max and min technological cap
			}

			// A point with nothing below the cast is accepted without a height check.
			return true;
		}
	}
}
