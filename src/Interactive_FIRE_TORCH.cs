/*
 * A burnable torch construction. Its fuel, measured in game hours, is used up while lit and drives
 * the fuel gauge, the attribute value and a blend on its material. Igniting starts a per-frame
 * Burn coroutine that drains fuel by GameTime.DeltaTimeHour. The coroutine puts the flame out when
 * fuel reaches zero or the torch falls below world height 0, and an hourly callback also subtracts
 * elapsed hours while burning. A lit torch ignites ignitable things it is used on, and an unlit
 * one catches fire from burning flammables. Saving records fuel, burning state and the current
 * game time, so a load can charge the hours that passed.
 */
using System;
using System.Collections;
using Prinelix.Crafting;
using Prinelix.Serialization.Json;
using Prinelix.Utilities;
using UnityEngine;
using Prinelix;

public class Interactive_FIRE_TORCH : ConstructionObject, IIgnitable, IFlammable, IAttachable, IHaveAttribute
{
    #region Attribute
    
    [Header("ATTRIBUTE")]
    
    [SerializeField]
    private IconType _type;
    [SerializeField]
    private Light _light = null;
    [SerializeField]
    private ParticleSystem[] _particles = null;
    [SerializeField]
    private float _fuelHours;

    #endregion
    #region Attaching
    
    [Header("ATTACHING")]
    
    [SerializeField]
    private bool _canAttach = false;
    [SerializeField]
    private StaticAttachingAnchor _attachingAnchor = default;
    
    #endregion

    public override string GetInteractionDescription(int playerId, IBase obj)
    {
        if (_isBurning)
        {
            return "ITEM_INTERACTION_DESCRIPTION_EXTINGUISH";
        }

        return string.Empty;
    }
    
    public override string GetHealthTerm()
    {
        return "ITEM_DISPLAY_HEALTH_FUEL_LABEL";
    }
    
    public override float GetHealthUnits()
    {
        if (!Mathf.Approximately(_fuelHours, 0))
        {
            // This is the fraction of the starting fuel left, clamped to 0..1; for example, 3 of 6
            // hours gives 0.5.
            return Mathf.Clamp01(_fuelHours / _originalFuelHours);
        }
        
        return 0;
    }
    
    IconType IHaveAttribute.Type => _type;
    
    float IHaveAttribute.GetValue() => _fuelHours / _originalFuelHours;
    
    #region IAttachable
    
    public bool CanAttach
    {
        get => _canAttach;

        set => _canAttach = value;
    }

    public IAttachingAnchor AttachingAnchor => _attachingAnchor;
    
    private bool _isBurning;
    public bool IsBurning => _isBurning;

    private bool _isAttached;
    public bool IsAttached => _isAttached;

    public event AttachableEventHandler<IAttachable> DetachedEvent;

    protected virtual void OnDetached(IAttachable sender)
    {
        DetachedEvent?.Invoke(sender);
        DetachedEvent = null;
    }

    #endregion
    #region MonoBehaviour
    
    private float _originalFuelHours;
    
    protected override void Start()
    {
        base.Start();

        // The serialized fuel at Start becomes the full-tank reference for every ratio and for the
        // texture blend.
        _originalFuelHours = _fuelHours;

        // During level loading, setup is left to OnCustomMapLoaded or Load, and both of them call
        // Initialize.
        if (LevelLoader.IsLoading())
        {
            return;
        }

        Initialize();
    }
    
    public override void OnCustomMapLoaded()
    {
        base.OnCustomMapLoaded();
        
        Initialize();
    }

    private void Initialize()
    {
        UpdateTexture();
        
        // Removed again in OnDestroy.
        GameTime.Instance.HourChanged += GameTime_HourChanged;
    }
    
    public override void OnDestroy()
    {
        if (GameTime.Instance)
        {
            GameTime.Instance.HourChanged -= GameTime_HourChanged;
        }

        DetachedEvent = null;
        
        base.OnDestroy();
    }
    
    private void GameTime_HourChanged(float hours)
    {
        if (!_isBurning)
        {
            return;
        }
        
        // Only a burning torch loses the elapsed game hours, and fuel never drops below 0.
        BurnManual(hours);
    }
    #endregion
    
    #region IStorable
    
    public override bool Store()
    {
        Detach();
        
        // The torch is put out only when its owner's storage already holds it.
        if (!Owner.IsNullOrDestroyed() && Owner.Holder.Storage.Has(this))
        {
            Extinguish();
        }
        
        return base.Store();
    }
    
    #endregion
    #region IAttachable
    
    public void Attach(IAttachingAnchor anchor)
    {
        if (_isAttached) { return; }
        
        _isAttached = true;
        DisablePhysics();
    }

    public void Detach()
    {
        if (!_isAttached) { return; }

        _isAttached = false;
        
        OnDetached(this);
    }
    #endregion
    #region InteractiveObject
    
    /// <summary>
    /// Interacting puts a lit torch out, and it reports success either way.
    /// </summary>
    public override bool Interact(IPlayer player)
    {
        if (_isBurning)
        {
            Extinguish();
            
            return true;
        }
        
        return true;
    }

