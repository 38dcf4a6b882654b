/*
 * Implements a buildable piece that previews its placement on a ghost, joins or creates a
 * structure when placed, shows a damage stage based on health, and saves and loads its connectors.
 * OwnerPlacing finds a snap target by sphere casting along the player's ray. ReplicantPlacing
 * instead reuses the connector handed in through SetSnapped. Both share _snapped,
 * _snappedConnector and _prevSnappedConnector, which CheckStructure reads later when Place runs.
 * Damage and Load call CheckHealth, which switches the visible level and can push a player out of
 * colliders that turn solid.
 */
using Renmelia;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Serialization;
using Prinelix.Utilities;
using Prinelix.Serialization;
using Prinelix.Serialization.Json;
using Etils.Extensions;

namespace Prinelix.Crafting {

public class Constructing : BaseObject, IConstructable, ISelectable {
	/// <summary>
	/// Only when true does CheckHealth move overlapping players as the piece reaches its last
	/// level.
	/// </summary>
	[UnityEngine.SerializeField] private bool handlePlayerColission = false;

	public const float UNIT_WIDTH = 0.3f;

	public const float ONE_UNIT = 3f;
	public const float ONE_HALF_UNIT = 1.5f;
	public const float CONNECTOR_PANEL_DIAMTER = 0.6f;
	public const float CONNECTOR_FOUNDATION_DIAMETER = 1.2f;

	/// <summary>
	/// Distance in world units that a snapped position must move before CheckPlacement accepts it.
	/// </summary>
	public const float SNAPPING_THRESHOLD = 0.2f;

	/// <summary>
	/// Radius of the sphere cast along the placing ray in OwnerPlacing.
	/// </summary>
	public const float SPHERECAST_RADIUS = 0.3f;

	[PREFAB_PROCESSOR_GetComponent]
	[HideInInspector]
	[SerializeField]
	private Selecting _selecting;
	public Selecting Selecting { get { return _selecting; } }

	/// <summary>
	/// Only None is tested; any other value lets the caller's yRotation turn the ghost.
	/// </summary>
	private enum RotationMode {
		None,
		Free,
	}

	[Header("CRAFTING")]
	[SerializeField]
	private GhostCollider.ColliderType _colliderType;

	[SerializeField]
	private bool _craftImmediate;

	[SerializeField]
	private GameObject _structurePrefab;

	[SerializeField]
	private float _placingDistance = 4.0f;

	/// <summary>
	/// The previous target is kept so the placing methods can tell when the snap target changed and
	/// toggle ghost collisions.
	/// </summary>
	private Connector _snappedConnector;
	private Connector _prevSnappedConnector;

	[SerializeField]
	private bool _canPlace;

	[SerializeField]
	private RotationMode _rotationMode;

	/// <summary>
	/// Step in degrees that yRotation is rounded to while snapped.
	/// </summary>
	[SerializeField]
	private int _rotationAngle = 90;

	[SerializeField]
	private GameObject _ghostObject;

	[SerializeField]
	private Mesh _ghostMesh;

	[SerializeField]
	private Renderer _ghostRenderer;

	private Construction_STRUCTURE _structure;

	public int CreatorId { get; set; }

	[PREFAB_PROCESSOR_GetComponent]
	[SerializeField]
	private Connector _myConnector;

	/// <summary>
	/// Connector ids are index + 1 here (0 is _myConnector), and Save and Load rely on this order.
	/// </summary>
	[HideInInspector]
	[SerializeField]
	private Connector[] _myConnectors;

	[FormerlySerializedAs("_onCrafted")]
	[SerializeField]
	[HideInInspector]
	private InteracterUnityEvent _crafted;


	public GhostCollider.ColliderType ColliderType { get { return _colliderType; } }
	public bool CraftImmediate { get { return _craftImmediate; } }
	protected GameObject StructurePrefab { get { return _structurePrefab; } }
	public bool IsStructurePrefabAMultiplayerEntity() {
		if (_structurePrefab == null)
			return false;
		return _structurePrefab.GetComponent<SaveablePrefab>()?.IsMultiplayerEntity ?? false;
	}
	public Connector SnappedConnector {
		get { return _snappedConnector; }
		set { _snappedConnector = value; }
	}

