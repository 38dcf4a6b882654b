/*
 * Gathers crafting materials from the player's inventory, held object and nearby world objects
 * into one lookup keyed by crafting type, then filters the recipe catalogue against that lookup. A
 * chosen recipe either goes straight to the player's holder or starts a coroutine that steers a
 * ghost preview until the player confirms or cancels. GetCraftingMaterials rebuilds
 * _cachedMaterialsLookup, GetCraftingCombinations reads it, Craft moves entries from it into
 * _backupCraftedMaterials, and FinishCrafting consumes those and clears both, so calls must follow
 * that order. Each Replicated* wrapper posts a message so the same player's Crafter on other peers
 * repeats the step, then runs it locally. Save and Load persist only the combination catalogue.
 */
using Prinelix.Crafting.Extensions;
using Prinelix.Events;
using Prinelix.Serialization;
using Prinelix.Serialization.Json;
using Prinelix.Utilities;
using Renmelia;
using Photon.Bolt;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMBT;
using UnityEngine;
using Prinelix.UI;
using Prinelix.Obfuscated.Users;

namespace Prinelix.Crafting
{
    /// <summary>
    /// Per-player crafting component; SetPlayer must be called before any member that reads
    /// _player, which is most of them.
    /// </summary>
    public class Crafter : MonoBehaviour, INeedPlayerComponent, ISaveable

    {
        /// <summary>
        /// Seconds before the first poll and between later polls started by BeginPollMaterials.
        /// </summary>
        private const float MATERIAL_POLLING_INTERVAL_SECONDS = 3.0f;
        /// <summary>
        /// Degrees of yaw added per unit of the mouse X axis while placing.
        /// </summary>
        private const float ROTATION_SENSITIVITY = 3.0f;
        /// <summary>
        /// Length skipped at the start of the placing ray; a frame whose ray is shorter than this
        /// can never be placed.
        /// </summary>
        public const float MIN_DISTANCE = 0.7f;
        /// <summary>
        /// Capacity of the preallocated physics buffers, which caps how many nearby objects one
        /// proximity search can report.
        /// </summary>
        private const int CACHE_SIZE = 128;
        /// <summary>
        /// Shared by every Crafter instance, so setting HighlightColor on one changes the value all
        /// of them read.
        /// </summary>
        public static Color CRAFTING_COLOR;

        /// <summary>
        /// Colour for a valid placement and the value ResetHighlightColor returns to; invalid
        /// placement frames use red instead.
        /// </summary>
        [SerializeField] private Color _craftingHighlightColor;
        [SerializeField] private Projector _craftingAreaProjector;
        [SerializeField] private CrafterState _state;
        [SerializeField] private AudioClip _buildConfirmationSound;
        [SerializeField] private AudioClip _buildCancellationSound;
        [SerializeField] private ParticleSystem _buildConfirmationParticles;
        [SerializeField] private Ghost _ghost;
        /// <summary>
        /// Guards BeginPollMaterials so a second call does not stack another repeating invoke.
        /// </summary>
        private bool _polling = false;
        private CraftingCombinations _craftingCombinations;
        /// <summary>
        /// Recipe being crafted; set by Craft and cleared by FinishCrafting or
        /// CleanupCachedMaterials. While null, AreAllMaterialsAvailable returns false.
        /// </summary>
        private CraftingCombination _currentCombination;
        private const float CRAFTED_NOTIF_TIMEOUT_SECS = 5.0f;
        /// <summary>
        /// Time of the last finished craft, used by PickupAndHandle to throttle the
        /// stored-in-backpack notification.
        /// </summary>
        private float _lastTimeCrafted;
        /// <summary>
        /// Starts false and is only ever set to false here, so the notification gate in
        /// PickupAndHandle depends on the timeout alone.
        /// </summary>
        private bool _firstNotify;

        /// <summary>
        /// Reads and writes the static CRAFTING_COLOR rather than an instance field.
        /// </summary>
        public Color HighlightColor
        {
            get
            {
                return CRAFTING_COLOR;
            }
            set
            {
                CRAFTING_COLOR = value;
            }
        }

        /// <summary>
        /// Assigning an equal state returns early; any change also resets the ghost's highlight to
        /// the default colour.
        /// </summary>
        public CrafterState State
        {
            get
            {
                return _state;
            }
            set
            {
                if (_state.Equals(value))
                {
                    return;
                }

                _state = value;
                ResetHighlightColor();
            }
        }

        IPlayer INeedPlayerComponent.Player { get { return _player; } }

        /// <summary>
        /// Rebuilt on every gather; pairs each item pile with the materials it supplied so
        /// IsPileMaterialAvailable can check the pile's stock.
        /// </summary>
        List<MaterialsInPiles> _pilesForCrafting = new List<MaterialsInPiles>();
        /// <summary>
        /// Materials reserved by Craft for the current recipe; the other player's Crafter also
        /// reads this list in AreAllMaterialsAvailable to detect shared reservations.
        /// </summary>
        List<IBase> _backupCraftedMaterials = new List<IBase>();

        /// <summary>
        /// True while a delayed craft or place callback is pending; blocks scheduling a second one
        /// until the callback resets it.
        /// </summary>
        bool _executingDelayedPlaceAction;
        bool _isPlacing;
        /// <summary>
        /// Read after the placing loop ends: true destroys the craftable, false places it at the
        /// stored final transform.
        /// </summary>
        bool _cancelConstruction;
        ICraftable _placingCraftable;

        IPickupable _currentCraftable;
        /// <summary>
        /// Final transform captured when placing ends and applied to the craftable after the loop.
        /// </summary>
        Vector3 _placingCraftableFinalPos;
        Quaternion _placingCraftableFinalRot;

        /// <summary>
        /// Preallocated buffers for the sphere query, refilled and nulled on every proximity
        /// gather.
        /// </summary>
        Collider[] _colliderCache = new Collider[CACHE_SIZE];
        BaseObject[] _resultsCache = new BaseObject[CACHE_SIZE];

        /// <summary>
        /// Materials by type; each list's order matters because Craft takes entries from the end.
        /// </summary>
        Dictionary<CraftingType, IList<IBase>> _cachedMaterialsLookup = new Dictionary<CraftingType, IList<IBase>>();
        IPlayer _player;

        public event EmptyEventHandler StartedPlacing;
        public event EmptyEventHandler StoppedPlacing;
        public event Action<CraftingCombination> Crafted;
        /// <summary>
        /// Handlers receive the live lookup itself, which the next gather clears and refills.
        /// </summary>
        public event Action<IDictionary<CraftingType, IList<IBase>>> MaterialsUpdated;

        public bool IsPlacing { get { return _isPlacing; } }
        public IPickupable CurrentCraftable { get { return _currentCraftable; } }
        public CraftingCombinations CraftingCombinations { get { return _craftingCombinations; } }

        /// <summary>
        /// The ghost is detached from this object's hierarchy so it can move freely in world space,
        /// reset to the origin and hidden until placing starts. SetHighlightColor already touches
        /// _ghost, so the serialized ghost must be assigned.
        /// </summary>
        private void Awake()
        {
            _craftingCombinations = CraftingCombinations.Create();
            SetHighlightColor(_craftingHighlightColor);
            _ghost.transform.SetParent(null);
            _ghost.transform.position = Vector3.zero;
            _ghost.transform.rotation = Quaternion.identity;
            _ghost.Disable();
        }

        /// <summary>
        /// Subscribes to the holder's PickedUp event so a pickup triggers an immediate material
        /// refresh; OnDestroy removes the handler.
        /// </summary>
        public void SetPlayer(IPlayer player)
        {
            _player = player;
            _player.Holder.PickedUp += Holder_PickedUp;
        }

