/*
 * Runs ambient bird flocks on the master game: it builds each species' birds, audio and hidden
 * container once, then every second rolls whether a flock appears or leaves based on the in-game
 * hour. Flock settings come from a FlockProvider as FlockData objects, which also hold each
 * flock's runtime state (children, waypoint, active and migrating flags). Flocks enter and exit at
 * a point on the far side of the bounds from the first player, and wander between waypoints kept
 * inside a cylinder around ControllerPosition. Entering a new zone moves the controller there and
 * hides every flock until the poll starts them again.
 */
using Renmelia;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Prinelix {

	public class FlockController : MonoBehaviour {

		#region SerializeField Variables
		[Header("Waypoints")]
		[SerializeField]
		private float _waypointDistance = 10f;
		[Tooltip("Bias for new waypoint direction between flock's forward direction and random direction.")]
		[Range(0f, 1f)]
		[SerializeField]
		private float _waypointForwardBias = .3f;
		[Tooltip("Bias for new waypoint height between flock's height and random height.")]
		[Range(0f, 1f)]
		[SerializeField]
		private float _waypointHeightBias = .5f;

		[SerializeField]
		private LayerMask _avoidanceMask;

		[Header("Flock Bounds")]
		[SerializeField]
		private Vector3 _center;
		[SerializeField]
		private Vector2 _size;
		[SerializeField]
		private Vector2 _spawnBuffer;

		[Header("Flocks")]
		[SerializeField]
		private FlockProvider _flockProvider;
		public FlockAudio _flockAudioPrefab;

		/// <summary>
		/// Set from the provider on Start and again on every new zone; the poll and
		/// StopAllFlockAudio iterate this list.
		/// </summary>
		private IList<FlockData> _flockData;
		#endregion

		#region Member Variables
		/// <summary>
		/// One entry per species, filled by CreateFlocks; it holds the same FlockData instances as
		/// the first provider list.
		/// </summary>
		private readonly Dictionary<FlockSpecies, FlockData> _availableFlocks = new Dictionary<FlockSpecies, FlockData>();
		private LandingSpotController _landingSpotController;

		/// <summary>
		/// Lets a repeated ZoneEntered for the same zone name do nothing.
		/// </summary>
		private string _previousZoneName;
		#endregion

		#region Properties
		public LayerMask AvoidanceMask {
			get { return _avoidanceMask; }
		}

		public IDictionary<FlockSpecies, FlockData> AvailableFlocks {
			get { return _availableFlocks; }
		}

		public Vector3 ControllerPosition {
			get { return transform.position + _center; }
		}

		public float MaxLandingSpotDistance {
			get { return 30f; }
		}
		#endregion

		#region MonoBehaviour
		/// <summary>
		/// Runs as a coroutine so polling begins only once LevelLoader reports loading has
		/// finished; non-master instances create nothing and never poll.
		/// </summary>
		private IEnumerator Start() {
			_landingSpotController = Singleton<LandingSpotController>.Instance;

			if (Game.Mode.IsMaster()) {
				_flockData = _flockProvider.GetFlocks();
				CreateFlocks();

				if (Singleton<StrandedWorld>.Instance) {
					Singleton<StrandedWorld>.Instance.ZoneEntered += StrandedWorld_ZoneEntered;
				}
				Events.EventManager.AddListener<Events.EndGameSequenceEvent>(EventManager_EndGameSequenceEvent);
				while (LevelLoader.IsLoading())
					yield return null;
				InvokeRepeating(nameof(PollFlockEvents), 1f, 1f);
			}
		}

		private void OnDestroy() {
			if (Game.Mode.IsMaster()) {
				if (Singleton<StrandedWorld>.Instance) {
					Singleton<StrandedWorld>.Instance.ZoneEntered -= StrandedWorld_ZoneEntered;
				}
				Events.EventManager.RemoveListener<Events.EndGameSequenceEvent>(EventManager_EndGameSequenceEvent);
			}
		}

		void EventManager_EndGameSequenceEvent(Events.EndGameSequenceEvent e) {
			StopAllFlockAudio();
		}

		/// <summary>
		/// Moves the controller to the zone's x and z at height zero, hides every container and
		/// marks every flock inactive so the poll can restart them around the new position.
		/// </summary>
		void StrandedWorld_ZoneEntered(Zone zone) {
			if (zone.name == _previousZoneName) {
				return;
			}
			_previousZoneName = zone.name;
			var position = zone.transform.position;
			position.y = 0f;
			transform.position = position;

			foreach (KeyValuePair<FlockSpecies, FlockData> flock in _availableFlocks) {
				flock.Value.Container.gameObject.SetActive(false);
			}
			foreach (FlockData flockData in _flockData) {
				flockData.Active = false;
			}
			_flockData = _flockProvider.GetFlocks();
		}

		/// <summary>
		/// Dictionary.Add throws on a repeated species, so each species may appear only once.
		/// Containers start inactive and are shown by StartFlockEvent.
		/// </summary>
		private void CreateFlocks() {
			foreach (FlockData flockData in _flockData) {

				_availableFlocks.Add(flockData.Species, flockData);
				var container = CreateFlockContainer(flockData);
				var flockAudio = CreateFlockAudio(flockData, container);
				_availableFlocks[flockData.Species].Container = container;
				_availableFlocks[flockData.Species].Audio = flockAudio;

				for (var i = 0; i < flockData.Population; i++) {
					CreateFlockChild(flockData);
				}
			}
		}

		public void StopAllFlockAudio() {
			foreach (FlockData flockData in _flockData) {
				_availableFlocks[flockData.Species].Audio.Stop();
			}
		}

		/// <summary>
		/// Instantiates through Renmelia.MultiplayerMng using the prefab's SaveablePrefab id and a
		/// new MiniGuid, parents it without keeping world position, and records it in the flock's
		/// Children.
		/// </summary>
		private FlockChild CreateFlockChild(FlockData flockData) {
			var flockChild = Renmelia.MultiplayerMng.Instantiate<SaveablePrefab>(flockData.Prefab.GetComponent<SaveablePrefab>().PrefabId, Renmelia.MiniGuid.New(), null).GetComponent<FlockChild>();
			flockChild.transform.SetParent(_availableFlocks[flockData.Species].Container.transform, false);
			flockChild.Initialize(this, _landingSpotController);
			flockData.Children.Add(flockChild);

			return flockChild;
		}

		private GameObject CreateFlockContainer(FlockData flockData) {
			var container = new GameObject(flockData.Species.ToString());
			container.transform.SetParent(transform, false);
			container.SetActive(false);
			return container;
		}

		private FlockAudio CreateFlockAudio(FlockData flockData, GameObject container) {
			var flockAudio = Instantiate(_flockAudioPrefab);
			flockAudio.transform.SetParent(container.transform, false);
			flockAudio.AmbientClip = flockData.FlockAudioClip;

			return flockAudio;
		}

		/// <summary>
		/// Scatters the bird on a sphere of radius LocalWaypointSpreadRadius around the start point
		/// before resetting it and setting it flying.
		/// </summary>
		private void InitializeFlockChild(FlockChild flockChild, Vector3 startingPosition) {
			flockChild.transform.position = startingPosition + UnityEngine.Random.onUnitSphere * flockChild.LocalWaypointSpreadRadius;
			flockChild.Reset(true);
			flockChild.SetLocalWaypoint();
			flockChild.CurrentState = FlockChildState.Flying;
		}

		/// <summary>
		/// A flock that is inactive or migrating and inside its time window has a Percentage-in-100
		/// chance per second to start; with Percentage 25, about one poll in four starts it. An
		/// active flock outside its window is sent away.
		/// </summary>
		private void PollFlockEvents() {
			foreach (FlockData flockData in _flockData) {
				if ((!flockData.Active || flockData.Migrating) && CheckTime(flockData.StartTime, flockData.EndTime)) {
					if (UnityEngine.Random.value * 100 <= flockData.Percentage) {
						StartFlockEvent(flockData);
					}
				}
				else if (flockData.Active && !CheckTime(flockData.StartTime, flockData.EndTime)) {
					StopFlockEvent(flockData);
				}
			}
		}

		/// <summary>
		/// The first waypoint is a random point in bounds, then SetNewWaypointForSpecies steps once
		/// from it in a random direction, so birds head inward from the start point.
		/// </summary>
		private void StartFlockEvent(FlockData flockData) {
			var species = flockData.Species;
			var startingPosition = GetStartingPosition();
			_availableFlocks[species].Migrating = false;
			_availableFlocks[species].Waypoint = GetRandomPositionInBounds();
			SetNewWaypointForSpecies(species, UnityEngine.Random.onUnitSphere);
			_availableFlocks[species].Audio.transform.position = startingPosition;
			_availableFlocks[species].Container.SetActive(true);
			foreach (FlockChild flockChild in _availableFlocks[species].Children) {
				InitializeFlockChild(flockChild, startingPosition);
			}
			flockData.Active = true;
		}

		/// <summary>
		/// Active stays true, so later polls keep calling this; the Migrating check makes those
		/// calls no-ops until the window reopens and the flock restarts.
		/// </summary>
		private void StopFlockEvent(FlockData flockData) {
			if (_availableFlocks[flockData.Species].Migrating) {
				return;
			}
			var endingPosition = GetStartingPosition();
			_availableFlocks[flockData.Species].Migrating = true;
			_availableFlocks[flockData.Species].Waypoint = endingPosition;
			_availableFlocks[flockData.Species].Audio.TargetPosition = endingPosition;
			foreach (FlockChild flockChild in _availableFlocks[flockData.Species].Children) {
				flockChild.SpeciesWaypoint = _availableFlocks[flockData.Species].Waypoint;
				flockChild.SetLocalWaypoint();
				flockChild.Migrate();
			}
		}

		/// <summary>
		/// Moves the shared species waypoint one step on and pushes it to every child and to the
		/// flock's audio.
		/// </summary>
		public void SetNewWaypointForSpecies(FlockSpecies species, Vector3 forward) {
			var currentWaypoint = _availableFlocks[species].Waypoint;
			var newWaypoint = GetNewWaypoint(currentWaypoint, forward);
			foreach (FlockChild flockChild in _availableFlocks[species].Children) {
				flockChild.SpeciesWaypoint = newWaypoint;
			}
			_availableFlocks[species].Waypoint = newWaypoint;
			_availableFlocks[species].Audio.TargetPosition = newWaypoint;
		}
		#endregion

		#region Helper Methods
		/// <summary>
		/// Blends forward with a random direction (bias .3 keeps 70% forward) and scales by
		/// _waypointDistance. If that lands farther than _size.x from the controller on x and z,
		/// the horizontal part is mirrored. Height moves part way from the old y and is clamped to
		/// the band: old y 5, candidate y 9, bias .5 gives 7.
		/// </summary>
		private Vector3 GetNewWaypoint(Vector3 previousWaypoint, Vector3 forward) {
			var newWaypoint = Vector3.Lerp(forward, UnityEngine.Random.onUnitSphere, _waypointForwardBias) * _waypointDistance;
			if (Vector3Tools.DistanceOnAxis(ControllerPosition, previousWaypoint + newWaypoint, Vector3Tools.xz) > _size.x) {
				newWaypoint.x *= -1f;
				newWaypoint.z *= -1f;
			}
			newWaypoint = previousWaypoint + newWaypoint;
			newWaypoint.y = Mathf.Lerp(previousWaypoint.y, newWaypoint.y, _waypointHeightBias);
			newWaypoint.y = Mathf.Clamp(newWaypoint.y, ControllerPosition.y, ControllerPosition.y + _size.y);
			return newWaypoint;
		}

		/// <summary>
		/// Places the point on the side of the controller away from the first player: controller at
		/// origin, player at (10,0,0), _size.x 50, buffer 20 gives (-70,0,0). Normalize leaves a
		/// near-zero vector at zero, so a player right above the center yields ControllerPosition.
		/// </summary>
		private Vector3 GetStartingPosition() {
			var flockStartingPoint = ControllerPosition - PlayerRegistry.AllPlayers[0].transform.position;
			flockStartingPoint.y = 0f;
			flockStartingPoint.Normalize();
			return ControllerPosition + flockStartingPoint * (_size.x + _spawnBuffer.x);
		}

		/// <summary>
		/// Keeps the population constant: a removed bird is replaced by a new one entering from the
		/// starting position toward the current waypoint. Unknown species are ignored.
		/// </summary>
		public void RemoveChildFromFlock(FlockChild child) {
			var species = child.Species;
			if (_availableFlocks.ContainsKey(species)) {
				_availableFlocks[species].Children.Remove(child);
				var newChild = CreateFlockChild(_availableFlocks[species]);
				newChild.SpeciesWaypoint = _availableFlocks[species].Waypoint;
				InitializeFlockChild(newChild, GetStartingPosition());
			}
		}

		private Vector3 GetRandomPositionInBounds() {
			// Horizontal spread uses a sphere of radius _size.x, then y is replaced by a random
			// height in the band.
			var pos = ControllerPosition + UnityEngine.Random.insideUnitSphere * _size.x;
			pos.y = ControllerPosition.y + UnityEngine.Random.Range(0f, _size.y);
			return pos;
		}

		private Vector3 GetRandomPositionOnBounds() {
			var pos = ControllerPosition + UnityEngine.Random.onUnitSphere * (_size.x);
			pos.y = ControllerPosition.y + UnityEngine.Random.Range(0f, _size.y);
			return pos;
		}

		/// <summary>
		/// Hours become TimeSpans and are compared with the time of day of GameTime.Now.
		/// </summary>
		private bool CheckTime(float startTime, float endTime) {
			return IsTimeBetween(GameTime.Now.TimeOfDay, TimeSpan.FromHours(startTime), TimeSpan.FromHours(endTime));
		}

		/// <summary>
		/// Equal ends mean all day. When end is before start the window wraps midnight: start 22,
		/// end 4 accepts 23:00 and 03:00 but not 12:00. Both ends are inclusive.
		/// </summary>
		private bool IsTimeBetween(TimeSpan time, TimeSpan startTime, TimeSpan endTime) {
			if (endTime == startTime) {
				return true;
			}
			if (endTime < startTime) {
				return time <= endTime || time >= startTime;
			}
			return time >= startTime && time <= endTime;
		}
		#endregion
	}

	/// <summary>
	/// Vector helpers: axis masks, per-axis distance, and rounding toward zero to three decimals.
	/// </summary>
	public static class Vector3Tools {
		public static Vector3 xy {
			get { return new Vector3(1f, 1f, 0f); }
		}
		public static Vector3 xz {
			get { return new Vector3(1f, 0f, 1f); }
		}
		public static Vector3 yz {
			get { return new Vector3(0f, 1f, 1f); }
		}

		public static Vector3 Mask(this Vector3 a, Vector3 axis) {
			return new Vector3(a.x * axis.x, a.y * axis.y, a.z * axis.z);
		}

		/// <summary>
		/// Zeroes the components masked out before measuring: with xz, (3,5,4) to the origin is 5,
		/// ignoring y.
		/// </summary>
		public static float DistanceOnAxis(this Vector3 a, Vector3 b, Vector3 axis) {
			return (a - b).Mask(axis).magnitude;
		}

		public static float SqrDistanceOnAxis(this Vector3 a, Vector3 b, Vector3 axis) {
			return (a - b).Mask(axis).sqrMagnitude;
		}

		/// <summary>
		/// Cuts toward zero at three decimals: 1.23456 gives 1.234, -1.23456 gives -1.234.
		/// </summary>
		public static double Truncate(float value) {
			return Math.Truncate(value * 1000f) / 1000.0;
		}

		public static Vector3 Truncate(this Vector3 value) {
			float x = (float)Truncate(value.x);
			float yf = (float)Truncate(value.y);
			float z = (float)Truncate(value.z);
			return new Vector3(x, yf, z);
		}

		/// <summary>
		/// Truncates first, so vectors that match to three decimals share a hash.
		/// </summary>
		public static int Hash(this Vector3 value) {
			float x = (float)Truncate(value.x);
			float yf = (float)Truncate(value.y);
			float z = (float)Truncate(value.z);
			return (x.GetHashCode()) ^ (yf.GetHashCode() << 2) ^ (z.GetHashCode() >> 2);
		}
	}

	/// <summary>
	/// Inspector settings for one species plus the runtime state FlockController keeps on it.
	/// </summary>
	[Serializable]
	public class FlockData {
		#region SerializeField Variables
		[Header("Species")]
		[SerializeField]
		private FlockSpecies _species;
		[SerializeField]
		private FlockChild _prefab;

		[Space]
		[SerializeField]
		private int _population;

		[Range(0f, 100f)]
		[SerializeField]
		private int _percentage;
		[Range(0f, 24f)]
		[SerializeField]
		private float _startTime;
		[Range(0f, 24f)]
		[SerializeField]
		private float _endTime;

		[SerializeField]
		private AudioClip _flockAudioClip;
		#endregion

		#region Member Variables
		private readonly List<FlockChild> _children = new List<FlockChild>();

		private bool _active;

		#endregion

		#region Properties
		public FlockSpecies Species {
			get { return _species; }
		}

		public FlockChild Prefab {
			get { return _prefab; }
		}

		public int Population {
			get { return _population; }
		}

		public int Percentage {
			get { return _percentage; }
		}

		public float StartTime {
			get { return _startTime; }
		}

		public float EndTime {
			get { return _endTime; }
		}

		public AudioClip FlockAudioClip {
			get { return _flockAudioClip; }
		}

		public bool Active {
			get { return _active; }
			set { _active = value; }
		}

		[HideInInspector]
		public bool Migrating { get; set; }

		public IList<FlockChild> Children {
			get { return _children; }
		}

		[HideInInspector]
		public Vector3 Waypoint { get; set; }

		[HideInInspector]
		public FlockAudio Audio { get; set; }

		[HideInInspector]
		public GameObject Container { get; set; }
		#endregion
	}

	/// <summary>
	/// Abstract MonoBehaviour base so the controller can take any flock source as a serialized
	/// field.
	/// </summary>
	public abstract class FlockProvider : MonoBehaviour, IFlockProvider {
		public abstract IList<FlockData> GetFlocks();
	}

}