	[HideInInspector]
	public Vector3 Pos;
	[HideInInspector]
	public Quaternion Rot;

	/// <summary>
	/// Counts wall connectors that can still be set but are not yet valid.
	/// </summary>
	public int Walls {
		get {
			int count = 0;
			for (int i = 0; i < _myConnectors.Length; i++) {
				if (_myConnectors[i].Type == ConnectorType.WALL && _myConnectors[i].CanSet && !_myConnectors[i].IsValid) {
					count++;
				}
			}

			return count;;
		}
	}
	public bool CanPlace {
		get {
			return _canPlace;
		}
		set {
			_canPlace = value;
		}
	}

	public float PlacingDistance { get { return _placingDistance; } }

	[Header("PROXIMITY CHECKING")]
	[SerializeField]
	private ConstructingProximityCheckMode _proximityChecking;
	private IConstructingProximityCheck   _proximityCheck;

	private float _proximityDistance       = 4.5f;
	protected float ProximityDistance { get { return _proximityDistance; } set { _proximityDistance = value; } }

	public Mesh GhostMesh { get { return _ghostMesh; } }
	public Material[] GhostMaterials { get { return _ghostRenderer.sharedMaterials; } }

	// update through crafting job
	public Construction_STRUCTURE Structure {
		get {
			return _structure;
		}
		set {
			_structure = value;
			// A construction can be parented elsewhere only while it has no structure.
			this.CanParent = _structure == null;
		}
	}
	protected Connector MyConnector { get { return _myConnector; } }
	public Connector[] MyConnectors { get { return _myConnectors; } }

	[PREFAB_PROCESSOR_GetComponents]
	[SerializeField]
	private PlacementModifier[] _placementModifiers;

	[SerializeField]
	private LayerMask _connectorLayerMask;
	protected LayerMask ConnectorLayerMask { get { return _connectorLayerMask; } }

	public float MaximumHealthPoints;

	[System.Serializable]
	public class ConstructingLevel {
		public GameObject LevelGameObject;
	}

	[SerializeField]
	private ConstructingLevel[] _constructingLevels;

	[SerializeField]
	private Collider[] _constructingLevelColliders;

	[PREFAB_PROCESSOR_GetComponents]
	[SerializeField]
	private Collider[] _colliders;
	public Collider[] Colliders { get { return _colliders; } }

	private bool _snapped;
	public bool IsSnapped { get { return _snapped; } }

	[FormerlySerializedAs("nestedPlacingCollider")]
	[SerializeField]
	private bool _nestedPlacingCollider;

	/// <summary>
	/// Level index from the last CheckHealth, used to spot the step from the second-to-last to the
	/// last level.
	/// </summary>
	private int _previousLevel;

	protected override void Awake() {
		base.Awake();

		InitializeProximityCheck();
		CheckHealth();
	}

	/// <summary>
	/// A mode of None gets a check object from NoConstructingProximityCheck; every other mode uses
	/// the default check.
	/// </summary>
	private void InitializeProximityCheck() {
		if (_proximityChecking == ConstructingProximityCheckMode.None) {
			_proximityCheck = new NoConstructingProximityCheck();
		}
		else {
			_proximityCheck = new DefaultConstructingProximityCheck();
		}
	}

	/// <summary>
	/// Lets a caller fix the snap target that ReplicantPlacing then reuses; the old target is kept
	/// so collisions can be restored.
	/// </summary>
	public void SetSnapped(Connector snappedConnector) {
		_snapped = snappedConnector != null;
		_prevSnappedConnector = _snappedConnector;
		_snappedConnector = snappedConnector;
	}

	public virtual void OnBeginCrafting() {
	}

