/*
 * Base for saveable objects spawned from a numbered prefab that may also be networked entities.
 * The parent id, the active flag and transform sync are mirrored into an ISaveablePrefabState. The
 * owner writes that state, and the callbacks registered in Attached apply each change back to the
 * local GameObject. The collider and rigidbody arrays give each child component a stable index.
 * Save adds the prefab id to the name and reference written by SaveableReference.
 */
using System;
using Prinelix.Serialization;
using Prinelix.Serialization.Json;
using UnityEngine;
using NSpecify;
using Prinelix.Generation;
using Prinelix;
using MEC;
using Prinelix.Utilities;
using Renmelia;
using static Renmelia.MultiplayerTokens;
using Photon.Bolt;
using Photon.LoadBalancing.EntityTransformationBuffer;
using Rewired.Integration.BoltNetworking;

public abstract class SaveablePrefab : SaveableReference, ISaveablePrefab, IGenerationObject, IMapEditorObject
{
    /// <summary>
    /// Zero means no valid prefab, and Attached then returns at once.
    /// </summary>
    [SerializeField] [HideInInspector] private uint _prefabId;

    public uint PrefabId
    {
        get { return _prefabId; }
        set { _prefabId = value; }
    }

    [PREFAB_PROCESSOR_GetComponentsInChildren]
    [SerializeField]
    private Collider[] _allColliders;

    [PREFAB_PROCESSOR_GetComponentsInChildren]
    [SerializeField]
    private Rigidbody[] _allRigidBodies;

    public Collider[] AllColliders
    {
        get { return _allColliders; }
        set { _allColliders = value; }
    }

    public Rigidbody[] AllRigidbodies
    {
        get { return _allRigidBodies; }
        set { _allRigidBodies = value; }
    }

    [SerializeField]
    private bool _canParent = true;
    public bool CanParent
    {
        get { return _canParent; }
        set { _canParent = value; }
    }

    public virtual bool CanReorder
    {
        get { return CanParent; }
    }    
    UnityEngine.GameObject IGenerationObject.gameObject
    {
        get { return base.gameObject; }
    }

    private TransformId _parentId;
    public TransformId ParentId
    {
        get { return _parentId; }
        // The value is always cached locally. Only in multiplayer, for a networked entity, does it
        // go further: an unknown id turns transform sync off, and only the owner writes the id
        // into the shared state. If the ownership check throws here, the object is treated as not
        // the owner.
        set
        {
            _parentId = value;
            if (!MPExtensions.IsMultiplayer(Game.Mode)) return;
            if (!IsMultiplayerEntity) return;
            if (MPExtensions.IsUnknown(value)) SetTransformSyncInternal(false);
            if(IsOwnerSafe(false))
                this.GetMultiplayerState<ISaveablePrefabState>().ParentId = (int)value;
        }
    }

    public virtual bool IsValidPrefab
    {
        get { return PrefabId != 0; }
    }

    public virtual bool IsMultiplayerEntity
    {
        get { return Prinelix.Serialization.Prefabs.IsMultiplayerEntity(_prefabId); }
    }

    public bool IsOwner 
    { 
        get { return IsOwnerSafe(); } 
    }
    /// <summary>
    /// Single player and non-networked prefabs count as owned. If reading Entity ownership throws,
    /// the caller's fallback is returned, which is true by default.
    /// </summary>
    public bool IsOwnerSafe(bool onException = true)
    {
        try
        {
            return MPExtensions.IsSinglePlayer(Game.Mode) || !IsMultiplayerEntity || this.Entity.IsOwner;
        }
        catch (Exception)
        {
            return onException;
        }
    }
    
    public bool Active
    {
        get { return gameObject.activeSelf; }
        // A networked owner sets the shared Disabled flag, and OnDisabledChanged then applies it.
        // Any other case sets the local object active or inactive directly.
        set
        {
            if (IsMultiplayerEntity && IsOwner)
            {
                this.GetMultiplayerState<ISaveablePrefabState>().Disabled = !value;
            }
            else
            {
                gameObject.SetActive(value);
            }
        }
    }

    public BoltEntity Entity => entity;
    public Renmelia.MultiplayerTokens.SaveablePrefab AttachToken => (Renmelia.MultiplayerTokens.SaveablePrefab)entity.AttachToken;

