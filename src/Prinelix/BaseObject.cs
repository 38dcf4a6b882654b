/*
 * Base component for world objects. It keeps a cached display name built from localization terms
 * plus optional prefixes. It holds health that raises a damage event, refunds materials and
 * destroys the object at zero, parents the object into a world container, and saves and loads its
 * transform, a renamed name and changed health as JSON. Awake records the baselines that Save
 * compares against and subscribes the recache handler for prefix changes. Start then parents the
 * object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Prinelix;
using Prinelix.Crafting;
using Prinelix.Serialization.Json;
using UnityEngine;
using UnityEngine.Serialization;
using Object = UnityEngine.Object;
using Prinelix.Language;
using Prinelix.Utilities;
using JetBrains.Annotations;

namespace Prinelix
{
public class BaseObject : SaveablePrefab, IBase, IHasCraftingType
{
    private Transform _transform;
    [SerializeField]
    [FormerlySerializedAs("_cType")]
    private CraftingType _craftingType  = new CraftingType(AttributeType.INVALID, InteractiveType.INVALID);
    /// <summary>
    /// Lazily caches base.transform on first use; Awake also fills the cache.
    /// </summary>
    public Transform transform => _transform ?? (_transform = base.transform);

    public Transform TransformParent { get; set; }
    public CraftingType CraftingType => _craftingType;
    
    /// <summary>
    /// Changes to this list rebuild the cached display name only after Awake has subscribed the
    /// handler.
    /// </summary>
    private ObservableSortedList<string, int> _displayNamePrefixes = new ObservableSortedList<string, int>(new SortedList<string, int>());

    public ObservableSortedList<string, int> DisplayNamePrefixes => _displayNamePrefixes;

    private void DisplayNamePrefixes_CollectionChanged()
    {
        CacheDisplayName();
    }

    
    /// <summary>
    /// Default name recorded by SetNewDisplayName; _displayName is the current base name and
    /// _cachedDisplayName is what DisplayName returns.
    /// </summary>
    private string _originalDisplayName;
    private string _displayName = "";
    private string _cachedDisplayName;

    [LocalizationTermPreview]
    protected string DisplayNameTerms => _craftingType.ToString();

    public string DisplayName
    {
        get
        {
            // Lazy initialization, so reading the name before Awake still yields the term-based
            // default.
            InitDisplayName();
            return _cachedDisplayName;
        }
        set
        {
            // The original is left untouched here, so any assigned value that differs from the
            // default counts as a custom name.
            _displayName = value;
            OnDisplayNameChanged();
        }
    }

    private void InitDisplayName()
    {
        // Only an empty name is reset to the default terms; a custom name is kept.
        if (String.IsNullOrEmpty(_displayName))
        {
            SetNewDisplayName(DisplayNameTerms);
        }
    }

    private void CacheDisplayName()
    {
        // With no prefixes the cached name is the base name alone.
        if (DisplayNamePrefixes.Count > 0)
        {
            _cachedDisplayName = String.Join(" ", DisplayNamePrefixes, _displayName);
        }
        else
        {
            _cachedDisplayName = _displayName;
        }
    }

    protected virtual void OnDisplayNameChanged()
    {
        CacheDisplayName();
    }

    protected void SetNewDisplayName(string displayName)
    {
        _displayName = displayName;
        _originalDisplayName = _displayName;
        CacheDisplayName();
    }

    public bool HasCustomDisplayName()
    {
        // Case-sensitive comparison, whereas Save compares ignoring case, so a rename that only
        // changes letter case reports custom but is not written.
        return !_displayName.Equals(_originalDisplayName, StringComparison.InvariantCulture);
    }

    [Header("INTERACTING"), SerializeField]
    private RaycastMode _raycastMode = RaycastMode.Rigidbody;
    public RaycastMode RaycastMode => _raycastMode;
    
	[SerializeField]
	private bool _isDamageable;
	
	[SerializeField]
	private float _healthPoints;
	
	public bool IsDamageable
	{
		get { return _isDamageable; }
		set { _isDamageable = value; }
	}
	
	public float HealthPoints
	{
		get { return _healthPoints; }
		set { _healthPoints = value; }
	}
	
	protected float OriginalHealthPoints { get; set; }

	[SerializeField, HideInInspector]
	[PREFAB_PROCESSOR_GetComponent]
	private MaterialRefunder _materialRefunder;
	
	[SerializeField, FormerlySerializedAs("_onDamaged"), HideInInspector]
	private BaseActionUnityEvent _damaged;
	public BaseActionUnityEvent Damaged => _damaged;

	private BaseActionEventData _actionEventData = new BaseActionEventData();
	protected BaseActionEventData ActionEventData => _actionEventData;
	protected virtual void OnDamaged(float value, IBase damager)
	{
		BaseActionUtilities.Populate(_actionEventData, this, damager);
		_actionEventData.Value = value;
		
		Damaged?.Invoke(this, _actionEventData);
	}

    protected virtual void Awake()
    {
		_transform = transform;
		// Baseline for Save, which writes health only when it differs from this value.
		OriginalHealthPoints = HealthPoints;
		
        InitDisplayName();

        // Subscribed after InitDisplayName, so the initial default name is cached directly.
        DisplayNamePrefixes.CollectionChanged += DisplayNamePrefixes_CollectionChanged;
	}

    protected virtual void Start()
    {
		Parent();
    }

    public virtual void Parent()
    {
        // An object that already has a parent keeps it.
        if(transform.parent == null)
		{
			if(TransformParent == null)
			{
                // Without a world instance this stays null and the object remains at the scene
                // root.
                TransformParent = StrandedWorld.Instance?.SaveDynamicContainer;
            }
            
			transform.parent = TransformParent;
		}
    }

    protected int LastPlayerIdToDamageThis = -1;
    /// <summary>
    /// The Damaged event fires with the raw damage before health is reduced, so listeners see the
    /// pre-hit HealthPoints.
    /// </summary>
    public virtual void Damage(float damage, IBase damager)
    {
        OnDamaged(damage, damager);

        // The id is updated only when the damager is a live IPickupable; otherwise the previous
        // id, or -1, is passed to the refunder.
        IPickupable pickingPlayer = damager as IPickupable;
        if (!BravaNia.IsNullOrDestroyed(pickingPlayer))
        {
            LastPlayerIdToDamageThis = pickingPlayer.PreviousOwnerId;
        }
		
		// Example: 10 health minus 4 leaves 6; a further 6 reaches 0, which refunds materials and
		// destroys the object.
		HealthPoints -= damage;
		
		if(HealthPoints <= 0)
		{
			if (_materialRefunder != null)
			{
				_materialRefunder.RefundMaterials(LastPlayerIdToDamageThis);
			}

			Destroy();
		}
	}

	public void Damage(DamageUnityEventArgs args)
	{
		Damage(args.Damage, args.Damager);
	}

    public virtual void Destroy()
    {
        BravaNia.Destroy(gameObject);
    }

    GameObject IBase.gameObject => base.gameObject;

    #region SAVE & LOAD ---------------------------------------------------------------

    public override JObject Save()
    {
        JObject data = base.Save();
        
        JObject transformData = JSerializer.Serialize (transform);
        data.AddField("Transform", transformData);

        // Only a renamed object stores dName; on load it goes through the DisplayName setter and
        // is again treated as custom.
        if (!_displayName.Equals(_originalDisplayName, StringComparison.InvariantCultureIgnoreCase))
        {
            data.AddField("dName", JSerializer.Serialize(_displayName));
        }
        
        // Mathf.Approximately avoids saving health that differs only by float rounding.
        if (!Mathf.Approximately(_healthPoints, OriginalHealthPoints))
        {
			data.AddField("healthPoints", JSerializer.Serialize(_healthPoints));
        }
        
        return data;
    }

    public override void Load(JObject data)
    {
        base.Load(data);

        JSerializer.DeserializeInto(data.GetField("Transform"), transform);
        CompleteTransformSerialization();

        var JDisplayName = data.GetField("dName");
        if (JDisplayName != null)
        {
            string displayName = JDisplayName.GetValue<string>();
            DisplayName = displayName;
        }

        var JHealthPoints = data.GetField("healthPoints");
		
        if (JHealthPoints != null)
        {
            // Assigned to the field directly, leaving OriginalHealthPoints at its Awake value, so
            // the next Save writes it again while it still differs.
            _healthPoints = JHealthPoints.GetValue<float>();
        }
	}

	#endregion
}
}