	/// <summary>
	/// Builds a placement from the ghost's pose and passes it through each modifier in order, each
	/// receiving the previous result. It then snaps to the first cast connector that _myConnector
	/// accepts, updates the ghost's collisions and pose, and returns whether the piece may be
	/// placed.
	/// </summary>
	public virtual bool OwnerPlacing(Transform ghost, PrinelixRay ray, float yRotation) {
		Placement placement   = new Placement();
		placement.Position = ghost.position;
		placement.Rotation = ghost.rotation;

		for (int i = 0; i < _placementModifiers.Length; i++) {
			placement         = _placementModifiers[i].Modify(placement, ray);
		}

		// Starts from the serialized flag. A snap forces true; without a snap, the connector
		// checks below override it.
		var canPlace = _canPlace;

		// The current target becomes the previous one before the cast, so the code further down
		// can compare old and new targets.
		_prevSnappedConnector = _snappedConnector;
		_snappedConnector = null;
		_snapped = false;

		var connectors = PrinelixPhysics.GetComponentSphereCastAll<Connector>(ray.BaseRay, SPHERECAST_RADIUS, ray.Length, _connectorLayerMask.value);
		for (int i = 0; i < connectors.Count; i++) {
			var connector = connectors[i];
			_snapped = _myConnector.ConnectTo(connector, placement);

			if (_snapped) {
				placement   = CheckPlacement(placement);
				_snappedConnector = connector;

				// NOTE: Disable all collisions with the ones we are being snapped to
				if (_snappedConnector != _prevSnappedConnector) {
					var ghostComp = ghost.GetComponent<Ghost>();
					// If the target structure does not disable ghost collision on snap, only its
					// raft constructions are ignored; otherwise every construction in it is.
					var constructingsToDisableCollider = !_snappedConnector.Constructing.Structure.DisableGhostCollisionOnSnap
																							 ? _snappedConnector.Constructing.Structure.Constructions.Where((c) => c is Construction_RAFT).ToList()
																							 : _snappedConnector.Constructing.Structure.Constructions;
					ghostComp.SetCollisionForConstructions(constructingsToDisableCollider, true);
				}
				canPlace = true;

				break;
			}
		}

		// Collisions come back on only when there was a target and it differs from the new one,
		// including the case of no new snap.
		if (_prevSnappedConnector != null && _prevSnappedConnector != _snappedConnector) {
			// NOTE: Turn collisions on for constructings that were snapped to, but are not anymore
			var ghostComp = ghost.GetComponent<Ghost>();
			ghostComp.SetCollisionForConstructions(_prevSnappedConnector.Constructing.Structure.Constructions, false);
		}

		_prevSnappedConnector = null;
		if (_snapped) {
			Quaternion orientation = placement.Rotation;
			if (_rotationMode != RotationMode.None) {
				// Example: yRotation 100 with a 90 degree step gives Round(1.11) = 1, so the ghost
				// turns 90 degrees.
				float roundedYRotation = Mathf.Round(yRotation / _rotationAngle) * _rotationAngle;
				orientation *= Quaternion.Euler(new Vector3(0, roundedYRotation, 0));
			}
			ghost.position  = placement.Position;
			ghost.rotation = orientation;
		}
		else {
			ghost.position = placement.Position;
			ghost.rotation = placement.Rotation;
			if (_rotationMode != RotationMode.None) {
				ghost.rotation *= Quaternion.Euler(new Vector3(0, yRotation, 0));
			}
			// Checks run only for an unsnapped ghost, and the first failure stops the loop. With
			// no checks, the serialized flag is returned.
			for (int i = 0; i < _myConnector.Checks.Count; i++) {
				canPlace = _myConnector.Checks[i].Check(placement);
				if (!canPlace) {
					break;
				}
			}
		}

		return canPlace;
	}

