/*
 * Defines an object players can pick up, drag, use alone or on another object, consume in crafting
 * and save with its physics and usage state. Awake captures the starting durability and rigidbody
 * drag values; Store later restores the drag values, and GetHealthUnits divides by the durability
 * value. Start subscribes to player disconnects, and OnDestroy clears the three C# events and
 * removes that listener. Store and DisablePhysics force kinematic mode and reconfigure colliders
 * while the object is held. Release goes through EnablePhysics to reapply the draggable backing
 * value and the serialized kinematic setting. UseOnObject raises Used and then calls DamageObject,
 * which spends one durability point per hit and then either marks the item empty or destroys it.
 */
using System;
using Prinelix;
using Prinelix.Events;
using Prinelix.Language;
using Prinelix.Serialization.Json;
using Prinelix.UI;
using Prinelix.Utilities;
using Renmelia;
using UnityActionsManagers.GameStateMachine;
using UnityEngine;
using UnityEngine.Serialization;

namespace Prinelix
{
/// <summary>
/// GetDescription, GetClassification, Consume and CollisionDetectionMode are implemented
/// explicitly, so callers reach them only through IDisplayableStorable,
/// ICraftingDisplayableStorable, ICraftingMaterial and IPhysical references.
/// </summary>
public class InteractiveObject : BaseObject, IPickupable, IAnimatablePrimary, IUseable, IDraggable, IPhysical,
    IInteractable, ISelectable, IHasCraftingType, ICraftingDisplayableStorable, IDisplayableStorable, IStorable, ISaveablePrefab, ICraftingMaterial
{
    /// <summary>
    /// Raised by Store with this object as argument, before colliders and kinematic state are
    /// changed; OnDestroy sets it to null.
    /// </summary>
    public event Action<IPickupable> PickedUp;
    /// <summary>
    /// Raised by BeginDrag; OnDestroy clears it together with EndDragged.
    /// </summary>
    public event Action<IDraggable> BeginDragged;
    public event Action<IDraggable> EndDragged;

    [SerializeField] private InteractiveObjectClassification _classification = default;

    /// <summary>
    /// IDisplayableStorable.GetDescription returns this term unchanged, so the default "NONE"
    /// reaches callers when it is not set.
    /// </summary>
    [SerializeField] [Prinelix.Language.LocalizationTermDropdown][Prinelix.Language.LocalizationTermPreview] private string _descriptionTerm = "NONE";

    [Header("ANIMATIONS")] [SerializeField]
    private AnimationType _idle = default;
    [SerializeField] private AnimationType _primary = default;
    [SerializeField] private AnimationType _primaryOnObject = default;
    
    [Header("HOLDING POSITION")] [SerializeField]
    private Vector3 _localHoldingPosition = default;
    [SerializeField] private Vector3 _localHoldingRotation = default;

    [Header("USING")]
    [BitMask(typeof(UsingConstraint))] [SerializeField] private UsingConstraint _usingConstraints = default;
    [SerializeField] private bool _canPickup;
    /// <summary>
    /// Backing field for draggability
    /// </summary>
    private bool _isDraggable;
    /// <summary>
    /// Live drag flag behind CanDrag. DisablePhysics sets it to false, and EnablePhysics copies it
    /// back from _isDraggable. Awake seeds _isDraggable from this value only when a rigidbody is
    /// assigned.
    /// </summary>
    [SerializeField] private bool _canDrag;
    [SerializeField] private bool _canUse = false;
    [SerializeField] private bool _canUseOnObjects = false;
    /// <summary>
    /// Whether to deactivate everytime it was used (clientside only)
    /// </summary>
    [SerializeField] private bool _singleUse;
    [FormerlySerializedAs("_isInteractive")]
    [SerializeField] private bool _canInteract = false;
    [SerializeField] private bool _canDamage = false;
    /// <summary>
    /// Read by DamageObject once durability reaches zero: true destroys the item, false keeps it as
    /// an empty item with both use modes switched off.
    /// </summary>
    [SerializeField] private bool _destroyOnEmpty = true;
    /// <summary>
    /// When set, DamageObject never lowers durability and GetHealthUnits reports 1 for usable
    /// items.
    /// </summary>
    [SerializeField] private bool _invincible = false;
    /// <summary>
    /// Lowered by exactly one per damaging hit, regardless of _damage; Awake copies the starting
    /// value to OriginalDurabilityPoints.
    /// </summary>
    [SerializeField] private float _durabilityPoints = 0.0f;
    [SerializeField] private float _damage = 0.0f;
    private MaterialPropertyBlock _propertyBlock;

    [Header("PHYSICS")]
    [SerializeField] private bool _nonKinematic = false;
    [SerializeField] private CollisionDetectionMode _collisionDetectionMode = CollisionDetectionMode.Discrete;

    [PREFAB_PROCESSOR_GetComponent]
    [SerializeField] private Rigidbody _rigidbody = default;
    [PREFAB_PROCESSOR_GetComponents]
    [SerializeField] private Collider[] _colliders = default;
    [PREFAB_PROCESSOR_GetComponentsInChildren]
    [SerializeField] private Renderer[] _renderers = default;
    [PREFAB_PROCESSOR_GetComponent]
    [SerializeField] private LODGroup _lodGroup = default;
    [PREFAB_PROCESSOR_GetComponent]
    [SerializeField] private global::Selecting _selecting = default;
    /// <summary>
    /// Not serialized; set only through the Burning property. Save and Load touch burning data only
    /// when this reference converts to true.
    /// </summary>
    private Burning _burning = default;

    /// <summary>
    /// Assigned by SetOwner. The disconnect handler, Consume and Destroy check it with
    /// IsNullOrDestroyed before reaching its Holder.
    /// </summary>
    private IPlayer _owner = default;

    #region Events
    /// <summary>
    /// Invoked by Use and UseOnObject with this object and the populated ActionEventData.
    /// </summary>
    [FormerlySerializedAs("_onUsed")]
    [SerializeField] [HideInInspector] private BaseActionUnityEvent _used = default;
    #endregion

    #region Accessors
    public InteractiveObjectClassification Classification => _classification;

    public AnimationType Idle => _idle;
    public AnimationType Primary => _primary;
    public AnimationType PrimaryOnObject => _primaryOnObject;

    public Vector3 LocalHoldingPosition => _localHoldingPosition;
    public Vector3 LocalHoldingRotation => _localHoldingRotation;

    public UsingConstraint UsingConstraints => _usingConstraints;
    public virtual bool CanPickUp { get => _canPickup; set => _canPickup = value; }

    /// <summary>
    /// Whether this object is supposed to be draggable while being held
    /// </summary>
    protected bool IsDraggable
    {
        set
        {
            // Writes both the backing value that EnablePhysics restores and the live CanDrag flag,
            // so the change persists after a DisablePhysics/EnablePhysics cycle.
            _isDraggable = value;

            // Set an instance backing field
            CanDrag = _isDraggable;
        }
    }

    /// <summary>
    /// Whether dragging is currently possible
    /// </summary>
    public virtual bool CanDrag { get => _canDrag; set => _canDrag = value; }
    public bool CanUse { get => _canUse; set => _canUse = value; }
    public bool CanUseOnObjects { get => _canUseOnObjects; set => _canUseOnObjects = value; }
    public bool SingleUse => _singleUse;
    public bool CanInteract { get => _canInteract; set => _canInteract = value; }
    public bool CanDamage { get => _canDamage; set => _canDamage = value; }
    public bool DestroyOnEmpty => _destroyOnEmpty;
    public float DurabilityPoints { get => _durabilityPoints; set => _durabilityPoints = value; }
    /// <summary>
    /// Set once in Awake and used as the divisor in GetHealthUnits: 3 points left of 5 original
    /// gives 0.6.
    /// </summary>
    public float OriginalDurabilityPoints { get; private set; }
    public float damage => _damage;

    public bool IsPickedUp { get; set; } = false;
    public bool IsDragging { get; set; } = false;
    /// <summary>
    /// Awake copies the Original values into CurrentDrag and CurrentAngularDrag; Store resets only
    /// the linear drag back to OriginalDrag.
    /// </summary>
    public float CurrentDrag { get; set; }
    /// <summary>
    /// Captured in Awake only when a rigidbody is serialized; otherwise it stays at 0.
    /// </summary>
    public float OriginalDrag { get; private set; }
    public float CurrentAngularDrag { get; set; }
    public float OriginalAngularDrag { get; private set; }

    /// <summary>
    /// Created on first access and the same instance is returned afterwards.
    /// </summary>
    public MaterialPropertyBlock PropertyBlock
    {
        get
        {
            if (_propertyBlock == null)
            {
                _propertyBlock = new MaterialPropertyBlock();
            }

            return _propertyBlock;
        }
    }

    /// <summary>
    /// EnablePhysics and OnCustomMapLoaded read this getter to return to the configured state after
    /// Store or DisablePhysics forced kinematic mode. The setter stores the value and applies it at
    /// once through SetKinematic with the ownership flag.
    /// </summary>
    public bool IsKinematic
    {
        get => !_nonKinematic;
        protected set
        {
            _nonKinematic = !value;
            this.SetKinematic(IsKinematic, IsOwner);
        }
    }
    CollisionDetectionMode IPhysical.CollisionDetectionMode { get => _collisionDetectionMode; set => _collisionDetectionMode = value; }
    
    /// <summary>
    /// Falls back to GetComponent and caches the result when no reference was serialized. Awake,
    /// Save and Load test the field directly, so they skip rigidbody work if this getter was never
    /// used.
    /// </summary>
    public Rigidbody rigidbody
    {
        get
        {
            if (_rigidbody == null)
            {
                _rigidbody = GetComponent<Rigidbody>();
            }
            return _rigidbody;
        }
    }
    public Collider[] colliders => _colliders;
    public Renderer[] renderers => _renderers;
    public LODGroup LodGroup => _lodGroup;
    public Selecting Selecting => _selecting;
    public Burning Burning { get => _burning; set => _burning = value; }

    protected IPlayer Owner => _owner;
    public int OwnerId => _owner.GetPlayerId_Safe();
    /// <summary>
    /// SetOwner changes it only for a non-null player, so it keeps the last holder's id after the
    /// owner is cleared.
    /// </summary>
    public int PreviousOwnerId { get; protected set; }

    public BaseActionUnityEvent Used => _used;
    #endregion

    #region Unity Lifecycle
    protected override void Awake()
    {
        base.Awake();

        // Taken before any damage, so later ratios compare against the authored durability.
        OriginalDurabilityPoints = _durabilityPoints;

        // Drag values and the draggable backing value are captured only when a rigidbody was
        // serialized.
        if(_rigidbody != null)
        {
            _isDraggable = _canDrag;

            OriginalDrag = _rigidbody.drag;
            OriginalAngularDrag = _rigidbody.angularDrag;
            this.CurrentDrag = this.OriginalDrag;
            this.CurrentAngularDrag = this.OriginalAngularDrag;
        }

        // Uses Game.Mode.IsMaster() as the ownership flag here; Attached repeats the
        // initialization with IsOwner.
        this.InitializeKinematic(IsKinematic, Game.Mode.IsMaster());
    }

    protected override void Start()
    {
        base.Start();

        // Matching RemoveListener is in OnDestroy; an object whose Start never runs does not
        // subscribe.
        EventManager.AddListener<PlayerDisconnectedEvent>(EventManager_PlayerDisconnected);
    }

    private void EventManager_PlayerDisconnected(PlayerDisconnectedEvent disconnectedEvent)
    {
        // Forwards to the virtual handler so derived types can change disconnect behaviour.
        OnPlayerDisconnect(disconnectedEvent);
    }

    protected virtual void OnPlayerDisconnect(PlayerDisconnectedEvent disconnectedEvent)
    {
        // Acts only when there is a live owner and that owner's Id equals the disconnected
        // player's id; the owner's holder then releases and destroys this object.
        if (!Owner.IsNullOrDestroyed() && this.Owner.Id == disconnectedEvent.PlayerId)
        {
            this.Owner.Holder.ReleaseAndDestroy(this);
        }
    }

    public override void Attached()
    {
        base.Attached();

        // Repeats the Awake setup with IsOwner as the ownership flag.
        this.InitializeKinematic(IsKinematic, IsOwner);
    }

    public override void OnCustomMapLoaded()
    {
        base.OnCustomMapLoaded();

        // Reapplies the configured kinematic state after a custom map has loaded.
        this.SetKinematic(IsKinematic, IsOwner);
    }
    #endregion

    #region Public Methods
    public void SetOwner(IPlayer player)
    {
        // Null is accepted and clears the owner while leaving PreviousOwnerId unchanged.
        _owner = player;

        if(player != null)
        {
            PreviousOwnerId = player.Id;
        }
    }

    /// <summary>
    /// Called by objects holder whenever the object is held
    /// </summary>
    /// <param name="holding"></param>
    public virtual void Hold(bool holding)
    {
        // Holding forces LOD level 0, the most detailed; -1 passed to ForceLOD returns the
        // LODGroup to automatic selection.
        SetLOD(holding ? 0 : -1);
    }

    public void SetLOD(int level = -1)
    {
        // Does nothing without a LODGroup or while the object is inactive in the hierarchy.
        if (_lodGroup == null)
        {
            return;
        }

        if(!gameObject.activeInHierarchy)
        {
            return;
        }

        _lodGroup.ForceLOD(level);
    }

    #region IPickupableToDo
    public virtual bool Store()
    {
        // Always returns true. IsPickedUp is set before PickedUp fires, so handlers see the flag
        // already set.
        IsPickedUp = true;

        PickedUp?.Invoke(this);

        // Disable all the colliders
        this.colliders.EnableColliders(false, true);

        // Turn on kinematic
        this.SetKinematic(true, IsOwner);

        // Reset drag
        this.rigidbody.drag = OriginalDrag;
        CurrentDrag = OriginalDrag;

        return true;
    }

    public virtual void Release()
    {
        // Raises no event; collider, drag flag and kinematic restoration all happen in
        // EnablePhysics.
        IsPickedUp = false;

        EnablePhysics();
    }
    #endregion

    #region IDraggable
    public virtual void BeginDrag()
    {
        BeginDragged?.Invoke(this);
    }

    public virtual void EndDrag()
    {
        EndDragged?.Invoke(this);
    }
    #endregion

    #region IUseableToDo
    public virtual bool ValidatePrimary(IBase obj)
    {
        // Default accepts any target; derived types can restrict it.
        return true;
    }

    public virtual void Use()
    {
        // Fills the shared ActionEventData with this object and a null target; Position is then
        // overwritten from Owner, so an owner must be set.
        BaseActionUtilities.Populate(ActionEventData, this, null);

        // Get player position instead of the one we release at.
        this.ActionEventData.Position = this.Owner.transform.position;

        _used?.Invoke(this, this.ActionEventData);
    }

    public virtual void UseOnObject(IBase obj)
    {
        BaseActionUtilities.Populate(ActionEventData, this, obj);

        // Get player position instead of the one we release at.
        this.ActionEventData.Position = this.Owner.transform.position;

        // Used fires before DamageObject, so listeners see durability as it was before this hit.
        _used?.Invoke(this, this.ActionEventData);

        // Regardless if the item is consumed on use, it should always damage the object.
        DamageObject(obj);
    }
    #endregion

    public virtual bool Interact(IPlayer player)
    {
        // Default refuses interaction; InteractWithObject also returns this result unless
        // overridden.
        return false;
    }

    // Used for objects interactable with a holdable object such as a fire pit, or combustable mechanical parts
    public virtual bool InteractWithObject(IPlayer player, IBase obj)
    {
        // The held object is ignored by default.
        return Interact(player);
    }

    public virtual void DamageObject(IBase obj)
    {
        if (!_canDamage)
        {
            return;
        }

        if(obj.IsDamageable)
        {
            // The target takes _damage while this item loses one point; with durability 2 and not
            // invincible, the second hit reaches zero.
            obj.Damage(_damage, this);

            if (!_invincible)
            {
                // We reduce the durability cast on use.
                this._durabilityPoints--;

                // At or below zero, the item is either clamped to 0, given the empty name prefix
                // and made unusable, or destroyed through Destroy, which releases it from a holder
                // first when owned.
                if (this._durabilityPoints <= 0.0f)
                {
                    if (!this._destroyOnEmpty)
                    {
                        this._durabilityPoints = 0.0f;
                        this.DisplayNamePrefixes.AddOrIgnore("ITEM_DISPLAY_NAME_PREFIX_EMPTY");
                        _canUse = false;
                        _canUseOnObjects = false;
                    }
                    else
                    {
                        this.Destroy();
                    }
                }
            }
        }
    }
    #region ICraftingMaterialToDo
    /// <summary>
    /// Called when used by a crafting system
    /// </summary>
    void ICraftingMaterial.Consume()
    {
        // Is held by a player
        if (!Owner.IsNullOrDestroyed())
        {
            // When held, the owner's holder releases and destroys the object.
            _owner.Holder.ReleaseAndDestroy(this);
        }
        else
        { 
            // When not held, a valid SaveablePrefab goes through MultiplayerMng with the SAFE
            // delay; otherwise BravaNia.Destroy is called on the GameObject.
            var saveable = this.gameObject.GetInterface<SaveablePrefab>();
            if (saveable.IsValid())
            {
                MultiplayerMng.Destroy(saveable, DestroyDelay.SAFE);
            }
            else
            {
                BravaNia.Destroy(gameObject);
            }
        }
    }
    #endregion

    public override void Destroy()
    {
        if (!Owner.IsNullOrDestroyed())
        {
            _owner.Holder.ReleaseAndDestroy(this);
        }
        else
        {
            // Unlike Consume, the non-held path always passes this object to MultiplayerMng with
            // the SAFE delay.
            MultiplayerMng.Destroy(this, DestroyDelay.SAFE);
        }
    }

    public virtual void OnDestroy()
    {
        // Clears the invocation lists so this object no longer holds references to subscribers,
        // then drops the disconnect listener added in Start.
        this.PickedUp = null;
        this.BeginDragged = null;
        this.EndDragged = null;
        EventManager.RemoveListener<PlayerDisconnectedEvent>(EventManager_PlayerDisconnected);
    }

    public virtual void SetRenderer(bool val)
    {
        // Toggles only renderer visibility; colliders and physics are left as they are.
        for(int i = 0, end = _renderers.Length; i < end; i++)
        {
            _renderers[i].enabled = val;
        }
    }

    /// <summary>
    /// Called by Release and undoes Store or DisablePhysics.
    /// </summary>
    public virtual void EnablePhysics()
    {
        // Backing field holding the draggable setting
        CanDrag = _isDraggable;

        // Enables all the colliders.
        this.colliders.EnableColliders(true, false);

        // Check rigidbody's availability
        this.CheckRigidbody(IsOwner);

        // Restore kinematic state
        this.SetKinematic(IsKinematic, IsOwner);
    }

    public virtual void DisablePhysics()
    {
        // Unlike Store, this leaves IsPickedUp unchanged, raises no event and keeps the current
        // drag values.
        CanDrag = false;

        // Disables all the colliders as triggers.
        this.colliders.EnableColliders(true, true);

        // Turn on kinematic
        this.SetKinematic(true, IsOwner);
    }

    public virtual void DisableCollisionsWithCollider(Collider collider)
    {
        // Iterates the base AllColliders array rather than the serialized _colliders;
        // EnableCollisionsWithCollider undoes the same pairs.
        var count = this.AllColliders.Length;

        for (var i = 0; i < count; i++)
        {
            Physics.IgnoreCollision(this.AllColliders[i], collider, true);
        }
    }

    public virtual void EnableCollisionsWithCollider(Collider collider)
    {
        var count = this.AllColliders.Length;

        for (var i = 0; i < count; i++)
        {
            Physics.IgnoreCollision(this.AllColliders[i], collider, false);
        }
    }

    #region IDamageableToDo
    public virtual string GetHealthTerm()
    {
        // Damageable objects show the health label first. Otherwise usable items show a durability
        // or invincible label, and all other objects get an empty string.
        if (IsDamageable)
        {
            return "ITEM_DISPLAY_HEALTH_LABEL";
        }
        else if(_canUse || _canUseOnObjects)
        {
            if (!_invincible)
            {
                return "ITEM_DISPLAY_DURABILITY_LABEL";
            }
            else
            {
                return "ITEM_DISPLAY_HEALTH_INVINCIBLE_LABEL";
            }
        }

        return string.Empty;
    }

    public virtual float GetHealthUnits()
    {
        if (IsDamageable)
        {
            // Approximately zero health gives exactly 0; otherwise the ratio is clamped to 0..1,
            // so 30 of 40 gives 0.75.
            return Mathf.Approximately(HealthPoints, 0.0f) ? 0.0f : Mathf.Clamp01(HealthPoints / OriginalHealthPoints);
        }
        else if (_canUse || _canUseOnObjects)
        {
            // The ratio is computed even for invincible items, but they return 1 instead.
            float result = Mathf.Approximately(this.DurabilityPoints, 0.0f) ? 0.0f : Mathf.Clamp01(this.DurabilityPoints / this.OriginalDurabilityPoints);

            if (!_invincible)
            {
                return result;
            }
            else
            {
                return 1.0f;
            }
        }
        else
        { 
            // Objects that are neither damageable nor usable always display as full.
            return 1.0f;
        }
    }

    public virtual float GetHealthRange()
    {
        // Health units above are normalized, so the range is fixed at 1.
        return 1.0f;
    }
    #endregion

    #region ISelectableToDo
    public virtual string GetDisplayName()
    {
        return DisplayName;
    }

    string IDisplayableStorable.GetDescription()
    {
        return this._descriptionTerm;
    }

    InteractiveObjectClassification ICraftingDisplayableStorable.GetClassification()
    {
        return this._classification;
    }

    public virtual string GetInteractionDescription(int playerId, IBase obj)
    {
        if (_canInteract)
        {
            // playerId and obj are ignored; the term depends only on _canInteract.
            return "ITEM_INTERACTION_DESCRIPTION_INTERACT";
        }

        return string.Empty;
    }

    public virtual string GetUsingDescription(IBase obj)
    {
        // obj is ignored; only _canUse decides whether a using description is returned.
        if (_canUse)
        {
            // We show this is as the description will always be that the player will be dropping the item.
            return "ITEM_USING_DESCRIPTION_USE";
        }

        return string.Empty;
    }
    #endregion

    #endregion

    #region ISaveable
    /// <summary>
    /// Saves all the rigidbody data.
    /// </summary>
    /// <returns></returns>
    public override JObject Save()
    {
        // Base data is written first, and the fields below are added to the same object.
        JObject data = base.Save();

        if (_rigidbody != null)
        {
            JObject rigidbodyData = JSerializer.Serialize(_rigidbody);
            data.AddField("Rigidbody", rigidbodyData);
        }

        // Save Colliders
        if (_colliders != null && _colliders.Length > 0)
        {
            // Collider entries are appended in _colliders order; Load reads them back by position.
            JObject collidersData = new JObject();

            for (int i = 0; i < _colliders.Length; i++)
            {
                JObject col = JSerializer.Serialize(_colliders[i]);
                collidersData.Add(col);
            }

            data.AddField("Colliders", collidersData);
        }

        // Save Burning
        if (_burning)
        {
            JObject burningData = _burning.Save();
            data.AddField("Burning", burningData);
        }

        // Save durability
        data.AddField("durabilityPoints", JSerializer.Serialize(this._durabilityPoints));

        // Save interactive on
        data.AddField("isInteractive", JSerializer.Serialize(this._canInteract));
        
        // Save useable
        data.AddField("canUse", JSerializer.Serialize(this._canUse));
        
        // Save useable on objects
        data.AddField("canUseOnObjects", JSerializer.Serialize(this._canUseOnObjects));
        // Save damageable
        data.AddField("canDamage", JSerializer.Serialize(this._canDamage));

        return data;
    }

    /// <summary>
    /// Loads all the rigidbody data.
    /// </summary>
    /// <param name="data"></param>
    public override void Load(JObject data)
    {
        base.Load(data);

        if (_rigidbody != null)
        {
            // Rigidbody state is queued on the current loader's PhysicalLoading list instead of
            // being applied immediately; the lambda captures this data object.
            LevelLoader.CurrentLoader.PhysicalLoading.Add(() => this.LoadRigidbody(data));
        }

        // Load Colliders
        if (_colliders != null && _colliders.Length > 0)
        {
            JObject collidersData = data.GetField("Colliders");

            for (int i = 0; i < _colliders.Length; i++)
            {
                // Children are matched by index, so the collider count and order must match what
                // Save wrote.
                JSerializer.DeserializeInto(collidersData.Children[i], _colliders[i]);
            }
        }

        // Burning data is read only if a Burning reference is set at load time.
        if (_burning)
        {
            JObject burningData = data.GetField("Burning");
            _burning.Load(burningData);
        }

        // These fields are read without presence checks and use the keys Save writes.
        this._durabilityPoints = data.GetField("durabilityPoints").GetValue<float>();

        this._canInteract = data.GetField("isInteractive").GetValue<bool>();

        this._canUse = data.GetField("canUse").GetValue<bool>();

        this._canUseOnObjects = data.GetField("canUseOnObjects").GetValue<bool>();

        this._canDamage = data.GetField("canDamage").GetValue<bool>();
    }
    #endregion
}
}
