/*
 * A thrown object that can stick into what it hits and keep that link across save and load. Awake
 * caches the rigidbody's mass, drag, angular drag and interpolation, so Reset can restore them
 * after a hit has changed or removed the body. Store resets the object before storing it. Pierce
 * either freezes the projectile in place or parents it to the hit object. Save records which
 * object and child transform it is stuck in, so Load can redo the pierce once the level's deferred
 * loading runs.
 */
using Prinelix.DataStructures;
using Prinelix.Serialization.Json;
using Prinelix.Utilities;
using System;
using UnityEngine;
using Prinelix;
using Prinelix.Crafting;

/// <summary>
/// A hit transform plus the optional object it belongs to.
/// </summary>
public struct ProjectileHit
{
  public Transform Transform;
  public IBase Object;

  public ProjectileHit(Transform transform, IBase obj = null)
  {
    Object = obj;
    Transform = transform;
  }
}

public class ProjectileObject : ConstructionObject, IPickupable, IAnimatablePrimary, ICraftingDisplayableStorable, IDisplayableStorable, IStorable, IBase, IHasCraftingType, ISaveablePrefab, ISaveableReference, ISaveable, ICraftingMaterial, IDraggable, IPhysical, ISelectable, IProjectile
{
  public ProjectileMovement ProjectileMovement
  {
    get { return this._projectileMovement; }
  }
  public BaseObjectProxy Proxy
  {
    get { return this._proxy; }
  }

  protected override void Awake()
  {
    base.Awake();
    this._projectileMovement.Initialize(this);
    // Movement starts disabled; Reset disables it again.
    this._projectileMovement.enabled = false;
    this._mass = this.rigidbody.mass;
    this._drag = this.rigidbody.drag;
    this._angularDrag = this.rigidbody.angularDrag;
    this._interpolation = this.rigidbody.interpolation;
  }

  public override void Attached()
  {
    base.Attached();
    // Only the owner simulates physics; other copies stay kinematic.
    this.rigidbody.isKinematic = !IsOwner;
  }

  protected override void OnPlayerDisconnect(Renmelia.PlayerDisconnectedEvent disconnectedEvent)
  {
    // Captured before the base call, which may change the owner.
    bool hadOwner = !Owner.IsNullOrDestroyed();
    base.OnPlayerDisconnect(disconnectedEvent);
    if (!hadOwner)
    {
      // A projectile that nobody holds is destroyed when its thrower disconnects.
      if (!this._projectileMovement.Thrower.IsNullOrDestroyed() && this._projectileMovement.Thrower.Id == disconnectedEvent.PlayerId)
      {
        Renmelia.MultiplayerMng.Destroy(this, Renmelia.DestroyDelay.SAFE);
      }
    }
  }

  public override bool Store()
  {
    Reset();
    return base.Store();
  }

  protected override void OnTransformParentChanged()
  {
    base.OnTransformParentChanged();
    if (rigidbody.IsValid())
    {
      // Interpolation is off while the parent id is Unknown, and set back to the cached mode
      // otherwise.
      rigidbody.interpolation = ParentId == Renmelia.TransformId.Unknown ? RigidbodyInterpolation.None : this._interpolation;
    }
  }

  public virtual void Reset()
  {
    colliders.EnableColliders(true, false);
    this.CheckRigidbody(IsOwner);
    rigidbody.mass = this._mass;
    rigidbody.drag = this._drag;
    rigidbody.angularDrag = this._angularDrag;
    rigidbody.interpolation = this._interpolation;
    this._projectileMovement.Reset();
    this._projectileMovement.enabled = false;
    CanParent = true;
    CanDrag = true;
  }

  [PREFAB_PROCESSOR_GetComponent]
  [SerializeField]
  private ProjectileMovement _projectileMovement;
  [SerializeField]
  private BaseObjectProxy _proxy;

  public virtual void Pierce(ProjectileHit hit)
  {
    var parent = hit.Transform.transform;
    // Hits on the projectile-hitbox layer parent to that hitbox transform; other hits on a valid
    // object parent to the object's own transform.
    if (hit.Object.IsValid() && hit.Transform.gameObject.layer != Layers.PROJECTILE_HITBOXES)
    {
      parent = hit.Object.transform;
    }

    // Terrain and the orange coconut clone make the projectile kinematic in place instead of
    // parenting it.
    if (parent.CompareTag("Terrain") || parent.gameObject.name == "COCONUT_ORANGE(Clone)")
    {
      this.SetKinematic(true, true);
      CanDrag = false;
    }
    else
    {
      // The second collider flag is true only for hits on an object tagged Shark.
      var sharkHit = hit.Object.IsValid() && hit.Object.transform.CompareTag("Shark");

      this.colliders.EnableColliders(true, sharkHit);
      this.RemoveRigidbody(IsOwner);
      this.ParentTo(parent);
      CanParent = false;
      CanDrag = false;
    }
  }

  /// <summary>
  /// Sticks the projectile without parenting it: colliders on, rigidbody removed, and no further
  /// parenting or dragging.
  /// </summary>
  public virtual void LocalFaunaPierce()
  {
    this.colliders.EnableColliders(true, true);
    this.RemoveRigidbody(IsOwner);
    CanParent = false;
    CanDrag = false;
  }

  public override JObject Save()
  {
    var data = base.Save();
    if (!this._projectileMovement.AttachedBase.IsNullOrDestroyed())
    {
      var attached = this._projectileMovement.AttachedBase as ISaveablePrefab;
      if (!attached.IsNullOrDestroyed())
      {
        var projectileAttached = new JObject();
        projectileAttached.AddField("AttachedId", attached.ReferenceId.ToString());
        // Only the parent's name is stored, so Load searches for it by name under the attached
        // object.
        projectileAttached.AddField("Parent", this.transform.parent.name);
        data.AddField("ProjectileAttached", projectileAttached);
      }
    }
    return data;
  }

  public override void Load(JObject data)
  {
    base.Load(data);
    JObject attachedData = data.GetField("ProjectileAttached");
    if ((bool)attachedData)
    {
      // Deferred so the attached object is already loaded when its id is looked up.
      LevelLoader.CurrentLoader.DeferredLoading.Add(delegate
      {
        JObject attachedIdField = attachedData.GetField("AttachedId");
        InteractiveObject referenceObject = Renmelia.MultiplayerMng.FindObject<InteractiveObject>(attachedIdField.GetValue<string>().ToMiniGuid(), false);
        if (referenceObject != null)
        {
          _projectileMovement.AttachedBase = referenceObject;
          JObject parentField = attachedData.GetField("Parent");
          Transform parent = referenceObject.transform.FindNestedChild(parentField.GetValue<string>());
          ProjectileHit hit = new ProjectileHit(parent, referenceObject);
          Pierce(hit);
          // The saved transform is applied after Pierce, whose parenting moves the projectile, and
          // then transform loading is completed.
          JSerializer.DeserializeInto(data.GetField("Transform"), this.transform);
          CompleteTransformSerialization();
        }
        else
        {
          Debug.LogError($"Projectile:: Couldn't find attached [{attachedIdField}]");
          // When the attached object is missing, the error is logged and the projectile is
          // destroyed with the LATE delay.
          Renmelia.MultiplayerMng.Destroy(this, Renmelia.DestroyDelay.LATE);
        }
      });
    }
  }

  private float _mass;
  private float _drag;
  private float _angularDrag;
  private RigidbodyInterpolation _interpolation;

  GameObject IBase.gameObject => base.gameObject;
}