    /// <summary>
    /// Returns the index in AllRigidbodies found by a linear search, or -1 for a null or destroyed
    /// body or one not in the array.
    /// </summary>
    public int GetRigidbodyId(Rigidbody rigidbody)
    {
        if (rigidbody.IsNullOrDestroyed()) return -1; 
        for (int i = 0; i < AllRigidbodies.Length; i++)
        {
            if (AllRigidbodies[i] == rigidbody)
                return i;
        }
        return -1;
    }

    /// <summary>
    /// Works the same way over AllColliders, returning -1 for a null, destroyed or unlisted
    /// collider.
    /// </summary>
    public int GetColliderId(Collider collider)
    {
        if (collider.IsNullOrDestroyed()) return -1;
        for (int i = 0; i < AllColliders.Length; i++)
        {
            if (AllColliders[i] == collider)
                return i;
        }
        return -1;
    }

    protected virtual void SetTransformSyncInternal(bool enabled)
    {
        var state = this.GetMultiplayerState<ISaveablePrefabState>();
        // Passes the state's current Transform together with either this transform or null,
        // turning sync of this object on or off.
        state.SetTransforms(state.Transform, enabled ? transform : null);
    }

    public override void Attached()
    {
        // Objects without a prefab id skip the base attachment, the id copy and the callback
        // setup.
        if (!IsValidPrefab) return;
        base.Attached();
        // The reference id is copied from the attach token instead of being generated locally.
        ReferenceId = AttachToken.Id;
        SetTransformSyncInternal(true);
        ISaveablePrefabState state = this.GetMultiplayerState<ISaveablePrefabState>();
        state.AddCallback("Disabled", new PropertyCallbackSimple(OnDisabledChanged));  
        state.AddCallback("ParentId", new PropertyCallbackSimple(OnParentIdChanged));
        state.AddCallback("TransformSerializationId", new PropertyCallbackSimple(OnTransformSerialisationIdChanged));
        // Clients also register the instance with the zone sync.
        if (MPExtensions.IsClient(Game.Mode)) MultiplayerZoneSync.Instance.LinkInstance(this);
    }

    public virtual void OnTransformSerialisationIdChanged()
    {
       
    }
    
    public void CompleteTransformSerialization()
    {
        try
        {
            // Only a non-client, for a networked entity that is alive and attached, bumps this
            // counter. The TransformSerializationId callback then observes the change. Exceptions
            // are logged and not rethrown.
            if(MPExtensions.IsClient(Prinelix.Game.Mode)) return;
            if (!this.IsMultiplayerEntity) return;
            if (this.entity.IsNullOrDestroyed()) return;
            if (!this.entity.IsAttached) return;
            this.GetMultiplayerState<ISaveablePrefabState>().TransformSerializationId += 1;
        }
        catch (Exception e)
        {   
            Debug.LogError("Error in CompleteTransformSerialization\n" + e.Message + "\n" + e.StackTrace);
        }
    }

    protected virtual void OnTransformParentChanged()
    {
        ParentId = transform.parent.GetTransfromId();
    }

    private void OnDisabledChanged()
    {
        gameObject.SetActive(!this.GetMultiplayerState<ISaveablePrefabState>().Disabled);
    }

    private void OnParentIdChanged()
    {
        // Transform sync follows whether the received id is valid. A client reparents only when
        // received entities are active, the id is known and it differs from the cached one. The
        // cache is then updated so the same id is not applied twice.
        TransformId id = (TransformId)this.GetMultiplayerState<ISaveablePrefabState>().ParentId;
        SetTransformSyncInternal(id.IsValid());
        if (MPExtensions.IsClient(Game.Mode) && IsMultiplayerEntity && MultiplayerMng.ReceivedEntitiesActive && id != TransformId.Unknown && id != _parentId)
        {
            transform.SetParent(id.GetTransfrom(), false);
        }
        _parentId = id;
    }

    public virtual void OnCustomMapLoaded()
    {

    }

    public override JObject Save()
    {
        var jo = base.Save();
        // The prefab id is added after the name and reference fields from the base Save.
        jo.AddField("prefab", Prinelix.Serialization.Json.JSerializer.Serialize((object)_prefabId));
        return jo;
    }
}