    public override bool InteractWithObject(IPlayer player, IBase obj)
    {
        if (_isBurning)
        {
            // A lit torch passes its flame on; an unlit one only lights from something already
            // burning. Any other pairing returns false.
            if (obj is IIgnitable ignitable && !ignitable.IsNullOrDestroyed())
            {
                ignitable.Ignite();
                return true;
            }
        }
        else
        {
            if (obj is IFlammable flammable && !flammable.IsNullOrDestroyed() && flammable.IsBurning)
            {
                Ignite();
                return true;
            }
        }
        
        return false;
    }
    #endregion
    #region IIgnitable

    [HideInInspector]
    public BaseActionUnityEvent Ignited;
    [HideInInspector]
    public BaseActionUnityEvent Extinguished;
    
    public void Ignite()
    {
        // Refuses when already burning, so a second Burn coroutine is not started, and refuses
        // when there is no fuel.
        if (_isBurning || _fuelHours <= 0f) { return; }
        
        StartCoroutine(Burn());
        BaseActionUtilities.Populate(ActionEventData, this);
        Ignited?.Invoke(this, ActionEventData);
    }

    private void BurnManual(float hours)
    {
        _fuelHours -= hours;
        _fuelHours = Mathf.Max(0f, _fuelHours);
    }

    private IEnumerator Burn()
    {
        _isBurning = true;
        
        DisplayBurnVisuals();

        while (_isBurning)
        {
            RemoveFuel();

            // Dropping below world height 0 puts the flame out.
            if (transform.position.y < 0f)
            {
                Extinguish();
            }
            
            yield return null;
        }
    }

    private void DisplayBurnVisuals()
    {
        _light.gameObject.SetActive(true);

        for (int i = 0, len = _particles.Length; i < len; i++)
        {
            _particles[i].Play();
        }
    }
    
    /// <summary>
    /// Re-enabling a torch that was burning restarts the coroutine and visuals, because Unity stops
    /// coroutines when the object is deactivated.
    /// </summary>
    private void OnEnable()
    {
        if (_isBurning)
        {
            StartCoroutine(Burn());
            
            DisplayBurnVisuals();
        }
    }

    private void RemoveFuel()
    {
        // Drains one fuel hour per game hour, scaled by this frame's game-time delta.
        _fuelHours -= 1f * GameTime.DeltaTimeHour;
        
        CheckFuel();
        
        UpdateTexture();
    }

    private void CheckFuel()
    {
        if (_fuelHours <= 0f)
        {
            
            DisplayNamePrefixes.AddOrIgnore("ITEM_DISPLAY_NAME_PREFIX_EMPTY", 0);
            
            Extinguish();
        }
    }

    private void Extinguish()
    {
        if (!_isBurning) { return; }
        
        _isBurning = false;

        _light.gameObject.SetActive(false);

        for (int i = 0, len = _particles.Length; i < len; i++)
        {
            _particles[i].Stop();
        }
        
        BaseActionUtilities.Populate(ActionEventData, this);
        Extinguished?.Invoke(this, ActionEventData);
    }

    private void UpdateTexture()
    {
        // Inverts the fuel normalized between 0 and the starting amount, so the blend rises as
        // fuel drains.
        float _value = 1f - PrinelixMath.Normalize(_fuelHours, 0, _originalFuelHours);
        // Only the first renderer is changed, and reading .material gives it its own material
        // instance.
        renderers[0].material.SetFloat("_Blend", _value);
    }
    #endregion
    #region ISaveable
    
    public override JObject Save()
    {
        JObject output = base.Save();
        output.AddField("FuelHours", JSerializer.Serialize(_fuelHours));
        output.AddField("IsBurning", JSerializer.Serialize(_isBurning));
        // Stores the current game time, not a remaining amount; Load measures the hours since it.
        output.AddField("TimeLeft", JSerializer.Serialize(GameTime.Now));

        return output;
    }

    public override void Load(JObject data)
    {
        base.Load(data);
        
        _fuelHours = data.GetField("FuelHours").GetValue<float>();
        _isBurning = data.GetField("IsBurning").GetValue<bool>();

        if (_isBurning)
        {
            DateTime timeLeft = JSerializer.Deserialize<DateTime>(data.GetField("TimeLeft"));
            float elapsed = GameTime.GetHoursSince(timeLeft);
            
            // Catch-up waits until loading finishes: the elapsed hours are burned off, then
            // burning resumes if fuel is left, otherwise CheckFuel empties it. For example, 5
            // hours saved with 2 hours passed resumes with 3.
            LevelLoader.CurrentLoader.PostLoading.Add(() =>
                                                      {
                                                          BurnManual(elapsed);
                                                          
                                                          if (_fuelHours > 0f)
                                                          {
                                                              StartCoroutine(Burn());
                                                          }
                                                          else
                                                          {
                                                              CheckFuel();
                                                          }
                                                      });
        }
        
        // Runs at once with the saved values, so a torch saved with no fuel gets the empty prefix
        // straight away and is extinguished if marked burning.
        CheckFuel();
        
        Initialize();
    }

    #endregion
}