	/// <summary>
	/// Mirrors OwnerPlacing but does no sphere cast: it trusts the target set through SetSnapped,
	/// ignores the ConnectTo result, and returns true whenever snapped.
	/// </summary>
	public virtual bool ReplicantPlacing(Transform ghost, PrinelixRay ray, float yRotation) {

		Placement placement   = new Placement();
		placement.Position = ghost.position;
		placement.Rotation = ghost.rotation;

		for (int i = 0; i < _placementModifiers.Length; i++) {
			placement         = _placementModifiers[i].Modify(placement, ray);
		}

		var canPlace = _canPlace;
		if (_snapped) {
			_myConnector.ConnectTo(_snappedConnector, placement);

			placement   = CheckPlacement(placement);

			if (_snappedConnector != _prevSnappedConnector) {
				// Unlike OwnerPlacing, collisions are only disabled here when the target structure
				// has DisableGhostCollisionOnSnap set.
				if (_snappedConnector.Constructing.Structure.DisableGhostCollisionOnSnap) {
					// NOTE: Disable all collisions with the ones we are being snapped to
					var ghostComp = ghost.GetComponent<Ghost>();
					var constructingsToDisableCollider = !_snappedConnector.Constructing.Structure.DisableGhostCollisionOnSnap
																							 ? _snappedConnector.Constructing.Structure.Constructions.Where((c) => c is Construction_RAFT).ToList()
																							 : _snappedConnector.Constructing.Structure.Constructions;
					ghostComp.SetCollisionForConstructions(constructingsToDisableCollider, true);
				}
			}
			canPlace = true;
		}

		if (_prevSnappedConnector != null && _prevSnappedConnector != _snappedConnector) {
			// NOTE: Turn collisions on for constructings that were snapped to, but are not anymore
			var ghostComp = ghost.GetComponent<Ghost>();
			ghostComp.SetCollisionForConstructions(_prevSnappedConnector.Constructing.Structure.Constructions, false);
		}
		// _prevSnappedConnector is only set by SetSnapped on this path, so clearing it makes the
		// collision toggles above happen once per change of target.
		_prevSnappedConnector = null;

		if (_snapped) {
			Quaternion orientation = placement.Rotation;
			if (_rotationMode != RotationMode.None) {
				float roundedYRotation = Mathf.Round(yRotation / _rotationAngle) * _rotationAngle;
				orientation *= Quaternion.Euler(new Vector3(0, roundedYRotation, 0));
			}
			ghost.position  = placement.Position;
			ghost.rotation = orientation;
		}
		else {
			ghost.position = placement.Position;
			ghost.rotation = placement.Rotation;
			if (_rotationMode != RotationMode.None) {
				ghost.rotation *= Quaternion.Euler(new Vector3(0, yRotation, 0));
			}
			for (int i = 0; i < _myConnector.Checks.Count; i++) {
				canPlace = _myConnector.Checks[i].Check(placement);
				if (!canPlace) {
					break;
				}
			}
		}

		return canPlace;
	}

	/// <summary>
	/// Connectors are collected first, while this piece's colliders define where it stands.
	/// </summary>
	public virtual void Place() {
		var connectorsAtPlacement = GetConnectorsAtPlacement();

		DoPlace(connectorsAtPlacement);
	}

	/// <summary>
	/// Sent by the server when it creates a new structure. On each peer it sets the structure's
	/// layer, then spawns this construction with the same prefab id, reference id and pose. Place
	/// then joins the given structure, because it is already set.
	/// </summary>
	private class ReplicateCreateConstruction : I_MultiplayerMessage {
		[I_Replicate] public Construction_STRUCTURE Structure;
		[Replicate] public int StructureLayer;
		[Replicate] public uint PrefabId;
		[Replicate] public MiniGuid ReferenceId;
		[Replicate] public Vector3 Position;
		[Replicate] public Quaternion Rotation;
		public override void OnPeer() {
			Structure.gameObject.layer = StructureLayer;		// NOTE: Maybe this is not a good idea, but easiest solution for now...
			
			// Create the actual construction
			var construction = MultiplayerMng.Instantiate<Constructing>(PrefabId, ReferenceId, null);
			construction.transform.position = Position;
			construction.transform.rotation = Rotation;
			construction.Structure = Structure;
			construction.Place();
		}
	}

	public virtual void OnCrafted(IPlayer player) {
		_crafted?.Invoke(player);
	}

	/// <summary>
	/// Returns connectors on the connector mask that lie within the bounds of this piece's
	/// colliders.
	/// </summary>
	protected virtual IList<Connector> GetConnectorsAtPlacement() {
		return PrinelixPhysics.GetComponentsInBounds<Connector>(_colliders, _connectorLayerMask);
	}

