/*
 * Runs a smoker attached to a structure's campfire. Food hangs in a list of slots, and while the
 * fire burns, a coroutine advances each occupied slot's Smoking every frame; the fire's burned
 * hours are also passed to each slot. Place or Load binds the campfire through Initialize, whose
 * fire events start and stop the coroutine and the smoke effect. Attach and Detach fill and free
 * slots, register the food's Cooking with the fire and keep CanInteract true while any slot is
 * free. Check_Smoking runs after each change to resync the smoking flags and particles, and Save
 * and Load persist slots by index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Prinelix.Serialization.Json;
using Prinelix.UI;
using Prinelix.Utilities;
using Renmelia;
using MEC;
using UnityEngine;

namespace Prinelix.Crafting
{
    public class Constructing_SMOKER :
        Constructing,
        IInteractable,
        IHasCraftingType
    {
        // *******************************************************************************************************************
        //
        // FIELDS
        // ------
        //
        // *******************************************************************************************************************

        [Header("INTERACTING"), SerializeField]
        bool _canInteract;
        /// <summary>
        /// Hanging slots set in the inspector; a slot is free when its Smokable is null, and list
        /// order is the order Save writes and Load restores.
        /// </summary>
        [SerializeField] List<SmokableAttachingPosition> _attachingPositions;

        /// <summary>
        /// Campfire of the same structure, bound by Initialize; its events drive smoking and Save
        /// writes its reference id.
        /// </summary>
        Construction_CAMPFIRE _fire;
        /// <summary>
        /// Handle of the running Smoke_Sequence coroutine, killed when the fire stops or the smoker
        /// is destroyed.
        /// </summary>
        CoroutineHandle _smokingSequence;
        /// <summary>
        /// Mirrors whether the bound fire is burning; it stops a second coroutine from starting and
        /// picks the branch taken in Check_Smoking.
        /// </summary>
        bool _isFireOn;
        /// <summary>
        /// Optional smoke effect; every use checks it for null first.
        /// </summary>
        [SerializeField] ParticleSystem _smokeParticle;

        /// <summary>
        /// Raised at the end of each Attach, after ActionEventData has been filled for this smoker.
        /// </summary>
        [HideInInspector]
        public BaseActionUnityEvent OnAttach;
        
        // *******************************************************************************************************************
        //
        // PROPERTIES
        // ----------
        //
        // *******************************************************************************************************************

        public bool CanInteract {
            get { return _canInteract; }
            set { _canInteract = value; }
        }

        // *******************************************************************************************************************
        //
        // INTERFACE IInteractable 
        // -----------------------
        //
        // *******************************************************************************************************************

        string IInteractable.GetInteractionDescription(int playerId, IBase obj)
        {
            // The attach prompt is offered only for an unsmoked smokable, not spoiled if it is
            // food, and only while a slot is free; every other case gets an empty description.
            if (BravaNia.IsNullOrDestroyed(obj)) {
                return string.Empty;
            }

            var smokable = obj as ISmokable;
            if (BravaNia.IsNullOrDestroyed(smokable) || smokable.Smoking == null || smokable.Smoking.IsSmoked) {
                return string.Empty;
            }

            var food = obj as InteractiveObject_FOOD;

            if (!BravaNia.IsNullOrDestroyed(food) && food.Spoiled) {
                return string.Empty;
            }

            if (GetAvailableAttachingPosition() == null) {
                return string.Empty;
            }
    
            return "ITEM_INTERACTION_DESCRIPTION_ATTACH";
        }

        // *******************************************************************************************************************
        //
        // UNITY
        // -----
        //
        // *******************************************************************************************************************

        public override void Place()
        {
            // Binds to the campfire found in the same structure once placed; Load binds the same
            // way through a deferred lookup.
            base.Place();

            Construction_CAMPFIRE fire = Structure.GetConstruction<Construction_CAMPFIRE>();
            Initialize(fire);
        }
        
        void Initialize(Construction_CAMPFIRE fire)
        {
            _fire = fire;
            // These subscriptions are removed in OnDestroy so the fire no longer calls into this
            // smoker after it is gone.
            _fire.FireStarted += Fire_FireStarted;
            _fire.FireStopped += Fire_FireStopped;
            _fire.FireBurned += Fire_FireBurned;

            // A fire that is already burning raises no FireStarted, so the handler is called
            // directly to start smoking at once.
            if (_fire.IsBurning) {
                Fire_FireStarted();
            }
        }

        void OnDestroy()
        {
            // Stops the per-frame smoking loop together with the object.
            Timing.KillCoroutines(_smokingSequence);

            if (_fire) {
                _fire.FireStarted -= Fire_FireStarted;
                _fire.FireStopped -= Fire_FireStopped;
                _fire.FireBurned -= Fire_FireBurned;
            }
        }

        public override void Damage(float damage, IBase damager)
        {
            // Damage is processed only when it comes from a pickupable whose owner resolves to a
            // player; any other damage is dropped without reaching base.Damage.
            var pickupable = damager as IPickupable;
            if (BravaNia.IsNullOrDestroyed(pickupable)) {
                return;
            }

            var player = PlayerUtilities.GetPlayerFromId(pickupable.OwnerId);
            if (BravaNia.IsNullOrDestroyed(player)) {
                return;
            }

            // Any occupied slot blocks destruction and tells the player why; for example, one food
            // on three slots gives a count of 1 and the notification.
            var count = _attachingPositions.Count(ap => ap.Smokable != null);
            if (count > 0) {
                LocalizedNotification.Post(player, NotificationPriority.Low, 4f,
                    "CONSTRUCTING_NTF_CANT_DESTROY_WITH_ATTACHED_DESC");
                return;
            }

            base.Damage(damage, damager);
        }
        
        // *******************************************************************************************************************
        //
        // INTERFACE IInteractable
        // -----------------------
        //
        // *******************************************************************************************************************

        public bool Interact(IPlayer player)
        {
            // A bare interaction does nothing; food is attached only through InteractWithObject.
            return false;
        }
        
        public bool InteractWithObject(IPlayer player, IBase obj)
        {
            SmokableAttachingPosition attachingPosition = GetAvailableAttachingPosition();
            if (attachingPosition == null) {
                return false;
            }

            var food = obj as InteractiveObject_FOOD;
            // Only food with both Smoking and Cooking is accepted, and spoiled or already smoked
            // food is refused.
            if (food != null && food.Smoking != null && food.Cooking != null) {
                if (food.Spoiled || food.Smoking.IsSmoked) {
                    return false;
                }

                // The player's held item is dropped first so the food is free to be attached to
                // the slot.
                player.Holder.DropCurrent();

                Attach(food, attachingPosition);
                return true;
            }

            return false;
        }

        // *******************************************************************************************************************
        //
        // MEMBERS
        // -------
        //
        // *******************************************************************************************************************

        // -------------------------------------------------------------------------------------------------------------------
        // Attach
        // -------------------------------------------------------------------------------------------------------------------
        void Attach(InteractiveObject_FOOD food, SmokableAttachingPosition attachedPosition)
        {
            Cooking cooking = food.Cooking;
            // Food without Cooking is left unattached, since the fire registration below needs it.
            if (cooking == null) {
                return;
            }

            // Starts smoking at once when the fire is already on; Check_Smoking at the end sets
            // this for every occupied slot as well.
            if (_isFireOn && !food.Smoking.IsSmoked) {
                food.Smoking.IsBeingSmoked = true;
            }

            attachedPosition.Smokable = food.Smoking;
            // Places the food so its attaching anchor lands on the slot: the position is the slot
            // minus the anchor offset, and the rotation is the slot rotation times the anchor
            // rotation.
            food.transform.position = attachedPosition.AttachingPosition.position - food.AttachingAnchor.GetPosition();
            food.transform.rotation = attachedPosition.AttachingPosition.rotation * food.AttachingAnchor.GetRotation();
            food.Attach(new StaticAttachingAnchor(attachedPosition.AttachingPosition));
            // When the food is later detached, for example by being picked up, this callback
            // reaches Detach and frees the slot.
            food.DetachedEvent += Food_Detached;

            if (_fire != null) {
                // The fire also cooks attached food; the food's PreviousOwnerId is passed along
                // with its Cooking.
                _fire.AddCookable(cooking, food.PreviousOwnerId);
            }

            BaseActionUtilities.Populate(ActionEventData, this);

            OnAttach?.Invoke(this, ActionEventData);

            // True while a slot remains free: with 3 slots, 2 occupied gives 2 != 3, so true; 3
            // occupied gives false.
            CanInteract = _attachingPositions.Count(ap => ap.Smokable != null) != _attachingPositions.Count;

            Check_Smoking();
        }

        // -------------------------------------------------------------------------------------------------------------------
        // Detach
        // -------------------------------------------------------------------------------------------------------------------
        void Detach(IAttachable attachable)
        {
            // Reached through the food's DetachedEvent; attachables that are not food are ignored.
            var food = attachable as InteractiveObject_FOOD;
            if (food == null) {
                return;
            }

            // Flags are cleared on the food before the slot lookup, so they are reset even when no
            // slot holds it.
            food.Smoking.IsBeingSmoked = false;
            food.Cooking.IsBeingCooked = false;

            // The slot is matched by its Smoking instance; none is found if the slot was already
            // emptied, for example by Smoke_Sequence.
            var attachingPosition = _attachingPositions.FirstOrDefault(ap => ap.Smokable == food.Smoking);
            if (attachingPosition == null) {
                return;
            }

            attachingPosition.Smokable.IsBeingSmoked = false;

            Cooking cooking = attachingPosition.Smokable.Food.Cooking;
            if (_fire != null && cooking != null) {
                _fire.RemoveCookable(cooking);
            }

            // Unsubscribing before the slot is cleared means a later detach of this food no longer
            // reaches the smoker.
            attachingPosition.Smokable.Food.DetachedEvent -= Food_Detached;
            attachingPosition.Smokable = null;

            // A slot was just freed, so attaching is possible again.
            CanInteract = true;
            
            Check_Smoking();
        }

        void Food_Detached(IAttachable attachable)
        {
            Detach(attachable);
        }

        // -------------------------------------------------------------------------------------------------------------------
        // Fire_FireStarted
        // -------------------------------------------------------------------------------------------------------------------
        void Fire_FireStarted()
        {
            // Repeated start events, or the direct call from Initialize, must not launch a second
            // coroutine.
            if (_isFireOn) {
                return;
            }

            _smokingSequence = Timing.RunCoroutine(Smoke_Sequence());
            _isFireOn = true;
            
            Check_Smoking();
        }

        // -------------------------------------------------------------------------------------------------------------------
        // Fire_FireStopped
        // -------------------------------------------------------------------------------------------------------------------
        void Fire_FireStopped()
        {
            // Killing the loop stops per-frame smoking; Check_Smoking then clears the smoking and
            // cooking flags and stops the effect.
            Timing.KillCoroutines(_smokingSequence);
            _isFireOn = false;
            
            Check_Smoking();
        }

        // -------------------------------------------------------------------------------------------------------------------
        // Fire_FireBurned
        // -------------------------------------------------------------------------------------------------------------------
        void Fire_FireBurned(float hours)
        {
            // Each burned-hours report from the fire is passed to every occupied slot's
            // SmokeManual, in addition to the per-frame Smoke calls.
            for (int i = 0; i < _attachingPositions.Count; ++i) {
                SmokableAttachingPosition attachingPosition = _attachingPositions[i];
                if (attachingPosition.Smokable == null) {
                    continue;
                }

                attachingPosition.Smokable.SmokeManual(hours);
            }
        }

        // -------------------------------------------------------------------------------------------------------------------
        // Smoke_Sequence
        // -------------------------------------------------------------------------------------------------------------------
        IEnumerator<float> Smoke_Sequence()
        {
            // Runs until it is killed by Fire_FireStopped or OnDestroy.
            while (true) {
                for (int i = 0; i < _attachingPositions.Count; ++i) {
                    SmokableAttachingPosition attachingPosition = _attachingPositions[i];
                    // A slot whose food has been picked up is emptied here without going through
                    // Detach.
                    if (attachingPosition.Smokable == null || attachingPosition.Smokable.Food.IsPickedUp) {
                        attachingPosition.Smokable = null;
                        continue;
                    }

                    attachingPosition.Smokable.Smoke();
                }

                // MEC waits zero seconds and resumes on a following frame, so Smoke is called
                // about once per frame.
                yield return 0.0f;
            }
        }

        // -------------------------------------------------------------------------------------------------------------------
        // GetAvailableAttachingPosition
        // -------------------------------------------------------------------------------------------------------------------
        SmokableAttachingPosition GetAvailableAttachingPosition()
        {
            // Returns the first free slot in list order, or null when every slot is taken or the
            // list is empty.
            return _attachingPositions.FirstOrDefault(ap => ap.Smokable == null);
        }

        // -------------------------------------------------------------------------------------------------------------------
        // Check_Smoking
        // -------------------------------------------------------------------------------------------------------------------
        void Check_Smoking()
        {
            // With the fire on, each occupied slot is marked as smoking; if its food is picked up,
            // both the smoking and cooking flags are cleared instead.
            if (_isFireOn) {
                bool activeSmokables = false;
                for (int i = 0; i < _attachingPositions.Count; ++i) {
                    var attachingPosition = _attachingPositions[i];
                    if (attachingPosition.Smokable == null) {
                        continue;
                    }

                    attachingPosition.Smokable.IsBeingSmoked = true;

                    if (attachingPosition.Smokable.Food.IsPickedUp) {
                        attachingPosition.Smokable.IsBeingSmoked = false;
                        attachingPosition.Smokable.Food.Cooking.IsBeingCooked = false;
                    } else {
                        activeSmokables = true;
                    }
                }

                // Smoke shows only while at least one attached food is not picked up; for example,
                // two slots that both hold picked-up food stop the effect.
                if (activeSmokables && _smokeParticle != null) {
                    _smokeParticle.Play();
                } else if (_smokeParticle != null && !activeSmokables) {
                    _smokeParticle.Stop();
                }
            } else {
                // With the fire off, every occupied slot stops smoking and cooking, and the effect
                // stops.
                for (int i = 0; i < _attachingPositions.Count; ++i) {
                    if (_attachingPositions[i].Smokable) {
                        _attachingPositions[i].Smokable.IsBeingSmoked = false;
                        _attachingPositions[i].Smokable.Food.Cooking.IsBeingCooked = false;
                    }
                }
                if (_smokeParticle != null) {
                    _smokeParticle.Stop();
                }
            }
        }
        
        public override JObject Save()
        {
            JObject data = base.Save();

            JObject attachingPositionsData = new JObject();

            // Writes one entry per slot in list order: the food's reference id, or an empty string
            // for a free slot. Load relies on this index order.
            for (int i = 0; i < _attachingPositions.Count; ++i) {
                SmokableAttachingPosition attachingPosition = _attachingPositions[i];

                attachingPositionsData.Add(attachingPosition.Smokable != null
                    ? attachingPosition.Smokable.Food.ReferenceId.ToString()
                    : string.Empty);
            }

            data.AddField("AttachingPositions", attachingPositionsData);
            // The fire's reference id lets Load find the same campfire within the structure.
            data.AddField("Fire", _fire.ReferenceId.ToString());

            return data;
        }

        public override void Load(JObject data)
        {
            base.Load(data);

            // Backward compatibility < 0.81
            if (SaveManager.CompareSaveFileVersion(Game.Mode, new Version(0, 81, 0)) == VersionStatus.Older) {
                // Queued on the loader's deferred list; when it runs, it refreshes each connector
                // of the structure's pit, if there is one, with null.
                LevelLoader.CurrentLoader.DeferredLoading.Add(
                    () => {
                        Construction_PIT groundPit = Structure.GetConstruction<Construction_PIT>();
                        if (groundPit != null) {
                            foreach(Connector connector in groundPit.MyConnectors) {
                                connector.Refresh(null);
                            }
                        }
                    }
                );
            }
            
            // The id is read now, but the campfire is looked up in a queued step; a missing fire
            // or an exception is logged, not thrown.
            MiniGuid fireReferenceId = data.GetField("Fire").GetValue<string>().ToMiniGuid();
            LevelLoader.CurrentLoader.DeferredLoading.Add(() => {
                try {
                    _fire = ZoneUtilities.FindObject<Construction_CAMPFIRE>(Structure.transform, fireReferenceId, false);
                    if (_fire != null) {
                        Initialize(_fire);
                    } else {
                        Debug.LogError("Constructing_SMOKER::Load:: Error finding fire.");
                    }
                } catch (Exception ex) {
                    Debug.LogError("Constructing_SMOKER::Load:: Error loading fire:\n" + ex.Message);
                }
            });
            
            // Missing or null slot data ends Load with no food restored.
            JObject attachingPositionsData = data.GetField("AttachingPositions");
            if (attachingPositionsData == null || attachingPositionsData.IsNull()) {
                return;
            }

            // Queued after the fire step; entry i goes back to slot i through Attach, which also
            // registers the food with _fire if that is already set.
            LevelLoader.CurrentLoader.DeferredLoading.Add(() => {
                try {
                    for (int i = 0; i < attachingPositionsData.Children.Count; ++i) {
                        JObject smokableData = attachingPositionsData.Children[i];
                        if (smokableData == null) {
                            Debug.LogError("Constructing_SMOKER::Load:: Error loading smokable. Attaching position data is null or empty.");
                            continue;
                        }
                    
                        string smokableReferenceId = smokableData.GetValue<string>();
                        // Empty entries are the free slots written by Save and are skipped.
                        if (string.IsNullOrEmpty(smokableReferenceId)) {
                            continue;
                        }

                        var smokable = MultiplayerMng.FindObject<InteractiveObject_FOOD>(smokableReferenceId.ToMiniGuid(), false);
                        if (smokable == null) {
                            Debug.LogError("Constructing_SMOKER::Load:: Error finding smokable [" + smokableReferenceId + "]");
                            continue;
                        }

                        SmokableAttachingPosition attachingPosition = _attachingPositions[i];
                        Attach(smokable, attachingPosition);    
                    }
                } catch (Exception ex) {
                    Debug.LogError("Constructing_SMOKER::Load:: Error loading smokables:\n" + ex);
                }
            });
        }
    }
}
