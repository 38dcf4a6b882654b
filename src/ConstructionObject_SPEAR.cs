/*
 * Makes a spear that is thrown as a projectile with the secondary action and that impales
 * spearable targets it hits, parenting the speared instance to an anchor on the spear. Hits go
 * through DamageObject, which first tries StabObject. For local fauna, the speared instance is
 * created on the master and the attachment is then replicated with two nested messages; other
 * targets are attached directly by KillAndAttach. The attached instance is held in one field that
 * blocks further primary and secondary use until it is picked up, when the PickedUp handler
 * restores its physics and clears the field. Save and Load keep the attachment either as full
 * prefab data, when the owner carries the spear, or as a reference id resolved after level
 * loading.
 */
using System;
using System.Reflection;
using Prinelix;
using Prinelix.Crafting;
using Prinelix.Interactives;
using Prinelix.Serialization;
using Prinelix.Serialization.Json;
using Renmelia;
using UnityEngine;

//---------------------------------------------------------------
public class ConstructionObject_SPEAR : ProjectileObject, IUseable,
                                        IAnimatablePrimary, IChargeable, IAnimatableSecondary,
                                        IHasCraftingType, IReloadable
{
    //---------------------------------------------------------------
    [SerializeField]
    private Transform _spearAttachingAnchor;
    //---------------------------------------------------------------
    [SerializeField]
    private bool _canUseSecondary;
    //---------------------------------------------------------------
    [SerializeField]
    private bool _canSpearFish;
    //---------------------------------------------------------------
    #region SECONDARY ANIMATIONS
    [Header("Secondary Animations")]
    [SerializeField]
    private AnimationType _secondaryIdle;
    [SerializeField]
    private AnimationType _secondary;
    /// <summary>
    /// Exposed through ReloadAnimation, though this spear's CanReloadWith returns false and its
    /// Reload does nothing.
    /// </summary>
    [SerializeField]
    private AnimationType _reloadAnimation;
    //---------------------------------------------------------------
    [SerializeField]
    private float _spearSpeed;
    //---------------------------------------------------------------
    #endregion
    //---------------------------------------------------------------
    private ISpearedInstance _attachedChild;
    //---------------------------------------------------------------
    [SerializeField, HideInInspector]
    private BaseActionUnityEvent _charged;
    /// <summary>
    /// Raised at the start of UseSecondary with the owner's position, just as _charged above is
    /// raised in PreSecondary.
    /// </summary>
    [SerializeField, HideInInspector]
    private BaseActionUnityEvent _usedSecondary;
    //---------------------------------------------------------------
    public bool CanUseSecondary
    {
        get { return _canUseSecondary; }
        set { _canUseSecondary = value; }
    }
    //---------------------------------------------------------------
    private bool _reloaded = true;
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
    public override bool ValidatePrimary(IBase obj)
    {
        // if we have spear fish on, we cant spear anything else.
        if (_attachedChild.IsValid())
        {
            // While something hangs on the spear, validating primary use tries to hand that
            // instance to the holder instead, and the use is refused.
            CollectAttached();
            return false; // validate primary use
        }
        // With nothing attached, the base projectile rules decide.
        return base.ValidatePrimary(obj);
    }
    //---------------------------------------------------------------
    public override void Use()
    {
        base.Use();
    }
    //---------------------------------------------------------------
    private void CollectAttached()
    {
        if(_attachedChild.IsValid())
        {
            // The instance is picked up when the holder's storage can take it, or when the
            // holder's current object is missing or destroyed; otherwise it stays on the spear and
            // primary use stays blocked.
            if(Owner.Holder.Storage.CanPush(_attachedChild.PickupableObject) || Owner.Holder.CurrentObject.IsNullOrDestroyed())
            {
                // KillAndAttach subscribed SpearedInstance_PickedUp to this instance's PickedUp
                // event, and that handler is where the spear gets cleared.
                Owner.Holder.Pickup(_attachedChild.PickupableObject);
            }
        }
    }
    //---------------------------------------------------------------
    public bool ValidateSecondary(IBase obj)
    {
        // Throwing is allowed only with nothing attached; the argument is not consulted.
        return _attachedChild.IsNullOrDestroyed();
    }
    //---------------------------------------------------------------
    public void PreSecondary()
    {
        // Only raises the charge event with fresh action data; no spear state changes here.
        ActionEventData.Populate(this);
        _charged.Invoke(this, ActionEventData);
    }
    //---------------------------------------------------------------
    public void UseSecondary()
    {
        ActionEventData.Populate(this);
        // The used event carries the owner's position rather than the spear's.
        ActionEventData.Position = Owner.transform.position;
        _usedSecondary.Invoke(this, ActionEventData);

        IPlayer player = Owner;
        // The camera ray defines the throw, from its origin toward its end point.
        PrinelixRay ray = player.PlayerCamera.GetRay(7);

        // The owner's hunting skill scales the throw impulse below.
        float huntingMultiplier =player.PlayerSkills.HuntingMultiplier;

        // The holder drops its current object before the spear is repositioned and fired.
        player.Holder.DropCurrent();

        // The spear's current distance from the ray origin is kept; e.g. a spear 0.6 units from
        // the origin ends up 0.6 units along the aim line.
        float dist = Vector3.Distance(transform.position, ray.OriginPoint);
        transform.transform.position = ray.OriginPoint;
        transform.transform.LookAt(ray.EndPoint);
        // Moving along the new forward after LookAt places the spear on the aim line at that same
        // distance.
        transform.transform.position += transform.transform.forward * dist;

        // Projectile movement is enabled and told who fired before the impulse is applied.
        ProjectileMovement.enabled = true;
        ProjectileMovement.Fire(player);
        // Impulse is _spearSpeed times the hunting multiplier along forward; e.g. speed 20 with
        // multiplier 1.5 gives an impulse of 30.
        rigidbody.AddForce(transform.forward * _spearSpeed * huntingMultiplier, ForceMode.Impulse);
    }
    //---------------------------------------------------------------
    public void PostSecondary()
    {
    }
    //---------------------------------------------------------------
    public bool CanReloadWith(IPickupable pickupable)
    {
        // The spear takes no ammunition, so nothing can reload it.
        return false;
    }
    //---------------------------------------------------------------
    public void Reload(IPickupable pickupable)
    {
    }
    //---------------------------------------------------------------
    public override void DamageObject(IBase obj)
    {
        // --> If failed to attach to spear --> damage
        if (!StabObject(obj))
        {
            // --> If shootable --> damage
            if(!obj.transform.GetComponent<Shootable>().IsNullOrDestroyed())
            {
                // A hit that could not be stabbed deals damage only when the target has a
                // Shootable component; a successful stab skips base damage.
                base.DamageObject(obj);
            }
        }
    }
    //---------------------------------------------------------------
    private bool StabObject(IBase obj)
    {
        // Targets that do not implement ISpearable, or that report CanSpear false, fall back to
        // ordinary damage.
        var spearable = obj as ISpearable;
        if (spearable.IsNullOrDestroyed()
            || !spearable.CanSpear)
        {
            return false;
        }

        // Fish are rejected unless _canSpearFish is set.
        if (!_canSpearFish && spearable.Type == InteractiveType.ANIMALS_FISH)
            return false;

        // Local fauna decides itself whether the anchor point counts as a hit; on a miss, the code
        // falls through to GetSpearedInstance below.
        if (spearable.IsLocalFauna 
            && spearable.LocalFaunaCheckHit(_spearAttachingAnchor.position))
        {
            // A separate speared instance is made from the fauna's prefab id at its pose, on the
            // master, and the fauna itself is released.
            LocalFaunaHandleSpearedInstanceOnMaster(spearable.LocalFaunaSpearedInstancePrefabId, obj.transform.position, obj.transform.rotation);
            spearable.LocalFaunaRelease();
            // Counts as a stab even on a client, where the attachment arrives later through
            // replication.
            return true;
        }

        // Other spearables supply their own speared instance for the anchor position; a null
        // result makes KillAndAttach return false, so the hit becomes ordinary damage.
        var speared = spearable.GetSpearedInstance(_spearAttachingAnchor.position);

        return KillAndAttach(speared);
    }
    //---------------------------------------------------------------
    // For multiplayer
    private void LocalFaunaHandleSpearedInstanceOnMaster(uint prefabId, Vector3 position, Quaternion rotation)
    {
        // Only the master creates the speared instance; a client asks for it by posting a message
        // with the spear, prefab id and pose.
        if (Game.Mode.IsMaster())
        {
            // On the master the instance is attached at once, and the attachment is posted to the
            // other peers.
            ReplicatedKillAndAttach(LocalFaunaCreateSpeared(prefabId, position, rotation));
        }
        else
        {
            new ReplicateLocalFaunaCreateSpearedInstanceOnMaster
            {
                Spear = this,
                PrefabId = prefabId,
                Position = position,
                Rotation = rotation
            }.Post();
        }
    }
    //---------------------------------------------------------------
    class ReplicateLocalFaunaCreateSpearedInstanceOnMaster : MultiplayerMessage
    {
        [Replicate]
        public ConstructionObject_SPEAR Spear;
        [Replicate]
        public uint                     PrefabId;
        [Replicate]
        public Vector3                  Position;
        [Replicate]
        public Quaternion               Rotation;

        //---------------------------------------------
        public override void OnPeer()
        {
            // Runs on the receiving peer, which creates the instance and attaches it through the
            // replicating path.
            Spear.ReplicatedKillAndAttach(LocalFaunaCreateSpeared(PrefabId, Position, Rotation));    
        }
    }
    //---------------------------------------------------------------
    class ReplicateKillAndAttach : I_MultiplayerMessage
    {
        /// <summary>
        /// The instance already created by the sender, cast back to ISpearedInstance on receipt.
        /// </summary>
        [I_Replicate]
        public SaveablePrefab     Spearead;

        [Replicate]
        public ConstructionObject_SPEAR Spear;

        //---------------------------------------------
        public override void OnPeer()
        {
            // Uses KillAndAttach rather than ReplicatedKillAndAttach, so receiving peers do not
            // post the message again.
            Spear.KillAndAttach(Spearead as ISpearedInstance);
        }
    }
    //---------------------------------------------------------------
    private bool KillAndAttach(ISpearedInstance speared)
    {
        // A null or destroyed instance leaves the spear unchanged and reports failure.
        if (!speared.IsNullOrDestroyed())
        {
            // The kill is credited to the spear's owner.
            speared.Kill(OwnerId);
            var physicsObject = speared.PhysicsObject;

            IDraggable drag = physicsObject as IDraggable;
            // Dragging is turned off while the object hangs on the spear; nothing in this class
            // turns it back on.
            if (!drag.IsNullOrDestroyed())
            {
                drag.CanDrag = false;
            }

            // The rigidbody removal flag is the prefab's IsOwner value, or true when the object is
            // not an ISaveablePrefab.
            physicsObject.RemoveRigidbody((physicsObject as ISaveablePrefab)?.IsOwner ?? true);
            physicsObject.transform.CheckForProjectilesInChildren();
            // The object is detached from its current parent before being re-parented under the
            // anchor through TransformParent and Parent.
            physicsObject.transform.parent = null;
            physicsObject.TransformParent = _spearAttachingAnchor;
            physicsObject.Parent();
            // CanParent stays false until SpearedInstance_PickedUp sets it back to true.
            physicsObject.CanParent = false;
            // A zeroed local pose puts the object exactly on the anchor.
            physicsObject.transform.localPosition = Vector3.zero;
            physicsObject.transform.localRotation = Quaternion.identity;

            // Picking up the instance is what detaches it; the handler unsubscribes itself.
            speared.PickupableObject.PickedUp += SpearedInstance_PickedUp;

            _attachedChild = speared;

            return true;
        }
        return false;
    }
    //---------------------------------------------------------------
    static ISpearedInstance LocalFaunaCreateSpeared(uint prefabId, Vector3 position, Quaternion rotation)
    {
        // Spawned through the multiplayer manager with a new id, then placed at the fauna's pose
        // and parented.
        var fish = MultiplayerMng.Instantiate<Interactive_FISH>(prefabId, MiniGuid.New(), null);
        fish.transform.position = position;
        fish.transform.rotation = rotation;
        fish.Parent();
        return fish;
    }
    //---------------------------------------------------------------
    private void SpearedInstance_PickedUp(IPickupable sender)
    {
        // Reverses KillAndAttach: physics back on, parenting allowed again, handler removed and
        // field cleared, so primary and secondary use work again.
        if (!_attachedChild.IsNullOrDestroyed())
        {
            _attachedChild.PhysicsObject.EnablePhysics();
            _attachedChild.PhysicsObject.CanParent = true;
            _attachedChild.PickupableObject.PickedUp -= SpearedInstance_PickedUp;
            _attachedChild = null;
        }
    }
    //---------------------------------------------------------------
    private void ReplicatedKillAndAttach(ISpearedInstance speared)
    {
        // The attachment is posted only in multiplayer and only when it succeeded locally.
        bool success = KillAndAttach(speared);
        if (Game.Mode.IsMultiplayer() && success)
        {
            new ReplicateKillAndAttach
            {
                Spearead = speared as SaveablePrefab,
                Spear = this,
            }.Post();
        }
    }
    //---------------------------------------------------------------
    public override JObject Save()
    {
        var jData = base.Save();

        // Nothing extra is written when no instance is attached.
        if(!_attachedChild.IsNullOrDestroyed()) 
        {
            // When the owner carries the spear, in storage or in hand, the attached instance is
            // saved in full along with the spear.
            if (!Owner.IsNullOrDestroyed() && (Owner.Holder.Storage.Has(this)
            || (!Owner.Holder.CurrentObject.IsNullOrDestroyed() && Owner.Holder.CurrentObject.Equals(this))))
            {
                var j = SavingUtilities.SavePrefabToJObject(_attachedChild.PickupableObject);
                if (j != null) {
                    jData.AddField("AttachedChildData", j);
                }
            }
            else
            {
                // Otherwise only the instance's reference id is stored, and Load looks the object
                // up later.
                jData.AddField(
                    "AttachedChild", JSerializer.Serialize(_attachedChild.PickupableObject.ReferenceId.ToString()));
            }
        }

        return jData;
    }
    //---------------------------------------------------------------
    public override void Load(JObject data)
    {
        base.Load(data);

        var attachedChildDataJData = data.GetField("AttachedChildData");
        if (attachedChildDataJData != null)
        {
            // Full data takes precedence; the instance is recreated and attached in the load
            // callback.
            SavingUtilities.LoadPrefabFromJData(Renmelia.MultiplayerZoneSync.Usage.Spear, attachedChildDataJData, null,
                instance =>
                {
                    KillAndAttach(instance as ISpearedInstance);
                });
        }
        else
        {
            var attachedChildJData = data.GetField("AttachedChild");
            if(attachedChildJData)
            {
                // The saved string is turned back into a MiniGuid for the lookup.
                MiniGuid childReferenceData = attachedChildJData.GetValue<string>().ToMiniGuid();

                // The search is queued on the level loader's deferred list, so it runs later than
                // this Load call.
                LevelLoader.CurrentLoader.DeferredLoading.Add(() =>
                {
                    InteractiveObject child = MultiplayerMng.FindObject<InteractiveObject>(childReferenceData);
                    if (child != null)
                    {
                        KillAndAttach(child as ISpearedInstance);
                    }
                    else
                    {
                        // A missing object only logs an error, and the spear stays with nothing
                        // attached.
                        Debug.LogError($"InteractiveObject_SPEAR::Load:: Error finding child [{childReferenceData}]");
                    }
                });
            }
        }
    }
    //---------------------------------------------------------------
}
//---------------------------------------------------------------