	protected virtual void DoPlace(IList<Connector> connectors) {
		UpdateConnectorsAtPlacement(connectors);

		CheckStructure();
	}

	/// <summary>
	/// Neighbouring connectors are refreshed before this piece's own. With a nested placing
	/// collider, this game object is passed to each refresh.
	/// </summary>
	protected virtual void UpdateConnectorsAtPlacement(IList<Connector> connectors) {
		for (int i = 0; i < connectors.Count; i++) {
			var connector = connectors[i];
			if (_nestedPlacingCollider)
				connector.Refresh(this.gameObject);
			else
				connector.Refresh();
		}

		for (int i = 0; i < _myConnectors.Length; i++) {
			var connector = _myConnectors[i];
			if (_nestedPlacingCollider)
				connector.Refresh(this.gameObject);
			else
				connector.Refresh();
		}
	}

	protected virtual bool CheckPlacementIsSupported(IList<Connector> connectors) {
		return true;
	}

	public bool CheckProximity(Transform ghost) {
		return _proximityCheck.CheckProximity(this, ghost, _proximityDistance);
	}

	/// <summary>
	/// A snapped piece joins the target's structure. An unsnapped piece with no live structure gets
	/// a new one, instantiated at its own pose and on its own layer. An existing structure is kept.
	/// </summary>
	public virtual void CheckStructure() {
		if (_snappedConnector != null) {
			Structure = _snappedConnector.Constructing.Structure;
		}
		else if (PrinelixTeam.IsNullOrDestroyed(Structure)) {
			var prefabId = this.StructurePrefab.GetComponent<SaveablePrefab>().PrefabId;
			// The structure's id is derived from this construction's ReferenceId with 1, so it can
			// be rebuilt from the construction's id.
			Structure = MultiplayerMng.Instantiate<Construction_STRUCTURE>(prefabId, MiniGuid.NewFrom(ReferenceId, 1), StrandedWorld.Instance?.SaveDynamicContainer);
			Structure.transform.position    = transform.position;
			Structure.transform.rotation  = transform.rotation;
			Structure.transform.localScale  = Vector3.one;
			Structure.gameObject.layer      = this.gameObject.layer;

			// Only the server announces the new structure, and only for prefabs that are
			// multiplayer entities.
			if (Game.Mode.IsServer() && Prefabs.IsMultiplayerEntity(prefabId)) {
				new ReplicateCreateConstruction() {
					Structure      = this.Structure,
					StructureLayer = this.gameObject.layer,
					PrefabId       = this.PrefabId,
					ReferenceId    = this.ReferenceId,
					Position       = this.transform.position,
					Rotation       = this.transform.rotation
				}.Post();
			}
		}

		// Detaches first, then reparents under the structure and resets the scale to one before
		// registering with the structure.
		transform.parent            = null;
		TransformParent             = Structure.transform;
		Parent();
		transform.localScale        = Vector3.one;
		Structure.AddConstruction(this);
	}

	private Placement _previousPlacement = new Placement();
	/// <summary>
	/// Sticky snapping: with the last accepted position at x = 0, a new x of 0.15 keeps the old
	/// placement, while 0.25 replaces it. The stored rotation changes only together with the
	/// position.
	/// </summary>
	protected virtual Placement CheckPlacement(Placement placement) {
		if ((_previousPlacement.Position - placement.Position).magnitude > SNAPPING_THRESHOLD) {
			_previousPlacement.Position = placement.Position;
			_previousPlacement.Rotation = placement.Rotation;
		}
		return _previousPlacement;
	}

	public bool HasMaxHealth() {
		// Exact float comparison, so it is true only after HP has been clamped to or set to the
		// maximum.
		return HealthPoints == MaximumHealthPoints;
	}