        /// <summary>
        /// Drops every event subscriber and, because the ghost was detached in Awake and no longer
        /// goes with this object, destroys it explicitly.
        /// </summary>
        private void OnDestroy()
        {
            if (!PrinelixTeam.IsNullOrDestroyed(_player) && _player.Holder != null)
            {
                _player.Holder.PickedUp -= Holder_PickedUp;
            }

            StartedPlacing = null;
            StoppedPlacing = null;
            Crafted = null;
            MaterialsUpdated = null;

            if (PrinelixTeam.IsValid(_ghost))
            {
                PrinelixTeam.Destroy(_ghost.gameObject);
            }
        }

        /// <summary>
        /// The first poll runs after 3 seconds and then every 3 seconds until EndPollMaterials.
        /// </summary>
        public void BeginPollMaterials()
        {
            if (_polling)
            {
                return;
            }

            InvokeRepeating("PollMaterials_InvokeRepeating", MATERIAL_POLLING_INTERVAL_SECONDS, MATERIAL_POLLING_INTERVAL_SECONDS);
            _polling = true;
        }

        /// <summary>
        /// Safe to call when not polling; CancelInvoke with no matching invoke does nothing.
        /// </summary>
        public void EndPollMaterials()
        {
            CancelInvoke("PollMaterials_InvokeRepeating");
            _polling = false;
        }

        /// <summary>
        /// Invoked by name from BeginPollMaterials and EndPollMaterials, so renaming this method
        /// without updating those strings stops polling.
        /// </summary>
        private void PollMaterials_InvokeRepeating()
        {
            GetCraftingMaterials();
            MaterialsUpdated?.Invoke(_cachedMaterialsLookup);
        }

        private void Holder_PickedUp(IPickupable pickupable)
        {
            PollMaterials_InvokeRepeating();
        }

        /// <summary>
        /// Appends to the lookup without clearing it, relying on GetCraftingMaterials to clear
        /// first. Slots are visited in QuantityComparison order and the held object is appended
        /// last, so if its type matches a recipe entry, Craft (which takes from the end of each
        /// list) picks the held object first.
        /// </summary>
        IDictionary<CraftingType, IList<IBase>> GetPlayerCraftingMaterials()
        {
            foreach (StorageSlot<IPickupable> slot in _player.Inventory.GetSlotStorage().GetSlots(StorageSlot<IPickupable>.QuantityComparison))
            {
                foreach (IPickupable pickupable in slot.Objects)
                {
                    AddMaterial(pickupable);
                }
            }

            IPickupable currentObject = _player.Holder.CurrentObject;
            if (!PrinelixTeam.IsNullOrDestroyed(currentObject))
            {
                AddMaterial(currentObject);
            }

            return _cachedMaterialsLookup;
        }

        IDictionary<CraftingType, IList<IBase>> GetProximityCraftingMaterials()
        {
            // Searches a 5-unit sphere around the player on the interactive, small-construction
            // and projectile layers; hits beyond the 128-entry buffers are not reported.
            int componentsInSphereCount = PrinelixPhysics.GetComponentsInSphere_MinAlloc(_player.transform.position, 5.0f, 1 << Layers.INTERACTIVE_OBJECTS | 1 << Layers.CONSTRUCTIONS_SMALL | 1 << Layers.PROJECTILES, _colliderCache, _resultsCache);
            if (componentsInSphereCount > 0)
            {
                // Uses this crafter's facing, flattened to the horizontal plane, while the offsets
                // below are measured from the player's position.
                Vector3 forward = transform.forward;
                forward.y = 0;
                forward.Normalize();
                for (int i = 0; i < componentsInSphereCount; i++)
                {
                    BaseObject item = _resultsCache[i];
                    Vector3 delta = item.transform.position - _player.transform.position;
                    delta.y = 0;
                    delta.Normalize();

                    // Skips objects more than about 53 degrees off the facing direction. Example:
                    // an object straight ahead gives a dot of 1 and is kept; one directly to the
                    // side gives 0 and is skipped. An object exactly above or below the player
                    // normalizes to a zero vector, gives 0 and is skipped too.
                    if (Vector3.Dot(forward, delta) < 0.6f)
                    {
                        continue;
                    }

                    // Pile contents are inserted at the front of their type lists, so Craft uses
                    // them only after the player's own items. The pile itself still falls through
                    // and reaches AddMaterial under its own type unless it is attached.
                    if (item.CraftingType.InteractiveType == InteractiveType.CRAFTING_ITEM_PILE)
                    {
                        ICraftingMaterialProvider itemPile = item as ICraftingMaterialProvider;
                        List<IBase> matsCopy = new List<IBase>();
                        foreach (IPickupable pickupable in itemPile.GetCraftingMaterials())
                        {
                            matsCopy.Add(pickupable);
                            InsertMaterial(0, pickupable);
                        }

                        _pilesForCrafting.Add(new MaterialsInPiles()
                        {
                            pile = itemPile,
                            materials = matsCopy
                        });
                    }

                    // Logs are ignored while they cannot be picked up.
                    if (item.CraftingType.InteractiveType == InteractiveType.CRAFTING_LOG)
                    {
                        var log = item as InteractiveObject_PALM_LOG;
                        if (!log.CanPickUp)
                        {
                            continue;
                        }
                    }

                    // A fire pit is skipped when any of its connectors reports not valid; only
                    // pits with every connector valid stay usable.
                    if (item.CraftingType.InteractiveType == InteractiveType.CRAFTING_FIRE_PIT
                        )
                    {
                        var pitObj = item as Construction_PIT;
                        var isValidInterior = false;
                        for (var j = 0; j < pitObj.MyConnectors.Length; j++)
                        {
                            if (!pitObj.MyConnectors[j].IsValid)
                            {
                                isValidInterior = true;
                                break;
                            }
                        }

                        if (isValidInterior)
                        {
                            continue;
                        }
                    }

                    // Same connector rule as fire pits, applied to campfires.
                    if (item.CraftingType.InteractiveType == InteractiveType.CRAFTING_FIRE)
                    {
                        var campfireObj = item as Construction_CAMPFIRE;
                        var isValidInterior = false;
                        for (var j = 0; j < campfireObj.MyConnectors.Length; j++)
                        {
                            if (!campfireObj.MyConnectors[j].IsValid)
                            {
                                isValidInterior = true;
                                break;
                            }
                        }

                        if (isValidInterior)
                        {
                            continue;
                        }
                    }

                    // Objects attached to something are never offered as materials.
                    IAttachable attachable = item as IAttachable;
                    if (!PrinelixTeam.IsNullOrDestroyed(attachable) && attachable.IsAttached)
                    {
                        continue;
                    }

                    AddMaterial(item);
                }
            }

            // Clears all 128 slots so no reference from this query stays in the shared buffers.
            for (int i = 0; i < CACHE_SIZE; i++)
            {
                _colliderCache[i] = null;
                _resultsCache[i] = null;
            }

            return _cachedMaterialsLookup;
        }

        /// <summary>
        /// Appends without a duplicate check, so an object added twice appears twice in its list.
        /// </summary>
        void AddMaterial(IBase obj)
        {
            CraftingType craftingType = obj.CraftingType;
            if (_cachedMaterialsLookup.ContainsKey(craftingType))
            {
                _cachedMaterialsLookup[craftingType].Add(obj);
            }
            else
            {
                _cachedMaterialsLookup.Add(craftingType, new List<IBase>() { obj });
            }
        }

