/*
 * Manages a spit that holds a single food over the structure's campfire. Place or Load binds the
 * campfire through Initialize, whose start, stop and burned events set IsCooking and are re-raised
 * as StartedCooking, StoppedCooking and Burned for listeners. Attach aligns the food to
 * _attachedPosition, registers its Cooking with the fire and raises AttachedEvent. The food's own
 * DetachedEvent drives Detach, which undoes those steps and raises DetachedEvent. CanInteract is
 * false while food is held, and Save and Load persist the fire and the food by reference id.
 */
using Prinelix.Serialization.Json;
using Prinelix.UI;
using Prinelix.Utilities;
using Renmelia;
using UnityEngine;

namespace Prinelix.Crafting
{
    public class Constructing_SPIT :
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
        /// Target transform that the held food's anchor is aligned to in Attach.
        /// </summary>
        [SerializeField] Transform _attachedPosition;

        /// <summary>
        /// Tracks the fire's burning state; Attach reads it to start cooking at once.
        /// </summary>
        bool _isCooking;
        /// <summary>
        /// Bound in Initialize; its subscriptions are removed in OnDestroy.
        /// </summary>
        Construction_CAMPFIRE _fire;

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
            // An object that is not attachable food, or food that is spoiled, lacks Cooking, is
            // cooked or is smoked, falls back to GetInteractionDescription; any other food gets
            // DETACH when the spit is full, otherwise ATTACH.
            if (BravaNia.IsNullOrDestroyed(obj)) {
                return string.Empty;
            }