	/// <summary>
	/// Clamps HP to the maximum, then picks one level from floor((HP - 25) / max / 0.33), clamped
	/// to the valid range. With max 100 and three levels: HP 50 gives 0.76 → 0, HP 60 gives 1.06 →
	/// 1, and HP 100 gives 2.27 → 2. Only that level is made active.
	/// </summary>
	public virtual void CheckHealth() {
		// clamp HP
		HealthPoints = Mathf.Min(HealthPoints, MaximumHealthPoints);

		if (_constructingLevels == null || _constructingLevels.Length == 0) {
			return;
		}

		float currentHP = Mathf.FloorToInt((HealthPoints - 25f) / MaximumHealthPoints / 0.33f);
		currentHP = Mathf.Max(0, Mathf.Min(currentHP,_constructingLevels.Length - 1));
		var test = false;
		for (int i = 0; i < _constructingLevels.Length; i++) {
			var level      = _constructingLevels[i];
			var enableHp = i == currentHP;
			level.LevelGameObject.SetActive(enableHp);
			if (enableHp) {
				for (int y = 0; y < _constructingLevelColliders.Length; y++) {
					// Players are pushed only when stepping from the second-to-last to the last
					// level with the flag set. The box covers 70% of the collider's extents.
					if (_previousLevel == _constructingLevels.Length - 2 && currentHP == _constructingLevels.Length - 1 && handlePlayerColission) {
						var hitColliders = Physics.OverlapBox(_constructingLevelColliders[y].bounds.center, _constructingLevelColliders[y].bounds.extents * 0.7F);
						foreach (var hit in hitColliders) {
							// Matches only colliders whose exact type is CharacterController on
							// the player layer.
							if (hit.gameObject.layer == Layers.PLAYER && hit.GetType() == typeof(CharacterController)) {
								/*probably needs to be reworked to handle 3rd person, but it works for first person */
								
								if (FindSuitableTranslatePoint(hit, out Vector3 translatePoint) && !test)
								{
									
									hit.transform.Translate(translatePoint, Space.World);
									test = true;
								} else
                                {
									hit.transform.Translate(Vector3.up);
                                }
							}
						}
					}
					// Level colliders are solid only at the last level; at lower levels they are
					// triggers.
					_constructingLevelColliders[y].isTrigger = currentHP != _constructingLevels.Length - 1 ? true : false;
				}
				_previousLevel = (int)currentHP;
			}
		}
	}

	/// <summary>
	/// Tests a capsule of the controller's radius above the player against layers the player
	/// collides with, excluding the player layer itself. A free capsule gives straight up.
	/// Otherwise the nine x/z offsets from -1 to 1 are tried, and the first clear one gives up +
	/// offset. False with zero means none was clear.
	/// </summary>
	private bool FindSuitableTranslatePoint(Collider hit, out Vector3 translatePoint) {
		/* return translate point of direction vector and if it's possible */
		var characterController = hit.GetComponent<CharacterController>();
		var pointA = hit.transform.position + ((characterController.bounds.size.y - characterController.radius) * ONE_HALF_UNIT * Vector3.up);
		var pointB = hit.transform.position + ((characterController.bounds.size.y + characterController.radius) * 0.5F * Vector3.up);
		LayerMask mask = this.GetPhysicsLayerMask(Layers.PLAYER);
		// XOR flips the player layer's bit, which removes it when the player layer collides with
		// itself.
		mask = mask ^ LayerMask.GetMask(LayerMask.LayerToName(Layers.PLAYER));
		Collider[] hitColliders = Physics.OverlapCapsule(pointA, pointB, characterController.radius, mask);
		/* if no colliders from direction vector return translate point as a vector3.up */
		if(hitColliders.Length == 0) {
			translatePoint = Vector3.up;
			return true;
		}
		for (int i = 0; i < hitColliders.Length; i++) {
			for (int x = -1; x < 2; x++) {
				for (int z = -1; z < 2; z++) {
					var offset = new Vector3(x, 0F, z);
					var shiftedA = pointA + offset;
					var shiftedB = pointB + offset;
					
					if (!Physics.CheckCapsule(shiftedA, shiftedB, characterController.radius, mask)) {
						translatePoint = Vector3.up + offset;
						return true;
					}
				}
			}
		}
		translatePoint = Vector3.zero;
		return false;
	}