        /// <summary>
        /// When the type is new, the list simply starts with obj and the index is not used.
        /// </summary>
        void InsertMaterial(int index, IBase obj)
        {
            CraftingType craftingType = obj.CraftingType;
            if (_cachedMaterialsLookup.ContainsKey(craftingType))
            {
                _cachedMaterialsLookup[craftingType].Insert(index, obj);
            }
            else
            {
                _cachedMaterialsLookup.Add(craftingType, new List<IBase>() { obj });
            }
        }

        /// <summary>
        /// Returns false both when the type has no list and when the object is not in it.
        /// </summary>
        bool RemoveMaterial(IBase obj)
        {
            CraftingType craftingType = obj.CraftingType;
            if (_cachedMaterialsLookup.ContainsKey(craftingType))
            {
                return _cachedMaterialsLookup[craftingType].Remove(obj);
            }
            return false;
        }

        /// <summary>
        /// Proximity materials go in first and player materials last, which fixes the order Craft
        /// takes from; both caches are cleared first, so the result reflects only this call.
        /// </summary>
        public IDictionary<CraftingType, IList<IBase>> GetCraftingMaterials()
        {
            _cachedMaterialsLookup.Clear();
            _pilesForCrafting.Clear();

            GetProximityCraftingMaterials();
            GetPlayerCraftingMaterials();

            return _cachedMaterialsLookup;
        }

        public CraftingInfo LastCraftingInfo { get; private set; }

        /// <summary>
        /// Snapshot passed to each combination's IsValid. The craftsmanship level is always set;
        /// with an empty lookup nothing else is. Materials are flattened one entry per object, so
        /// three sticks give three Stick entries.
        /// </summary>
        CraftingInfo GetCraftingInfo()
        {
            CraftingInfo lastCraftingInfo = new CraftingInfo();
            lastCraftingInfo.CurrentCraftsmanshipLevel = _player.PlayerSkills.CraftsmanshipLevel;

            if (_cachedMaterialsLookup.Count == 0)
            {
                return lastCraftingInfo;
            }

            List<CraftingType> types = new List<CraftingType>(_cachedMaterialsLookup.Values.Count);
            foreach (IList<IBase> materials in _cachedMaterialsLookup.Values)
            {
                foreach (IBase material in materials)
                {
                    types.Add(material.CraftingType);
                }
            }

            lastCraftingInfo.CurrentMaterials = types;

            // Prefers the object under the raycaster and falls back to the held object when that
            // is missing, destroyed or of the Empty type.
            IBase constructionCandidate = _player.GameInput.Raycaster.CurrentObject;
            if (PrinelixTeam.IsNullOrDestroyed(constructionCandidate) || constructionCandidate.CraftingType == CraftingType.Empty)
            {
                constructionCandidate = _player.Holder.CurrentObject;
            }

            // Only a SaveablePrefab candidate sets the prefab id and type; anything else leaves
            // those fields unset.
            SaveablePrefab prefab = constructionCandidate as SaveablePrefab;
            if (prefab == null)
            {
                return lastCraftingInfo;
            }

            lastCraftingInfo.CurrentPrefabId = prefab.PrefabId;
            lastCraftingInfo.CurrentType = constructionCandidate.CraftingType;

            return lastCraftingInfo;
        }

        /// <summary>
        /// Returns null rather than an empty list when no materials were found, so callers must
        /// check for null; LastCraftingInfo is refreshed either way.
        /// </summary>
        public IList<CraftingCombination> GetCraftingCombinations()
        {
            GetCraftingMaterials();
            LastCraftingInfo = GetCraftingInfo();

            if (_cachedMaterialsLookup.Count == 0)
            {
                return null;
            }

            // Keeps categories that need no tool or whose tool matches the held object's type;
            // sorting descending on that bool puts matching-tool categories first, so their
            // recipes lead the returned list.
            IEnumerable<CraftingCategory> categories = _craftingCombinations.Categories.Where(category =>
            {
                return category.ToolRequired == new CraftingType(AttributeType.None, InteractiveType.None) || _player.Holder.CurrentObject?.CraftingType == category.ToolRequired;
            }).OrderByDescending(category => category.ToolRequired == _player.Holder.CurrentObject?.CraftingType);

            IEnumerable<CraftingSubcategory> subcategories = categories.SelectMany(category => category.Subcategories);

            // Flattens categories into subcategories and then into the combinations that IsValid
            // accepts for this snapshot.
            return subcategories.SelectMany(subcategory => subcategory.Combinations.Where(combination => combination.IsValid(LastCraftingInfo))).ToList();
        }

        /// <summary>
        /// The player with Id 1 waits one network round trip before a craft or placement takes
        /// effect; every other id waits zero seconds.
        /// </summary>
        private float GetCraftingDelay()
        {
            float delay = 0.0f;
            if ( _player.Id == 1)
            {
                delay = MultiplayerMng.GetRoundTrip();
            }

            return delay;
        }

        /// <summary>
        /// Passing true switches off the default input maps and gameplay input and switches on the
        /// crafting maps; false reverses all three.
        /// </summary>
        void DisableCraftingInput(bool enable)
        {
            _player.Input.SetAndCacheMapsEnabled(!enable, RewiredConsts.Category.Default);
            _player.Input.SetAndCacheMapsEnabled(enable, RewiredConsts.Category.Crafting);
            _player.GameInput.enabled = !enable;
        }

