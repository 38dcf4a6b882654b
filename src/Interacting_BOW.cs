/*
 * Drives a bow that is loaded with arrows from the holder's storage and fires them as projectiles
 * with the secondary action. Reload shows a copy of the arrow's mesh on a proxy and sets the
 * loaded flag. PreSecondary pulls the string and raises the charge event. UseSecondary takes a
 * matching arrow from storage and launches it along the camera ray, and PostSecondary releases the
 * pullback. Putting the bow down hides the proxy and clears the loaded flag.
 */
using Prinelix;
using Prinelix.Crafting;
using Prinelix.Interactives;
using Prinelix.Serialization;
using Prinelix.Serialization.Json;
using UnityEngine;
using UnityEngine.Events;

//---------------------------------------------------------------
public class Interacting_BOW : ConstructionObject, IUseable,
                               IAnimatablePrimary, IChargeable, IAnimatableSecondary,
                               IHasCraftingType, IReloadable
{
    //---------------------------------------------------------------
    [SerializeField]
    private bool _canUseSecondary;
    /// <summary>
    /// Set by Reload and cleared when the bow is put away or an arrow is fired.
    /// </summary>
    private bool _reloaded = false;
    //---------------------------------------------------------------
    #region SECONDARY ANIMATIONS
    [Header("SECONDARY ANIMATIONS")]
    [SerializeField]
    private AnimationType _secondaryIdle;
    [SerializeField]
    private AnimationType _secondary;
    [SerializeField]
    private AnimationType _reloadAnimation;
    //---------------------------------------------------------------
    [SerializeField]
    private Interacting_ARROW _arrowPrefab;
    /// <summary>
    /// Base impulse for each shot, scaled by the owner's hunting multiplier.
    /// </summary>
    [SerializeField]
    private float _arrowSpeed;
    //---------------------------------------------------------------
    [SerializeField]
    private BaseObjectProxy _arrowProxy;
    /// <summary>
    /// Optional; every use checks it before driving the string animation.
    /// </summary>
    [SerializeField]
    private BowString _bowString;
    //---------------------------------------------------------------
    #endregion
    //---------------------------------------------------------------
    [SerializeField, HideInInspector]
    private BaseActionUnityEvent _charged;
    [SerializeField, HideInInspector]
    private BaseActionUnityEvent _usedSecondary;
    /// <summary>
    /// Invoked after a successful reload, in both Reload branches.
    /// </summary>
    [SerializeField, HideInInspector]
    private UnityEvent _onReload;
    //---------------------------------------------------------------
    public bool CanUseSecondary
    {
        get { return _canUseSecondary; }
        set { _canUseSecondary = value; }
    }
    //---------------------------------------------------------------
    public bool Reloaded { get { return _reloaded; } }
    //---------------------------------------------------------------
    public AnimationType SecondaryIdle { get { return _secondaryIdle; } }
    //---------------------------------------------------------------
    public AnimationType Secondary { get { return _secondary; } }
    //---------------------------------------------------------------
    public AnimationType ReloadAnimation { get { return _reloadAnimation; } }
    //---------------------------------------------------------------    
    BaseActionUnityEvent IChargeable.Charged   { get { return _charged; } }
    //---------------------------------------------------------------
    BaseActionUnityEvent IChargeable.UsedSecondary { get { return _usedSecondary; } }
    //---------------------------------------------------------------
    public override void Hold( bool holding )
    {
        base.Hold(holding);

        // Putting the bow away unloads it: the proxy arrow disappears and Reloaded reads false.
        if(!holding)
        {
            _arrowProxy.gameObject.SetActive(false);
            _reloaded = false;
        }

        // The string component runs only while the bow is held.
        if(_bowString != null)
            _bowString.enabled = holding;
    }
    //---------------------------------------------------------------
    public bool CanReloadWith(IPickupable pickupable)
    {
        // Matches on the InteractiveType of the crafting types, so any item sharing the arrow
        // prefab's type qualifies.
        return pickupable.CraftingType.InteractiveType == _arrowPrefab.CraftingType.InteractiveType;
    }
    //---------------------------------------------------------------
    public void Reload(IPickupable pickupable)
    {
        // With a given pickupable, that item must be a matching arrow; with none, a matching arrow
        // from the holder's storage is used. The arrow is not removed here; UseSecondary pops one
        // when firing.
        if (!pickupable.IsNullOrDestroyed())
        {
            var arrow = pickupable as Interacting_ARROW;
            if(arrow != null && CanReloadWith(arrow))
            {
                CreateArrowProxy(arrow);
                _reloaded = true;
                _onReload?.Invoke();
            }
        }
        else
        {
            var arrow = Owner.Holder.Storage.Get<Interacting_ARROW>(_arrowPrefab.CraftingType);
            if (arrow != null)
            {
                CreateArrowProxy(arrow);

                _reloaded = true;
                _onReload?.Invoke();
            }
        }
    }
    //---------------------------------------------------------------
    public bool ValidateSecondary(IBase obj)
    {
        // Mirrors Reload: firing is allowed if the given object is a matching arrow or, when none
        // is given, if storage holds one.
        if (!obj.IsNullOrDestroyed())
        {
            var arrow = obj as Interacting_ARROW;
            if(arrow != null && CanReloadWith(arrow))
            {
                return true;
            }
        }
        else
        {
            var arrow = Owner.Holder.Storage.Get<Interacting_ARROW>(_arrowPrefab.CraftingType);
            if (arrow != null)
            {
                return true;
            }
        }
        return false;
    }
    //---------------------------------------------------------------
    public void PreSecondary()
    {
        if (_bowString != null)
        {
            _bowString.Pullback();
        }

        ActionEventData.Populate(this);
        _charged.Invoke(this, ActionEventData);
    }
    //---------------------------------------------------------------
    public void UseSecondary()
    {
        // The arrow fired is always taken from storage, whichever arrow set the proxy; with none
        // found, nothing happens and no events fire.
        var arrow = Owner.Holder.Storage.Get<Interacting_ARROW>(_arrowPrefab.CraftingType);
        if(arrow != null)
        {
            Owner.Holder.Storage.Pop(arrow);

            PrinelixRay ray = Owner.PlayerCamera.GetRay(5);
            // As with the spear throw, the arrow keeps the proxy's distance from the ray origin,
            // placed along the aim line.
            float dist = Vector3.Distance(_arrowProxy.transform.position, ray.OriginPoint);
            arrow.transform.position = ray.OriginPoint;
            arrow.transform.LookAt(ray.EndPoint);
            arrow.transform.position += arrow.transform.forward * dist;

            // Stops the arrow from colliding with the bow's own collider.
            Physics.IgnoreCollision(arrow.GetComponent<Collider>(), GetComponent<Collider>(), true);
            arrow.ProjectileMovement.enabled = true;
            arrow.ProjectileMovement.Fire(Owner);
            // The shooter's velocity is added to the aimed impulse; e.g. moving at 2 along the aim
            // with speed 10 and multiplier 1 gives 12.
            arrow.rigidbody.AddForce(Owner.Movement.CharacterController.velocity + arrow.transform.forward * _arrowSpeed * Owner.PlayerSkills.HuntingMultiplier,
                                     ForceMode.Impulse);

            // Firing empties the bow: the proxy hides and Reloaded stays false until the next
            // Reload.
            _arrowProxy.gameObject.SetActive(false);

            _reloaded = false;

            if (_bowString)
            {
                _bowString.Release();
            }

            // The used event fires only after a real shot.
            ActionEventData.Populate(this);
            _usedSecondary.Invoke(this, ActionEventData);
        }
    }
    //---------------------------------------------------------------
    public void PostSecondary()
    {
        // Returns the string from its pulled pose when the secondary ends, whether or not an arrow
        // was fired.
        if (_bowString != null)
        {
            _bowString.Pullback_Release();
        }
    }
    //---------------------------------------------------------------
    private void CreateArrowProxy(Interacting_ARROW arrow)
    {
        // Only the shared mesh and material are copied, so the proxy looks like the arrow without
        // a second arrow object.
        _arrowProxy.MeshFilter.sharedMesh = arrow.Proxy.MeshFilter.sharedMesh;
        _arrowProxy.MeshRenderer.sharedMaterial = arrow.Proxy.MeshRenderer.sharedMaterial;
        _arrowProxy.gameObject.SetActive(true);
    }
}
//---------------------------------------------------------------
