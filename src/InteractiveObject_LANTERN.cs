/*
 * A lantern that lights itself at night and can also be toggled by hand. Its light state is
 * mirrored into the renderers' emission through a shared property block. At start and on each
 * sunset event, the light and particles are matched to the day/night state; interacting or using
 * flips the light manually. Attaching it to an anchor turns off physics, and storing it detaches
 * it first.
 */
using UnityEngine;
using Prinelix;

public class InteractiveObject_LANTERN : InteractiveObject, IAttachable
{
    [SerializeField]
    private Light _light = null;
    [SerializeField]
    private GameObject _particles = null;

    /// <summary>
    /// Created on the first SetEmission call and reused for every renderer.
    /// </summary>
    private MaterialPropertyBlock _propertyBlock = null;
    
    #region Attaching
    
    [Header("ATTACHING")]
    
    [SerializeField]
    private bool _canAttach = false;
    [SerializeField]
    private StaticAttachingAnchor _attachingAnchor = default;
    
    #endregion

    public override string GetInteractionDescription(int playerId, IBase obj)
    {
        if (!_light.enabled)
        {
            return "ITEM_INTERACTION_DESCRIPTION_TURN_ON";
        }

        return "ITEM_INTERACTION_DESCRIPTION_TURN_OFF";
    }

    #region IAttachable

    public bool CanAttach
    {
        get => _canAttach;

        set => _canAttach = value;
    }

    public bool IsAttached { get; protected set; }

    public IAttachingAnchor AttachingAnchor => _attachingAnchor;

    public event AttachableEventHandler<IAttachable> DetachedEvent;

    protected virtual void OnDetached(IAttachable sender)
    {
        DetachedEvent?.Invoke(sender);
        // Listeners are cleared after one firing, so each subscriber hears only the next detach.
        DetachedEvent = null;
    }

    #endregion
    #region MonoBehaviour
    
    protected override void Start()
    {
        base.Start();
        
        _light.enabled = !Atmosphere.Instance.DayTime;
        _particles.SetActive(!Atmosphere.Instance.DayTime);

        SetEmission();

        // Unsubscribed in OnDestroy. The parameterless overload routes sunset into automatic mode.
        Atmosphere.Instance.SunsetEvent += TriggerLight;
    }

    public override void OnDestroy()
    {
        if (Atmosphere.Instance)
        {
            Atmosphere.Instance.SunsetEvent -= TriggerLight;
        }

        DetachedEvent = null;
        
        base.OnDestroy();
    }
    
    #endregion
    #region IStorable
    
    public override bool Store()
    {
        Detach();
        
        return base.Store();
    }
    
    #endregion
    #region IAttachable
    
    public void Attach(IAttachingAnchor anchor)
    {
        // Repeated attaches are ignored, so physics is disabled only once per attach.
        if (IsAttached) { return; }
        
        IsAttached = true;
        DisablePhysics();
    }

    public void Detach()
    {
        if (!IsAttached) { return; }

        IsAttached = false;
        
        OnDetached(this);
    }
    #endregion
    #region InteractiveObject
    
    public override bool Interact(IPlayer player)
    {
        TriggerLight(true);
        
        return base.Interact(player);
    }

    public override void Use()
    {
        base.Use();

        TriggerLight(true);
    }
    #endregion
    #region Gameplay

    private void TriggerLight()
    {
        TriggerLight(false);
    }
    
    private void TriggerLight(bool manual)
    {
        if (manual)
        {
            _light.enabled = !_light.enabled;
            // On a manual toggle, particles turn on only at night and only if they were off, so
            // during the day they always end up off.
            _particles.SetActive(!Atmosphere.Instance.DayTime && !_particles.activeSelf);
        }
        else
        {
            _light.enabled = !Atmosphere.Instance.DayTime;
            _particles.SetActive(!Atmosphere.Instance.DayTime);
        }

        SetEmission();
    }

    private void SetEmission()
    {
        if (_propertyBlock == null)
        {
            _propertyBlock = new MaterialPropertyBlock();
        }
        
        for (int i = 0, len = renderers.Length; i < len; i++)
        {
            renderers[i].GetPropertyBlock(_propertyBlock);
            // The emission multiplier is 20 while the light is on and 0 when it is off. The
            // existing block values are read first, so other properties are kept.
            _propertyBlock.SetFloat("_Multiplier", _light.enabled ? 20f : 0f);
            renderers[i].SetPropertyBlock(_propertyBlock);
        }
    }
    #endregion
}