        /// <summary>
        /// Runs on every peer for this player. The owner drives the ghost from its camera and input
        /// and writes ray, yaw and snap data into MultiplayerState each frame; other peers read
        /// those values and repeat the same placement steps. The loop ends once _isPlacing is
        /// cleared by FinishPlacing, FinishPlacingByRecalculation or CancelPlacing.
        /// </summary>
        public IEnumerator PlaceCraftable_Sequence(ICraftable craftable)
        {
            if (_player.IsOwner)
            {
                StartedPlacing?.Invoke();
                DisableCraftingInput(true);
            }

            _ghost.Enable();
            // If the ghost cannot take this craftable's shape, the craftable is destroyed and the
            // coroutine ends before any placing state is set.
            if (!_ghost.Initialize(craftable))
            {
                CancelCrafting(craftable);
                yield break;
            }

            ReplicatedSetActive(craftable, false); // Disable client's craftable object so it doesn't interferes with the raytrace

            Constructing constructing = craftable as Constructing;
            // Cache of the last connector id a non-owner resolved, so the object lookup repeats
            // only when the owner's snap target changes.
            MiniGuid replicantSnappedConnectorConstructingReferenceId = new MiniGuid();
            int replicantSnappedConnectorLocalId = 0;
            Connector replicantSnappedConnector = null;

            float yRotation = 0.0f;

            _cancelConstruction = false;
            _isPlacing = true;
            _placingCraftable = craftable;
            while (_isPlacing)
            {
                PrinelixRay orgRay;
                if (_player.IsOwner)
                {
                    // The owner's ray reaches out to the craftable's placing distance and is
                    // published for other peers to rebuild.
                    orgRay = _player.PlayerCamera.GetRay(craftable.PlacingDistance);

                    _player.MultiplayerState.CrafterRayOrigin = orgRay.OriginPoint;
                    _player.MultiplayerState.CrafterRayDirection = orgRay.Direction;
                    _player.MultiplayerState.CrafterRayLength = orgRay.Length;
                }
                else
                {
                    orgRay = new PrinelixRay(_player.MultiplayerState.CrafterRayOrigin, _player.MultiplayerState.CrafterRayDirection, _player.MultiplayerState.CrafterRayLength);
                }
                PrinelixRay ray = orgRay;

                RaycastHit hit;
                // Clips the ray at terrain. Example: a 4-unit ray hitting ground 2.5 units away is
                // cut to 2.5, so the ghost sits on the hit point.
                if (Physics.Raycast(ray.OriginPoint, ray.Direction, out hit, ray.Length, 1 << Layers.TERRAIN, QueryTriggerInteraction.Ignore))
                {
                    float distance = (ray.OriginPoint - hit.point).magnitude;
                    ray.Length = Mathf.Min(distance, ray.Length);
                }

                Vector3 position = ray.EndPoint;

                // Base rotation uses only the horizontal part of the view direction, so the ghost
                // yaws with the camera but never pitches.
                Vector3 rotationDir = Vector3Tools.Mask(ray.Direction, Vector3Tools.xz);
                Quaternion rotation = Quaternion.LookRotation(rotationDir.normalized);

                if (_player.IsOwner)
                {
                    // Mouse X accumulates into yaw, wrapped once per frame into the 0 to 360
                    // range. Example: 358 plus one axis unit times 3 gives 361, which wraps to 1;
                    // 1 minus 3 gives -2, which wraps to 358.
                    yRotation += _player.Input.GetAxis(RewiredConsts.Action.CameraMouseX) * ROTATION_SENSITIVITY;

                    if (yRotation < 0)
                    {
                        yRotation += 360;
                    }

                    if (yRotation > 360)
                    {
                        yRotation -= 360;
                    }

                    _player.MultiplayerState.CrafterYRotation = yRotation;
                }
                else
                {
                    yRotation = _player.MultiplayerState.CrafterYRotation;
                }

                _ghost.transform.position = position;
                _ghost.transform.rotation = rotation;

                // Moves the ray start 0.7 units forward before the placing test. Example: a
                // 0.5-unit ray gives t of 0.5 and a remaining length of 0, and the check at 540
                // then rejects the frame.
                float t = Mathf.Min(ray.Length, MIN_DISTANCE);
                ray.OriginPoint = ray.OriginPoint + ray.Direction * t;
                ray.Length -= t;

                bool canPlace = false;

                if (_player.IsOwner)
                {
                    // The owner's placement result decides canPlace; for a construction the
                    // snapped connector is published as the owning construction's id split into
                    // two ints plus a local id, or all zeros when not snapped.
                    canPlace = craftable.OwnerPlacing(_ghost.transform, ray, yRotation);
                    if (constructing != null)
                    {
                        if (constructing.IsSnapped)
                        {
                            MiniGuid connectorConstructingReferenceId = constructing.SnappedConnector.Constructing.ReferenceId;
                            _player.MultiplayerState.CrafterSnappedConnectorConstructing[0] = connectorConstructingReferenceId.ToIntLow();
                            _player.MultiplayerState.CrafterSnappedConnectorConstructing[1] = connectorConstructingReferenceId.ToIntHigh();
                            _player.MultiplayerState.CrafterSnappedConnectorLocalId = constructing.SnappedConnector.GetLocalId();
                        }
                        else
                        {
                            _player.MultiplayerState.CrafterSnappedConnectorConstructing[0] = 0;
                            _player.MultiplayerState.CrafterSnappedConnectorConstructing[1] = 0;
                            _player.MultiplayerState.CrafterSnappedConnectorLocalId = 0;
                        }
                    }
                }
                else
                {
                    if (constructing != null)
                    {
                        // Rebuilds the owner's snapped connector id; a changed id is resolved
                        // again, and an unknown construction yields a null connector, which clears
                        // the snap.
                        MiniGuid constructingReferenceId = new MiniGuid(_player.MultiplayerState.CrafterSnappedConnectorConstructing[0], _player.MultiplayerState.CrafterSnappedConnectorConstructing[1]);
                        int constructingLocalId = _player.MultiplayerState.CrafterSnappedConnectorLocalId;
                        if (!replicantSnappedConnectorConstructingReferenceId.Equals(constructingReferenceId) || replicantSnappedConnectorLocalId != constructingLocalId)
                        {
                            Constructing connectorConstructing = MultiplayerMng.FindObject<Constructing>(constructingReferenceId);
                            replicantSnappedConnector = connectorConstructing?.GetConnectorById(constructingLocalId);

                            replicantSnappedConnectorConstructingReferenceId = constructingReferenceId;
                            replicantSnappedConnectorLocalId = constructingLocalId;
                        }

                        constructing.SetSnapped(replicantSnappedConnector);
                    }

                    // Applies % 360 to the received yaw before placing the replica.
                    canPlace = craftable.ReplicantPlacing(_ghost.transform, ray, yRotation % 360);
                }

                // Frames whose ray was shorter than MIN_DISTANCE are rejected.
                canPlace &= Mathf.Approximately(t, MIN_DISTANCE);
                canPlace &= !_ghost.Colliding;

                bool tooCloseToPlayer = craftable.CheckProximity(_ghost.transform);
                canPlace &= !tooCloseToPlayer;

                RaycastHit groundHit;
                // Casts 15 units down from 5 units above the ghost; terrain tagged NoBuilding
                // blocks only IConstructable craftables.
                if (canPlace && Physics.Raycast(_ghost.transform.position + Vector3.up * 5, Vector3.down, out groundHit, 15.0f, 1 << Layers.TERRAIN, QueryTriggerInteraction.Ignore)
                    && groundHit.collider.CompareTag("NoBuilding") && craftable is IConstructable)
                {
                    canPlace = false;
                }

                // Rechecked every frame, so if a reserved material is taken or destroyed
                // mid-placement the ghost turns red and placing is refused.
                if (!AreAllMaterialsAvailable())
                {
                    canPlace = false;
                }

                Color color = canPlace ? _craftingHighlightColor : Color.red;
                SetHighlightColor(color);

                if (_player.IsOwner)
                {
                    // Feedback on build is checked in order: too close to the player, then in the
                    // way, then any other failure; only a fully valid frame schedules placement.
                    if (_player.Input.GetButtonDown(RewiredConsts.Action.CraftingBuild))
                    {
                        if (tooCloseToPlayer)
                        {
                            LocalizedNotification.Post(_player, NotificationPriority.Immediate, 4.0f, "CONSTRUCTING_NTF_CANT_BUILD_TOO_CLOSE_DESC");
                            AudioManager.GetAudioPlayer().Play2D(_buildCancellationSound, AudioMixerChannel.UI, AudioPlayMode.Single);
                        }
                        else if (_ghost.Colliding)
                        {
                            var notification = new LocalizedNotification(new Notification()) { Priority = NotificationPriority.Immediate, Duration = 4.0f, PlayerId = _player.Id };
                            notification.MessageText.SetTerm("CONSTRUCTING_NTF_CANT_BUILD_IN_WAY_DESC");
                            notification.Raise();

                            AudioManager.GetAudioPlayer().Play2D(_buildCancellationSound, AudioMixerChannel.UI, AudioPlayMode.Single);
                        }
                        else if (!canPlace)
                        {
                            AudioManager.GetAudioPlayer().Play2D(_buildCancellationSound, AudioMixerChannel.UI, AudioPlayMode.Single);
                        }
                        else
                        {
                            if (!_executingDelayedPlaceAction)
                            {
                                // After the crafting delay, collision and materials are checked
                                // again; on success the ghost transform at callback time, not at
                                // the button press, becomes final. On failure the reservation is
                                // released but _isPlacing stays true, so the ghost keeps following
                                // the player.
                                PrinelixTiming.WaitAnd(GetCraftingDelay(), () =>
                                {
                                    _executingDelayedPlaceAction = false;
                                    if (!_ghost.Colliding)
                                    {
                                        if (AreAllMaterialsAvailable() || IsCraftingFree())
                                        {
                                            ReplicatedFinishPlacing(_ghost.transform.position, _ghost.transform.rotation, orgRay, yRotation, craftable);
                                            _placingCraftableFinalPos = _ghost.transform.position;
                                            _placingCraftableFinalRot = _ghost.transform.rotation;
                                            _isPlacing = false;
                                            return;
                                        }
                                    }

                                    CleanupCachedMaterials();
                                });
                            }
                            // Set after scheduling so further build presses do nothing until the
                            // callback clears it.
                            _executingDelayedPlaceAction = true;
                        }
                    }
                    else if (_player.Input.GetButtonDown(RewiredConsts.Action.CraftingCancelBuild))
                    {
                        ReplicatedCancelPlacing();
                    }
                }

                // One iteration per frame.
                yield return null;
            }

            _placingCraftable = null;

            // Figure out where to place this craftable
            if (craftable != null)
            {
                if (_cancelConstruction)
                {
                    CancelCrafting(craftable);
                }
                else
                {
                    // The craftable, hidden since before the loop, is moved to the stored final
                    // transform before the effects and material consumption run.
                    craftable.transform.position = _placingCraftableFinalPos;
                    craftable.transform.rotation = _placingCraftableFinalRot;

                    ConfirmConstruction(craftable.transform.position);
                    FinishCrafting(craftable);

                    if (Game.Mode.IsMaster())
                    {
                        // The master shows the object locally at once and tells peers to show it
                        // after one round trip.
                        ReplicatedSetActive(craftable, true, MultiplayerMng.GetRoundTrip());
                        craftable.Place();
                    }
                    else
                    {
                        ISaveablePrefab prefab = craftable as ISaveablePrefab;
                        // Off the master, the local instance is destroyed when the prefab is a
                        // multiplayer entity whose IsOwner is true, or when the construction is
                        // not snapped and its structure prefab is a multiplayer entity; otherwise
                        // it is shown and placed locally.
                        bool isPrefabAMultiplayerEntity = prefab != null ? prefab.IsMultiplayerEntity : false;
                        bool isNotOwnedByPlayer = isPrefabAMultiplayerEntity && prefab.IsOwner;
                        bool isStructurePrefabAMultiplayerEntity = constructing?.IsStructurePrefabAMultiplayerEntity() ?? false;
                        bool isNotSnapped = constructing?.SnappedConnector == null;

                        if ((isPrefabAMultiplayerEntity && isNotOwnedByPlayer)
                            || (isNotSnapped && isStructurePrefabAMultiplayerEntity))
                        {
                            MultiplayerMng.Destroy((SaveablePrefab)craftable, DestroyDelay.NOW);
                        }
                        else
                        {
                            craftable.gameObject.SetActive(true);
                            craftable.Place();
                        }
                    }
                }
            }

            // Cleanup for every ending of the loop; input and UI are restored only on the owner.
            _ghost.Disable();

            if (_player.IsOwner)
            {
                StoppedPlacing?.Invoke();
                DisableCraftingInput(false);
                _player.PlayerUI.Refresh(RefreshUIMode.Refresh);
            }
        }