	/// <summary>
	/// Builds a mask with bit i set for each of the 32 layers that the physics settings let
	/// currentLayer collide with.
	/// </summary>
	private LayerMask GetPhysicsLayerMask(int currentLayer) {
		int layerMask = 0;
		for (int i = 0; i < 32; ++i)
		{
			if (!Physics.GetIgnoreLayerCollision(currentLayer, i))
				layerMask |= (1 << i);
		}
		return layerMask;
	}

	/// <summary>
	/// Health changed, so the visible level and collider state are re-evaluated.
	/// </summary>
	public override void Damage(float damage, IBase damager) {
		base.Damage(damage, damager);
		CheckHealth();
	}

	/// <summary>
	/// The object is deactivated at once, and the networked destroy is delayed.
	/// </summary>
	public virtual void Dismantle() {
		transform.CheckForProjectilesInChildren();
		this.gameObject.SetActive(false);
		MultiplayerMng.Destroy(this, DestroyDelay.SAFE);
	}

	public override void Destroy() {
		// Connectors are collected before dismantling, so neighbours that touched this piece can
		// be refreshed after it is gone.
		var connectors = GetConnectorsAtPlacement();

		Dismantle();

		UpdateConnectorsAtPlacement(connectors);

		Structure?.RemoveConstruction(this);
	}

	/// <summary>
	/// Returns 0 for _myConnector, index + 1 for an entry of _myConnectors, and -1 for any other
	/// connector.
	/// </summary>
	public int GetConnectorId(Connector connector) {
		if (connector == _myConnector) {
			return 0;
		}

		for (int i = 0; i < _myConnectors.Length; i++) {
			if (_myConnectors[i] == connector) {
				return i + 1;
			}
		}

		return -1;
	}

	/// <summary>
	/// Reverses GetConnectorId. An id above _myConnectors.Length indexes past the array and throws.
	/// </summary>
	public Connector GetConnectorById(int id) {
		if (id < 0) {
			return null;
		}

		if (id == 0) {
			return _myConnector;
		}

		return _myConnectors[id - 1];
	}

	public override JObject Save() {
		var data = base.Save();

		// The structure's transform is stored under "Parent" only when a structure exists.
		if (Structure != null) {
			JObject parent = new JObject();
			parent.AddField("Transform", JSerializer.Serialize(Structure.transform));
			data.AddField("Parent", parent);
		}

		var connectorsData = new JObject();
		for (int i = 0; i < _myConnectors.Length; i++) {
			try {
				// Entries are appended in array order; a connector that throws is logged and left
				// out, so later entries move up one position.
				JObject connectorData = _myConnectors[i].Save();
				connectorsData.Add(connectorData);
			}
			catch (System.Exception err) {
				Debug.LogError("Constructing::Load:: Error saving a connector [" + _myConnectors[i].name + "]\n" + err);
			}
		}
		data.AddField("Connectors", connectorsData);

		return data;
	}

	public override void Load(JObject data) {
		base.Load(data);

		CheckHealth();

		// Pos and Rot take the localPosition and localRotation stored under the "Transform" field.
		var parentData = data.GetField("Transform");
		Pos = JSerializer.Deserialize<Vector3>(parentData.GetField("localPosition"));
		Rot = JSerializer.Deserialize<Quaternion>(parentData.GetField("localRotation"));

		// connectors
		var connectorsData = data.GetField("Connectors");
		// Connector data is matched by position. A short list logs each connector without data and
		// skips it, and a failing load is logged without stopping the others.
		for (int i = 0; i < _myConnectors.Length; i++) {
			if (i >= connectorsData.Children.Count) {
				Debug.LogError("Missing data for connector '" + _myConnectors[i].name + "'");
				continue;
			}

			try {
				var connectorData = connectorsData.Children[i];
				if (connectorData != null) {
					_myConnectors[i].Load(connectorData);
				}
				else {
					Debug.LogError("No saved data for connector [" + _myConnectors[i].name + "]");
				}
			}
			catch (System.Exception err) {
				Debug.LogError("Error loading a connector [" + _myConnectors[i].name + "]\n" + err);
			}
		}
	}
}
}
