/*
 * A construction object that can be attached. Attach sets IsAttached and turns its physics off,
 * and Detach clears the flag and raises DetachedEvent. Handlers are dropped right after each
 * detach, so a subscription hears at most one detach. Storing the object detaches it first.
 */
using UnityEngine;
using Prinelix;
using Prinelix.Crafting;

public class ConstructionObject_TROPHY : ConstructionObject, IAttachable
{
    [Header("ATTACHING")]

    [SerializeField]
    private bool _canAttach;
    public bool CanAttach
    {
        get { return _canAttach; }
        set { _canAttach = value; }
    }

    [SerializeField]
    private StaticAttachingAnchor _attachingAnchor;
    public bool IsAttached { get; protected set; }

    public IAttachingAnchor AttachingAnchor
    {
        get { return _attachingAnchor; }
    }

    public event AttachableEventHandler<IAttachable> DetachedEvent;
    protected virtual void OnDetached(IAttachable sender)
    {
        DetachedEvent?.Invoke(sender);
        // Because handlers are dropped here, anyone who wants to hear the next detach has to
        // subscribe again after the object is re-attached.
        DetachedEvent = null;
    }

    public override bool Store()
    {
        Detach();
        return base.Store();
    }

    public void Attach(IAttachingAnchor anchor)
    {
        // A second Attach while already attached does nothing, so DisablePhysics runs once per
        // attach.
        if (!IsAttached)
        {
            IsAttached = true;
            DisablePhysics();
        }
    }

    public void Detach()
    {
        if (IsAttached)
        {
            IsAttached = false;
            OnDetached(this);
        }
    }

    public override void OnDestroy()
    {
        DetachedEvent = null;
        base.OnDestroy();
    }
}