            var food = obj as InteractiveObject_FOOD;
            // For example, raw cookable food offered to an empty spit yields ATTACH, while cooked
            // food offered to a full spit yields DETACH through the fallback.
            return food != null && food.CanAttach
                ? food.Spoiled || food.Cooking == null || (food.Cooking != null && food.Cooking.IsCooked) ||
                  (food.Smoking != null && food.Smoking.IsSmoked)
                    ? GetInteractionDescription()
                    : (Food != null ? "ITEM_INTERACTION_DESCRIPTION_DETACH" : "ITEM_INTERACTION_DESCRIPTION_ATTACH")
                : GetInteractionDescription();
        }

        string GetInteractionDescription()
        {
            // Only a held food produces a prompt here, and that prompt is always DETACH.
            return Food != null ? "ITEM_INTERACTION_DESCRIPTION_DETACH" : string.Empty;
        }

        // *******************************************************************************************************************
        //
        // PROPERTIES
        // -----------
        //
        // *******************************************************************************************************************

        public InteractiveObject_FOOD Food { get; set; }
        
        /// <summary>
        /// True between the fire's start and stop events.
        /// </summary>
        public bool IsCooking {
            get { return _isCooking; }
        }

        // *******************************************************************************************************************
        //
        // EVENTS
        // ------
        //
        // *******************************************************************************************************************

        public event FoodEventHandler AttachedEvent;

        protected virtual void OnAttached(InteractiveObject_FOOD food)
        {
            AttachedEvent?.Invoke(food);
        }

        public event EmptyEventHandler DetachedEvent;

        protected virtual void OnDetached()
        {
            DetachedEvent?.Invoke();
        }

        public event FoodEventHandler StartedCooking;

        protected virtual void OnStartedCooking(InteractiveObject_FOOD food)
        {
            StartedCooking?.Invoke(food);
        }

        public event EmptyEventHandler StoppedCooking;

        protected virtual void OnStoppedCooking()
        {
            StoppedCooking?.Invoke();
        }

        /// <summary>
        /// Relays the fire's burned hours unchanged.
        /// </summary>
        public event FloatEventHandler Burned;

        protected virtual void OnBurnt(float hours)
        {
            Burned?.Invoke(hours);
        }

        // *******************************************************************************************************************
        //
        // UNITY
        // -----
        //
        // *******************************************************************************************************************

        public override void Place()
        {
            base.Place();

            // Binds the campfire of the same structure after placement; Load binds through a
            // deferred lookup instead.
            Construction_CAMPFIRE fire = Structure.GetConstruction<Construction_CAMPFIRE>();
            Initialize(fire);
        }

        void Initialize(Construction_CAMPFIRE fire)
        {
            _fire = fire;
            _fire.FireStarted += Fire_FireStarted;
            _fire.FireStopped += Fire_FireStopped;
            _fire.FireBurned += Fire_FireBurned;

            // A fire that is already burning raises no start event, so the handler is called
            // directly to set IsCooking.
            if (_fire.IsBurning) {
                Fire_FireStarted();
            }
        }

        void OnDestroy()
        {
            if (_fire) {
                _fire.FireStarted -= Fire_FireStarted;
                _fire.FireStopped -= Fire_FireStopped;
                _fire.FireBurned -= Fire_FireBurned;
            }

            // Clearing the invocation lists drops every listener together with the spit.
            AttachedEvent = null;
            DetachedEvent = null;
            StartedCooking = null;
            StoppedCooking = null;
            Burned = null;
        }

        void Fire_FireStarted()
        {
            // Only the flag and the event change here; IsBeingCooked on the held food is set by
            // Attach, not by this handler.
            _isCooking = true;

            // Food is null when nothing is attached.
            OnStartedCooking(Food);
        }

        void Fire_FireStopped()
        {
            _isCooking = false;

            OnStoppedCooking();
        }

        void Fire_FireBurned(float hours)
        {
            OnBurnt(hours);
        }

        // *******************************************************************************************************************
        //
        // INTERFACE IInteractable
        // -----------------------
        //
        // *******************************************************************************************************************

        public bool Interact(IPlayer player)
        {
            return false;
        }

        public bool InteractWithObject(IPlayer player, IBase obj)
        {
            // The spit holds one food, so a full spit refuses any more.
            if (Food != null) {
                return false;
            }

            var food = obj as InteractiveObject_FOOD;
            if (food != null && food.CanAttach) {
                // Same acceptance rules as the prompt: spoiled, uncookable, cooked or smoked food
                // is refused.
                if (food.Spoiled || food.Cooking == null || (food.Cooking != null && food.Cooking.IsCooked) ||
                    (food.Smoking != null && food.Smoking.IsSmoked)) {
                    return false;
                }

                // The held item is dropped first so the food can be attached.
                player.Holder.DropCurrent();

                Attach(food);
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
        void Attach(InteractiveObject_FOOD food)
        {
            Food = food;
            // Anchor alignment: the position is the spit point minus the anchor offset, and the
            // rotation is the spit rotation times the anchor rotation.
            Food.transform.position = _attachedPosition.position - Food.AttachingAnchor.GetPosition();
            Food.transform.rotation = _attachedPosition.rotation * Food.AttachingAnchor.GetRotation();
            Food.Attach(new StaticAttachingAnchor(_attachedPosition));
            // When the food detaches, for example by being picked up, Food_Detached calls Detach.
            Food.DetachedEvent += Food_Detached;

            if (Food.Cooking) {
                // Cooking starts at once only if the fire is already on.
                if (_isCooking) {
                    Food.Cooking.IsBeingCooked = true;
                }

                if (_fire != null) {
                    // Registers the food's Cooking with the fire, passing its PreviousOwnerId.
                    _fire.AddCookable(Food.Cooking, Food.PreviousOwnerId);
                }
            }

            // The single slot is now full.
            CanInteract = false;
            
            OnAttached(Food);
        }

        // -------------------------------------------------------------------------------------------------------------------
        // Detach
        // -------------------------------------------------------------------------------------------------------------------
        void Detach()
        {
            if (Food != null) {
                // Undoes Attach: stops cooking, unregisters from the fire, unsubscribes, then
                // frees the slot and raises DetachedEvent.
                if (Food.Cooking) {
                    Food.Cooking.IsBeingCooked = false;

                    if (_fire != null) {
                        _fire.RemoveCookable(Food.Cooking);
                    }
                }
                Food.DetachedEvent -= Food_Detached;
                Food = null;

                CanInteract = true;

                OnDetached();
            }
        }

        void Food_Detached(IAttachable sender)
        {
            Detach();
        }

        // -------------------------------------------------------------------------------------------------------------------
        // Damage
        // -------------------------------------------------------------------------------------------------------------------
        public override void Damage(float damage, IBase damager)
        {
            // Damage is processed only from a pickupable whose owner resolves to a player;
            // otherwise it is ignored.
            var pickupable = damager as IPickupable;
            if (BravaNia.IsNullOrDestroyed(pickupable)) {
                return;
            }

            var player = PlayerUtilities.GetPlayerFromId(pickupable.OwnerId);
            if (BravaNia.IsNullOrDestroyed(player)) {
                return;
            }

            // Held food blocks destruction and posts a notification.
            if (Food) {
                LocalizedNotification.Post(player, NotificationPriority.Low, 4f,
                    "CONSTRUCTING_NTF_CANT_DESTROY_WITH_ATTACHED_DESC");
                return;
            }

            // Any connector whose IsValid is false also blocks destruction, with the dependency
            // notification.
            for (int i = 0; i < MyConnectors.Length; ++i) {
                var connector = MyConnectors[i];
                if (!connector.IsValid) {
                    LocalizedNotification.Post(player, NotificationPriority.Low, 4f,
                        "CONSTRUCTING_NTF_CANT_DESTROY_ANOTHER_DEPENDS_DESC");
                    return;
                }
            }

            base.Damage(damage, damager);
        }
        
        public override JObject Save()
        {
            JObject data = base.Save();
            // The fire id is always written; Food is written only while one is held, so Load
            // treats its absence as an empty spit.
            data.AddField("Fire", _fire.ReferenceId.ToString());
            
            if (Food != null) {
                data.AddField("Food", Food.ReferenceId.ToString());
            }

            return data;
        }

        public override void Load(JObject data)
        {
            base.Load(data);

            // Resolved in a queued step; if the fire is not found, the error is logged and the
            // spit stays unbound.
            string fireReferenceId = data.GetField("Fire").GetValue<string>();
            LevelLoader.CurrentLoader.DeferredLoading.Add(() => {
                _fire = ZoneUtilities.FindObject<Construction_CAMPFIRE>(Structure.transform, fireReferenceId.ToMiniGuid(), false);
                if (_fire != null) {
                    Initialize(_fire);
                } else {
                    Debug.LogError("Constructing_SPIT::Load:: Error finding fire.");
                }
            });

            JObject foodReferenceData = data.GetField("Food");
            // Runs only when a Food entry was saved.
            if (foodReferenceData) {
                LevelLoader.CurrentLoader.DeferredLoading.Add(() => {
                    string foodReferenceId = foodReferenceData.GetValue<string>();
                    // Food is assigned from the lookup and then passed to Attach, which sets it
                    // again and positions it.
                    Food = MultiplayerMng.FindObject<InteractiveObject_FOOD>(foodReferenceId.ToMiniGuid(), false);
                    if (Food != null) {
                        Attach(Food);
                    } else {
                        Debug.LogError("Constructing_SPIT::Load:: Error finding food.");
                    }
                });
            }
        }
    }
}