        /// <summary>
        /// Returns false, so each `AreAllMaterialsAvailable() || IsCraftingFree()` comes down to
        /// the materials check.
        /// </summary>
        bool IsCraftingFree()
        {
            return false;
        }

        /// <summary>
        /// Counts reserved dummy materials of the same type, finds the pile whose recorded list
        /// holds this exact object, and requires the pile's stored count to be at least that count.
        /// Example: two dummy sticks reserved and a pile storing one gives false. A material found
        /// in no recorded pile also gives false.
        /// </summary>
        bool IsPileMaterialAvailable(IPickupable material)
        {
            int occurrences = 0;
            foreach (IBase backupMat in _backupCraftedMaterials)
            {
                if (backupMat is IPickupable && (backupMat as IPickupable).IsDummy() && backupMat.CraftingType == material.CraftingType)
                {
                    occurrences++;
                }
            }

            foreach (MaterialsInPiles materialInPile in _pilesForCrafting)
            {
                foreach (IBase backupMat in materialInPile.materials)
                {
                    if (backupMat == material)
                    {
                        return (materialInPile.pile as ConstructionObject_ITEM_PILE).SlotStorage.GetStoredCount() >= occurrences;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// First phase: the recipe's types, minus the first for an extension, lose one entry per
        /// reserved material's type; anything left over means false. Example: recipe Stick, Stick,
        /// Rope with reserved Stick and Rope leaves one Stick, so false. A null combination is also
        /// false. The second phase can only lower the result to false, never raise it.
        /// </summary>
        bool AreAllMaterialsAvailable()
        {
            bool result = true;
            if (_currentCombination != null)
            {
                List<CraftingType> requiredMaterialsTypes = _currentCombination.Materials.Skip(_currentCombination.IsExtension ? 1 : 0).ToList();

                foreach (IBase backupMaterial in _backupCraftedMaterials)
                {
                    requiredMaterialsTypes.Remove(backupMaterial.CraftingType);
                }

                if (requiredMaterialsTypes.Count > 0)
                {
                    result = false;
                }
            }
            else
            {
                result = false;
            }

            foreach (IBase backupMaterial in _backupCraftedMaterials)
            {
                bool isPickedUpByCurrentPlayer = false;

                InteractiveObject obj = backupMaterial as InteractiveObject;
                if (obj != null)
                {
                    // A holder that is in the middle of picking up the object counts as holding it
                    // and overrides the object's own pickup state and owner id.
                    bool isPickedUpByAnyone = obj.IsPickedUp;
                    int ownerId = obj.OwnerId;

                    foreach (IPlayer player in PlayerRegistry.AllPlayers)
                    {
                        if (player.Holder.IsPickingUp(obj))
                        {
                            isPickedUpByAnyone = true;
                            ownerId = player.Id;
                            break;
                        }
                    }

                    bool isCurrentPlayer = _player.Id.Equals(ownerId);
                    bool isPickedUpByOtherPlayer = isPickedUpByAnyone && !isCurrentPlayer;
                    isPickedUpByCurrentPlayer = isPickedUpByAnyone && isCurrentPlayer;

                    // An item held by another player fails the check and stops the scan.
                    if (isPickedUpByOtherPlayer)
                    {
                        result = false;
                        break;
                    }
                }

                // Dummy pile materials must still exist and their pile must have stock; real
                // objects must exist and be active in the hierarchy unless this player is holding
                // them.
                if (backupMaterial is IPickupable && (backupMaterial as IPickupable).IsDummy())
                {
                    if (PrinelixTeam.IsNullOrDestroyed(backupMaterial as DummyPickupable) || !IsPileMaterialAvailable(backupMaterial as IPickupable))
                    {
                        result = false;
                        break;
                    }
                }
                else if (PrinelixTeam.IsNullOrDestroyed(backupMaterial) || PrinelixTeam.IsNullOrDestroyed(backupMaterial.gameObject) || (!isPickedUpByCurrentPlayer && !backupMaterial.gameObject.activeInHierarchy))
                {
                    result = false;
                    break;
                }

                // When players 0 and 1 reserve the same item, player 1 loses it unless it is
                // placing and player 0 is not; player 0 loses it only when player 1 is placing and
                // player 0 is not. Example: both reserved the same log and neither is placing, so
                // player 1 fails and player 0 keeps it.
                if (_player.Id == 1)
                {
                    IPlayer otherPlayer = PlayerUtilities.GetPlayerFromId(0);

                    if ((!IsPlacing || otherPlayer.Crafter.IsPlacing) && otherPlayer.Crafter._backupCraftedMaterials.Contains(backupMaterial))
                    {
                        result = false;
                    }
                }
                else if (_player.Id == 0 && PlayerRegistry.AllPlayers.Count > 1)
                {
                    IPlayer otherPlayer = PlayerUtilities.GetPlayerFromId(1);

                    if (!IsPlacing && otherPlayer.Crafter.IsPlacing && otherPlayer.Crafter._backupCraftedMaterials.Contains(backupMaterial))
                    {
                        result = false;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Compares by reference against the current reservation only.
        /// </summary>
        public bool CraftingWithMaterial(IPickupable pickupable)
        {
            foreach (IBase backupMaterial in _backupCraftedMaterials)
            {
                if (backupMaterial == pickupable)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Owner-side end of placing; only pos and rot are stored, and the coroutine applies them
        /// after its loop.
        /// </summary>
        void FinishPlacing(Vector3 pos, Quaternion rot, PrinelixRay ray, float yRotation, ICraftable craftable)
        {
            _isPlacing = false;
            // Don't cancel construction
            _cancelConstruction = false;

            // Save transform that ghost had
            _placingCraftableFinalPos = pos;
            _placingCraftableFinalRot = rot;
        }

        /// <summary>
        /// Peer-side end of placing: rebuilds the final transform from the owner's ray with the
        /// same terrain clip, MIN_DISTANCE offset and ReplicantPlacing used in the loop, so the
        /// result comes from local physics. Reads _placingCraftable, which is set only while
        /// PlaceCraftable_Sequence is running.
        /// </summary>
        void FinishPlacingByRecalculation(PrinelixRay orgRay, float yRotation, Connector snppedConnector)
        {
            ICraftable craftable = _placingCraftable;

            Constructing constructing = craftable as Constructing;

            // Raycast using the recieved data
            PrinelixRay ray = orgRay;
            RaycastHit hit;
            if (Physics.Raycast(ray.OriginPoint, ray.Direction, out hit, ray.Length, 1 << Layers.TERRAIN, QueryTriggerInteraction.Ignore))
            {
                float distance = (ray.OriginPoint - hit.point).magnitude;
                ray.Length = Mathf.Min(distance, ray.Length);
            }

            Vector3 pos = ray.EndPoint;
            Quaternion rot = Quaternion.LookRotation(Vector3Tools.Mask(ray.Direction, Vector3Tools.xz).normalized);

            _ghost.transform.position = pos;
            _ghost.transform.rotation = rot;

            float t = Mathf.Min(ray.Length, MIN_DISTANCE);
            ray.OriginPoint = ray.OriginPoint + ray.Direction * t;
            ray.Length -= t;

            // A null connector leaves whatever snap the construction already had.
            if (snppedConnector != null)
            {
                constructing.SetSnapped(snppedConnector);
            }

            // Place construction
            craftable.ReplicantPlacing(_ghost.transform, ray, yRotation % 360);

            _placingCraftableFinalPos = _ghost.transform.position;
            _placingCraftableFinalRot = _ghost.transform.rotation;

            // Clearing _isPlacing ends the coroutine's loop on its next frame, and it then places
            // the craftable.
            _isPlacing = false;
            _cancelConstruction = false;
        }

        /// <summary>
        /// Releases the reservation and current recipe; the material lookup is left as it is.
        /// </summary>
        void CleanupCachedMaterials()
        {
            _backupCraftedMaterials.Clear();
            _pilesForCrafting.Clear();

            _currentCraftable = null;
            _currentCombination = null;
        }

        /// <summary>
        /// Marks the placement as cancelled so the coroutine destroys the craftable after its loop
        /// exits.
        /// </summary>
        public void CancelPlacing()
        {
            CleanupCachedMaterials();

            _isPlacing = false;
            _cancelConstruction = true;
        }

        /// <summary>
        /// Reserves one material per recipe entry, minus the first for an extension, taking the
        /// last object of the matching list. Example: Stick, Stick against Stick list a, b, c
        /// reserves c then b and leaves a. A missing type is skipped, so AreAllMaterialsAvailable
        /// later fails. After the crafting delay the prefab is instantiated with referenceId, which
        /// is the id sent to peers by ReplicatedCraft.
        /// </summary>
        public void Craft(CraftingCombination combination, MiniGuid referenceId)
        {
            _currentCombination = combination;

            // Take materials from the lookup and cache them in the backup
            _backupCraftedMaterials.Clear();
            foreach (CraftingType craftableMaterial in _currentCombination.Materials.Skip(_currentCombination.IsExtension ? 1 : 0))
            {
                IList<IBase> availableMaterials;
                if (_cachedMaterialsLookup.TryGetValue(craftableMaterial, out availableMaterials))
                {
                    for (int i = availableMaterials.Count - 1; i >= 0; --i)
                    {
                        IBase material = availableMaterials[i];
                        availableMaterials.Remove(material);
                        _backupCraftedMaterials.Add(material);
                        break;
                    }
                }
            }

            // While a delayed action is pending, the reservation above is still replaced but no
            // new instantiation is scheduled.
            if (!_executingDelayedPlaceAction)
            {
                if (_player.IsOwner)
                {
                    DisableCraftingInput(true);
                }

                PrinelixTiming.WaitAnd(GetCraftingDelay(), () =>
                {
                    if (_player.IsOwner)
                    {
                        DisableCraftingInput(false);
                    }

                    _executingDelayedPlaceAction = false;
                    if (AreAllMaterialsAvailable() || IsCraftingFree())
                    {
                        var instance = MultiplayerMng.Instantiate<BaseObject>(_currentCombination.PrefabAssetPath, referenceId);
                        Craft((SaveablePrefab)instance);
                        return;
                    }

                    CleanupCachedMaterials();
                });

                _executingDelayedPlaceAction = true;
            }
        }

        /// <summary>
        /// An immediate craftable finishes at once. A pickupable one is handed to the holder on the
        /// master if it fits, otherwise placed in the world; other peers destroy their own
        /// instance. Anything else enters the placement coroutine. An object without ICraftable is
        /// logged and destroyed.
        /// </summary>
        void Craft(SaveablePrefab obj)
        {
            ICraftable craftableObj = obj as ICraftable;
            if (!PrinelixTeam.IsNullOrDestroyed(craftableObj))
            {
                craftableObj.CreatorId = _player.Id;
                craftableObj.OnBeginCrafting();

                if (craftableObj.CraftImmediate)
                {
                    FinishCrafting(craftableObj);
                }
                else
                {
                    var asPickupable = obj as IPickupable;
                    _currentCraftable = asPickupable;

                    if (!PrinelixTeam.IsNullOrDestroyed(asPickupable) && asPickupable.CanPickUp)
                    {
                        if (Game.Mode.IsMaster())
                        {
                            if (_player.Holder.CanPickup(asPickupable, true))
                            {
                                ReplicatedPickupAndHandle(craftableObj, false);
                            }
                            else
                            {
                                ReplicatedPlacePickupable(asPickupable);
                            }
                        }
                        else
                        {
                            MultiplayerMng.Destroy((SaveablePrefab)craftableObj, DestroyDelay.NOW);
                        }
                    }
                    else
                    {
                        StartCoroutine(PlaceCraftable_Sequence(craftableObj));
                    }

                }
            }
            else
            {
                Debug.LogError("Crafter::Construct:: No [Constructing] component found on [" + obj.name + "]");
                PrinelixTeam.Destroy(obj.gameObject);
            }
        }

        /// <summary>
        /// Posts the item-not-stored notification, then starts placing the item in the world.
        /// </summary>
        public void PlacePickupable(IPickupable pickupable)
        {
            LocalizedNotification.Post(_player, NotificationPriority.Normal, 4.0f, "CRAFTING_MENU_NTF_ITEM_NOT_STORED_BACKPACK_DESC", pickupable.DisplayName);
            StartCoroutine(PlaceCraftable_Sequence(pickupable as ICraftable));
        }

        /// <summary>
        /// Notifies only when more than 5 seconds have passed since the last craft. Example:
        /// crafting at 10 s and again at 13 s shows no second notice; at 16 s it shows one. If the
        /// pickup fails, an error is logged and nothing is consumed.
        /// </summary>
        private void PickupAndHandle(ICraftable pickupable, bool animate)
        {
            if (_player.Holder.Pickup((IPickupable)pickupable, false))
            {
                bool notified = _firstNotify || Time.time - _lastTimeCrafted > CRAFTED_NOTIF_TIMEOUT_SECS;
                // Notify
                if (_player.Holder.CurrentObject != null & notified)
                {
                    LocalizedNotification.Post(_player, NotificationPriority.Normal, 4.0f, "CRAFTING_MENU_NTF_ITEM_STORED_BACKPACK_DESC", pickupable.DisplayName);

                    _firstNotify = false;
                }

                FinishCrafting(pickupable);
            }
            else
            {
                MultiplayerMng.LogError("PickupAndHandle " + pickupable.GetType().Name + " should be used when the action is doable", null);
            }
        }

        /// <summary>
        /// Does nothing when no recipe is active, so a second call for the same craft has no
        /// effect. Grants experience and stats, bumps the recipe's count, raises Crafted, consumes
        /// the reserved materials, then clears the lookup so stale entries cannot be reused before
        /// the next gather.
        /// </summary>
        void FinishCrafting(ICraftable craftable)
        {
            if (_currentCombination != null)
            {
                craftable.OnCrafted(_player);

                EventManager.RaiseEvent(new ExperienceEvent(_player.Id, PlayerSkills.Skills.CRAFTSMANSHIP, _currentCombination.ExpRewardOnCraft));
                EventManager.RaiseEvent(new AddStatsEvent(_player.Id, new Stats()
                {
                    ItemsCrafted = 1,
                }));
                _currentCombination.CraftedCount++;

                Crafted?.Invoke(_currentCombination);

                DestroyBackupMaterials();
                _cachedMaterialsLookup.Clear();
                CleanupCachedMaterials();

                _currentCombination = null;
                _lastTimeCrafted = Time.time;
            }
        }

        /// <summary>
        /// Destroys the craftable through the multiplayer manager, resets the highlight and
        /// releases the reservation.
        /// </summary>
        public void CancelCrafting(ICraftable craftable)
        {
            MultiplayerMng.Destroy((SaveablePrefab)craftable, DestroyDelay.NOW);
            ResetHighlightColor();
            CleanupCachedMaterials();

            AudioManager.GetAudioPlayer().Play2D(_buildCancellationSound, AudioMixerChannel.UI, AudioPlayMode.Single);
        }

        /// <summary>
        /// Writes the shared static colour and passes its linear-space value to the ghost.
        /// </summary>
        public void SetHighlightColor(Color color)
        {
            HighlightColor = color;
            _ghost.SetHighlightColor(HighlightColor.linear);
        }

        public void ResetHighlightColor()
        {
            SetHighlightColor(_craftingHighlightColor);
        }

        public void EnableProjector(bool enable)
        {
            _craftingAreaProjector.enabled = enable;
        }

        /// <summary>
        /// Particles are optional; an unassigned system skips the effect.
        /// </summary>
        void ConfirmConstruction(Vector3 position)
        {
            AudioManager.GetAudioPlayer().Play3D(_buildConfirmationSound, position, AudioMixerChannel.FX, AudioRollOffDistance.Near, AudioPlayMode.Single);

            if (_buildConfirmationParticles)
            {
                _buildConfirmationParticles.transform.position = position;
                _buildConfirmationParticles.Play();
            }
        }

        /// <summary>
        /// Calls Consume on every reserved object that implements ICraftingMaterial and skips the
        /// rest; the list is cleared afterwards by FinishCrafting.
        /// </summary>
        void DestroyBackupMaterials()
        {
            foreach (IBase material in _backupCraftedMaterials)
            {
                ICraftingMaterial asCraftingMaterial = material as ICraftingMaterial;
                if (!PrinelixTeam.IsNullOrDestroyed(asCraftingMaterial))
                {
                    asCraftingMaterial.Consume();
                }
            }
        }

        #region Replication
        /// <summary>
        /// Tells peers to set the same active state on their copy of the prefab.
        /// </summary>
        class ReplicateSetActive : I_MultiplayerMessage
        {
            [I_Replicate] public SaveablePrefab SaveablePrefab;
            [Replicate] public bool Active;

            public override void OnPeer()
            {
                SaveablePrefab.gameObject.SetActive(Active);
            }
        }

        /// <summary>
        /// Posts only in multiplayer and for a multiplayer-entity prefab; with a delay only the
        /// post waits, and the local change always happens at once.
        /// </summary>
        void ReplicatedSetActive(ICraftable craftable, bool active, float delay = 0.0f)
        {
            SaveablePrefab prefab = craftable as SaveablePrefab;
            bool isValidMultiplayerPrefab = Game.Mode.IsMultiplayer() && !PrinelixTeam.IsNullOrDestroyed(prefab) && prefab.IsMultiplayerEntity;
            if (isValidMultiplayerPrefab)
            {
                if (delay != 0.0f)
                {
                    PrinelixTiming.WaitAnd(delay, () => new ReplicateSetActive() { SaveablePrefab = prefab, Active = active }.Post());
                }
                else
                {
                    new ReplicateSetActive() { SaveablePrefab = prefab, Active = active }.Post();
                }
            }

            craftable.gameObject.SetActive(active);
        }

        /// <summary>
        /// Makes the same player's Crafter on a peer place the given pickupable.
        /// </summary>
        class ReplicatePlacePickupable : I_MultiplayerMessage
        {
            [Replicate] public IPlayer Player;
            [I_Replicate] public IPickupable Pickupable;

            public override void OnPeer()
            {
                Player.Crafter.PlacePickupable(Pickupable);
            }
        }

        /// <summary>
        /// Posts only when this peer is the server, then always places locally.
        /// </summary>
        void ReplicatedPlacePickupable(IPickupable pickupable)
        {
            if (Game.Mode.IsServer())
            {
                new ReplicatePlacePickupable() { Player = _player, Pickupable = pickupable }.Post();
            }

            PlacePickupable(pickupable);
        }

        /// <summary>
        /// Makes the same player's Crafter on a peer pick up and finish the craftable.
        /// </summary>
        class ReplicatePickupAndHandle : I_MultiplayerMessage
        {
            [Replicate] public IPlayer Player;
            [I_Replicate] public IPickupable Pickupable;
            [Replicate] public bool Animate;

            public override void OnPeer()
            {
                Player.Crafter.PickupAndHandle(Pickupable as ICraftable, Animate);
            }
        }

        /// <summary>
        /// Posts only when this peer is the server, then always runs the pickup locally.
        /// </summary>
        public void ReplicatedPickupAndHandle(ICraftable pickupable, bool animate)
        {
            if (Game.Mode.IsServer())
            {
                new ReplicatePickupAndHandle() { Player = _player, Pickupable = (IPickupable)pickupable, Animate = animate }.Post();
            }

            PickupAndHandle(pickupable, animate);
        }

        /// <summary>
        /// Moves the peer's copy of the player to the sender's position before gathering, so the
        /// proximity sphere there has the same centre.
        /// </summary>
        class ReplicateGetCraftingMaterials : MultiplayerMessage
        {
            [Replicate] public IPlayer Player;
            [Replicate] public Vector3 Position;
            public override void OnPeer()
            {
                Player.transform.position = Position;

                Player.Crafter.GetCraftingMaterials();
            }
        }

        /// <summary>
        /// Also copies the sender's raycaster target, so GetCraftingInfo on the peer picks the same
        /// construction candidate.
        /// </summary>
        class ReplicateGetCraftingCombinations : MultiplayerMessage
        {
            [Replicate] public IPlayer Player;
            [Replicate] public Vector3 Position;
            [Replicate] public ISaveablePrefab RaycasterCurrentObject;

            public override void OnPeer()
            {
                Player.transform.position = Position;
                Player.User.Controller.Raycaster.SetCurrentObject(RaycasterCurrentObject as IBase);

                Player.Crafter.GetCraftingCombinations();
            }
        }

        /// <summary>
        /// The returned list is computed locally; peers compute their own and return nothing to the
        /// sender.
        /// </summary>
        public IList<CraftingCombination> ReplicatedGetCraftingCombinations()
        {
            if (Game.Mode.IsMultiplayer())
            {
                new ReplicateGetCraftingCombinations() { Player = _player, Position = _player.transform.position, RaycasterCurrentObject = _player.User.Controller.Raycaster.CurrentObject as ISaveablePrefab }.Post();
            }

            return GetCraftingCombinations();
        }

        public IDictionary<CraftingType, IList<IBase>> ReplicatedGetCraftingMaterials()
        {
            if (Game.Mode.IsMultiplayer())
            {
                new ReplicateGetCraftingMaterials() { Player = _player, Position = _player.transform.position }.Post();
            }

            return GetCraftingMaterials();
        }

        /// <summary>
        /// Sends the recipe as its index; an index outside the peer's catalogue gives null and the
        /// message is ignored.
        /// </summary>
        class ReplicateCraft : MultiplayerMessage
        {
            [Replicate] public IPlayer Player;
            [Replicate] public Int16 CombinationIndex;
            [Replicate] public MiniGuid ReferenceId;

            public override void OnPeer()
            {
                // Resolve combination
                CraftingCombination craftingCombination = Player.Crafter._craftingCombinations.Combinations.ElementAtOrDefault(CombinationIndex);
                if (craftingCombination == null)
                {
                    return;
                }

                Player.Crafter.Craft(craftingCombination, ReferenceId);
            }
        }

        /// <summary>
        /// The reference id is generated here and sent, so every peer instantiates the crafted
        /// object under the same id. Only the owner in multiplayer posts, and the local craft is
        /// scheduled after the crafting delay.
        /// </summary>
        public void ReplicatedCraft(CraftingCombination combination)
        {
            MiniGuid miniGuid = MiniGuid.New();

            if (Game.Mode.IsMultiplayer() && _player.IsOwner)
            {
                new ReplicateCraft() { Player = _player, CombinationIndex = combination.SelfIndex, ReferenceId = miniGuid }.Post();
            }

            if (!_executingDelayedPlaceAction)
            {
                if (_player.IsOwner)
                {
                    DisableCraftingInput(true);
                }

                PrinelixTiming.WaitAnd(GetCraftingDelay(), () =>
                {
                    if (_player.IsOwner)
                    {
                        DisableCraftingInput(false);
                    }

                    _executingDelayedPlaceAction = false;
                    Craft(combination, miniGuid);
                });
            }

            _executingDelayedPlaceAction = true;
        }

        /// <summary>
        /// Carries the owner's final ray, yaw and snap target, so peers recompute the position
        /// instead of receiving it.
        /// </summary>
        class ReplicateFinishPlacing : MultiplayerMessage
        {
            [Replicate] public IPlayer Player;
            [Replicate] public Vector3 RayOrigin;
            [Replicate] public Vector3 RayDirection;
            [Replicate] public float RayLength;
            [Replicate] public float YRotation;
            [Replicate] public Constructing SnappedConnectorConstructing;
            [Replicate] public byte SnappedConnectorLocalId;

            public ReplicateFinishPlacing()
            {

            }

            public ReplicateFinishPlacing(IPlayer player, PrinelixRay ray, float yRotation, ICraftable craftable)
            {
                Player = player;

                RayOrigin = ray.OriginPoint;
                RayDirection = ray.Direction;
                RayLength = ray.Length;
                YRotation = yRotation;

                // When nothing is snapped, the connector fields keep their defaults and OnPeer
                // resolves no connector.
                Constructing constructing = craftable as Constructing;
                if (constructing != null && constructing.SnappedConnector != null)
                {
                    SnappedConnectorConstructing = constructing.SnappedConnector.Constructing;
                    SnappedConnectorLocalId = (byte)constructing.SnappedConnector.GetLocalId();
                }
            }

            /// <summary>
            /// A null SnappedConnectorConstructing gives a null connector, which
            /// FinishPlacingByRecalculation ignores.
            /// </summary>
            public override void OnPeer()
            {
                Connector connector = SnappedConnectorConstructing?.GetConnectorById(SnappedConnectorLocalId);

                Player.Crafter.FinishPlacingByRecalculation(new PrinelixRay(RayOrigin, RayDirection, RayLength), YRotation, connector);
            }
        }

        /// <summary>
        /// The owner uses the exact ghost transform locally, while peers get only the ray to
        /// recalculate from.
        /// </summary>
        void ReplicatedFinishPlacing(Vector3 pos, Quaternion rot, PrinelixRay ray, float yRotation, ICraftable craftable)
        {
            if (Game.Mode.IsMultiplayer() && _player.IsOwner)
            {
                new ReplicateFinishPlacing(_player, ray, yRotation, craftable).Post();
            }

            FinishPlacing(pos, rot, ray, yRotation, craftable);
        }

        /// <summary>
        /// Makes the same player's Crafter on a peer cancel its placement.
        /// </summary>
        class ReplicateCancelPlacing : MultiplayerMessage
        {
            [Replicate] public IPlayer Player;

            public override void OnPeer()
            {
                Player.Crafter.CancelPlacing();
            }
        }

        /// <summary>
        /// Only the owner in multiplayer posts; the cancel always runs locally.
        /// </summary>
        void ReplicatedCancelPlacing()
        {
            if (Game.Mode.IsMultiplayer() && _player.IsOwner)
            {
                new ReplicateCancelPlacing() { Player = _player }.Post();
            }

            CancelPlacing();
        }
        #endregion

        /// <summary>
        /// Only the combination catalogue is saved; the field is left out when its serializer
        /// returns null.
        /// </summary>
        public JObject Save()
        {
            JObject saveObject = new JObject();

            JObject combinationsObject = SavingUtilities.Save(_craftingCombinations);
            if ( combinationsObject != null )
            {
                saveObject.AddField("Combinations", combinationsObject);
            }
            return saveObject;
        }

        /// <summary>
        /// Reads the Combinations field back into the catalogue created in Awake.
        /// </summary>
        public void Load(JObject data)
        {
            JObject combinationsObject = data.GetField("Combinations");
            SavingUtilities.Load(_craftingCombinations, combinationsObject);
        }

        /// <summary>
        /// Pairs a pile with the materials it supplied during the last gather.
        /// </summary>
        private struct MaterialsInPiles
        {
            public ICraftingMaterialProvider pile;
            public List<IBase> materials;
        }
    }
}
