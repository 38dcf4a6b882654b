/*
 * Runs a campfire construction that burns fuel over game time, cooks one attached food item and
 * any other registered Cooking parts, and can be refuelled, lit, or used to light other things.
 * Ignite starts the Burn coroutine. Each frame it heats the registered items, gives cooking
 * experience to nearby players about once a second, and drains fuel until Extinguish clears
 * _isBurning. Hour changes reported by GameTime.HourChanged burn fuel in bulk through BurnManual,
 * and Load replays the hours passed since the save the same way. An interaction tries, in order,
 * to attach food, refuel, ignite the held item or be lit by it, and otherwise to extinguish.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Prinelix.Events;
using Prinelix.Serialization.Json;
using Prinelix.UI;
using Prinelix.Utilities;
using Renmelia;

namespace Prinelix.Crafting
{
    /// <summary>
    /// Callback signature for AttachedEvent; it receives the food just fixed to the fire.
    /// </summary>
    public delegate void FoodEventHandler(InteractiveObject_FOOD food);

    public class Construction_CAMPFIRE : Constructing, IInteractable, IIgnitable, IFlammable, IHaveAttribute
    {
        /// <summary>
        /// While this is set, Damage returns at once, so the campfire takes no damage.
        /// </summary>
        [SerializeField]
        private bool _isOnUsing = false;
        public bool IsOnUsing
        {
            get { return _isOnUsing; }
            set { _isOnUsing = value; }
        }

        private PlayerSkills.ExpSource _skillExpSource = PlayerSkills.ExpSource.CAMPFIRE_COOKING;

        [Header("INTERACTING")]

        [SerializeField]
        private bool _canInteract = false;
        public bool CanInteract
        {
            get { return _canInteract; }
            set { _canInteract = value; }
        }

        /// <summary>
        /// Refuelling and BurnManual clamp fuel to the range 0 to 12 hours, and a new campfire
        /// starts full.
        /// </summary>
        const float MAXIMUM_FUEL_HOURS = 12f;
        [SerializeField]
        private float _fuelHours = MAXIMUM_FUEL_HOURS;
        /// <summary>
        /// _efficiency scales the per-frame fuel drain in RemoveFuel, and _burningPerHour is passed
        /// to each cookable's Burn every frame; both stay at 1 in this class.
        /// </summary>
        private float _efficiency = 1f;
        private float _burningPerHour = 1f;
        /// <summary>
        /// Seconds left until the next proximity experience check. It starts at 0, so the first
        /// check runs on the first frame that has something cooking.
        /// </summary>
        private float _proximityCheckTimeleft;

        /// <summary>
        /// Local y of the fuel sticks when the fire is empty; RepositionSticks raises them linearly
        /// to 0 at full fuel.
        /// </summary>
        private float _emptyFuelStickPosition = -0.24f;

        /// <summary>
        /// Returns the localization key for the prompt shown when a player points obj at the fire.
        /// The checks run in order: refill (fuel below the cap and obj is valid fuel), ignite obj
        /// (fire burning and obj is IIgnitable), light the fire (not burning and obj is a burning
        /// IFlammable), attach (obj is attachable food, no fuel still boiler under the same parent,
        /// nothing already attached), and finally the plain prompt.
        /// </summary>
        string IInteractable.GetInteractionDescription(int playerId, IBase obj)
        {
            if (obj.IsNullOrDestroyed())
                return GetInteractionDescription();

            if (_fuelHours < MAXIMUM_FUEL_HOURS)
            {
                InteractiveObject io = obj as InteractiveObject;
                if (IsRefillable(io))
                    return "ITEM_INTERACTION_DESCRIPTION_REFILL";
            }

            if (_isBurning)
            {
                if (!(obj as IIgnitable).IsNullOrDestroyed())
                    return "ITEM_INTERACTION_DESCRIPTION_IGNITE";
            }
            else
            {
                IFlammable flammable = obj as IFlammable;
                if (!flammable.IsNullOrDestroyed() && flammable.IsBurning)
                    return "ITEM_INTERACTION_DESCRIPTION_LIGHT";
            }

            InteractiveObject_FOOD food = obj as InteractiveObject_FOOD;
            Constructing_FUEL_STILL_BOILER stillBoiler = transform.parent.GetComponentInChildren<Constructing_FUEL_STILL_BOILER>();
            if (food != null && food.CanAttach && stillBoiler == null && Food == null)
            {
                // Food that is spoiled, already cooked or smoked, or has no Cooking part can't be
                // attached, so only the extinguish prompt, or none, is offered.
                if ((food.Spoiled || food.Cooking == null || (food.Cooking != null && food.Cooking.IsCooked) || (food.Smoking != null && food.Smoking.IsSmoked)))
                    return GetInteractionDescription();
                else
                    return "ITEM_INTERACTION_DESCRIPTION_ATTACH";
            }

            return GetInteractionDescription();
        }

        /// <summary>
        /// Prompt when nothing is held: extinguish while burning, an empty string otherwise.
        /// </summary>
        private string GetInteractionDescription()
        {
            if (!_isBurning)
                return String.Empty;

            return "ITEM_INTERACTION_DESCRIPTION_EXTINGUISH";
        }

        [Header("ATTRIBUTE")]

        [SerializeField]
        private IconType _type;
        IconType IHaveAttribute.Type { get { return _type; } }

        protected virtual void OnAttached(InteractiveObject_FOOD food)
        {
            AttachedEvent?.Invoke(food);
        }

        /// <summary>
        /// The attribute value is the fuel fraction; for example, 6 of 12 hours gives 0.5.
        /// </summary>
        float IHaveAttribute.GetValue()
        {
            return _fuelHours / MAXIMUM_FUEL_HOURS;
        }

        /// <summary>
        /// Point where the anchor of attached food is placed; the attachment model below is shown
        /// only while food is attached.
        /// </summary>
        [SerializeField]
        private Transform _attachedPosition;

        [SerializeField]
        private GameObject _attachmentModel;

        /// <summary>
        /// Set by Burn and cleared by Extinguish; the Burn coroutine keeps looping only while it
        /// stays true.
        /// </summary>
        private bool _isBurning;

        public InteractiveObject_FOOD Food
        {
            get; set;
        }
        public event FoodEventHandler AttachedEvent;

        public bool IsBurning
        {
            get { return _isBurning; }
        }
        public float FuelHours
        {
            get { return _fuelHours; }
        }

        /// <summary>
        /// True between StartedCooking and StoppedCooking, so each of those events fires once per
        /// change of state.
        /// </summary>
        private bool _isCooking;

        [SerializeField]
        private Transform[] _sticksTransforms;

        [SerializeField]
        private ParticleSystem[] _particles;

        [SerializeField]
        private GameObject _light;

        [HideInInspector]
        public BaseActionUnityEvent Ignited;

        /// <summary>
        /// Raised only when a valid player lit the fire.
        /// </summary>
        [HideInInspector]
        public InteracterUnityEvent _ignitedTrophy;

        [HideInInspector]
        public BaseActionUnityEvent Extinguished;

        [HideInInspector]
        public BaseActionUnityEvent OnAttach;

        [HideInInspector]
        public BaseActionUnityEvent Refuelled;

        [HideInInspector]
        public BaseActionUnityEvent StartedCooking;

        [HideInInspector]
        public BaseActionUnityEvent StoppedCooking;

        private bool _ignoreCookableCollisions;
        public bool IgnoreCookableCollisionsWhileLoading
        {
            get { return _ignoreCookableCollisions; }
            set { _ignoreCookableCollisions = value; }
        }

        public event EmptyEventHandler FireStarted;
        /// <summary>
        /// Raises the C# FireStarted event, then the Ignited UnityEvent with freshly populated
        /// action data, then the trophy event when a valid player did the lighting; Ignite() passes
        /// null as the player.
        /// </summary>
        protected virtual void OnFireStarted(IPlayer player)
        {
            FireStarted?.Invoke();

            BaseActionUtilities.Populate(ActionEventData, this);
            Ignited?.Invoke(this, ActionEventData);

            if (player.IsValid())
                _ignitedTrophy?.Invoke(player);
        }

        public event EmptyEventHandler FireStopped;
        /// <summary>
        /// Counterpart of OnFireStarted for going out, with no player involved.
        /// </summary>
        protected virtual void OnFireStopped()
        {
            FireStopped?.Invoke();

            BaseActionUtilities.Populate(ActionEventData, this);
            Extinguished?.Invoke(this, ActionEventData);
        }

        public event FloatEventHandler FireBurned;
        /// <summary>
        /// Receives the hours BurnManual actually burned, which can be fewer than requested when
        /// the fuel runs out.
        /// </summary>
        protected virtual void OnFireBurned(float hours)
        {
            FireBurned?.Invoke(hours);
        }
        public event EmptyEventHandler DetachedEvent;
        protected virtual void OnDetached()
        {
            DetachedEvent?.Invoke();
        }
        /// <summary>
        /// The attachment model starts hidden. During level loading, Initialize is skipped because
        /// Load calls it, so a loaded campfire subscribes to HourChanged only from Load.
        /// </summary>
        protected override void Start()
        {
            base.Start();
            _attachmentModel.SetActive(false);

            if (LevelLoader.IsLoading())
                return;

            Initialize();
        }

        /// <summary>
        /// Adds the EMPTY name prefix when fuel is at or below zero, and removes it otherwise.
        /// </summary>
        private void Selecting_Selected(IPlayer player)
        {
            if (_fuelHours > 0)
                DisplayNamePrefixes.Remove("ITEM_DISPLAY_NAME_PREFIX_EMPTY");
            else
                DisplayNamePrefixes.AddOrIgnore("ITEM_DISPLAY_NAME_PREFIX_EMPTY", -1);
        }

        private void Initialize()
        {
            if (GameTime.Instance)
                GameTime.Instance.HourChanged += GameTime_HourChanged;
        }

        /// <summary>
        /// Unsubscribes from GameTime so hour changes no longer reach this component, and drops the
        /// subscribers of the three fire events.
        /// </summary>
        private void OnDestroy()
        {
            if (GameTime.Instance)
                GameTime.Instance.HourChanged -= GameTime_HourChanged;

            FireStarted = null;
            FireStopped = null;
            FireBurned = null;
        }

        public override void Place()
        {
            base.Place();
            // Announces the placement position through the global EventManager.
            EventManager.RaiseEvent(new CampFirePlacedEvent(transform.position));
        }

        /// <summary>
        /// A plain interaction only extinguishes a burning fire; returning false tells the caller
        /// nothing happened.
        /// </summary>
        public bool Interact(IPlayer player)
        {
            Debug.Log("Interacting");
            if (_isBurning)
            {
                Extinguish();
                return true;
            }

            return false;
        }
        /// <summary>
        /// Handles a player using obj on the fire. It tries, in order: attach food, consume obj as
        /// fuel, ignite obj from the fire or light the fire from a burning obj, and finally the
        /// plain Interact. A null or destroyed obj goes straight to Interact.
        /// </summary>
        public bool InteractWithObject(IPlayer player, IBase obj)
        {
            if (obj.IsNullOrDestroyed())
                return Interact(player);

            if (Food == null)
            {
                InteractiveObject_FOOD food = obj as InteractiveObject_FOOD;
                // Food qualifies when it can attach and has a Cooking part, and the campfire
                // either has no parent or has no fuel still boiler under its parent.
                if (food != null && food.CanAttach && food.Cooking && (transform.parent == null || transform.parent.GetComponentInChildren<Constructing_FUEL_STILL_BOILER>() == null))
                {
                    // Qualifying food that is spoiled, cooked or smoked does not fall through to
                    // refuelling; it ends in Interact, which only extinguishes.
                    if (!(food.Spoiled || food.Cooking.IsCooked || (food.Smoking != null && food.Smoking.IsSmoked)))
                    {
                        // The player's held item is dropped before the food is fixed to the fire.
                        player.Holder.DropCurrent();
                        Attach(food, player.Id);
                        return true;
                    }

                    return Interact(player);
                }
            }

            // Fuel is taken only below the 12-hour cap. TryConsumeObjectAsFuel returns false for
            // objects that aren't fuel, which lets the lighting checks run.
            if (_fuelHours < MAXIMUM_FUEL_HOURS)
            {
                InteractiveObject io = obj as InteractiveObject;

                if (TryConsumeObjectAsFuel(io, player))
                    return true;
            }

            if (_isBurning)
            {
                IIgnitable ignitable = obj as IIgnitable;
                if (!ignitable.IsNullOrDestroyed())
                {
                    ignitable.Ignite();
                    return true;
                }
            }
            else
            {
                IFlammable flammable = obj as IFlammable;
                if (!flammable.IsNullOrDestroyed())
                {
                    if (flammable.IsBurning)
                    {
                        this.Ignite(player);
                        return true;
                    }
                }
            }

            return Interact(player);
        }

        /// <summary>
        /// Fixes food at _attachedPosition and registers its Cooking part. Food is assigned first,
        /// so food without a Cooking part still counts as attached but is neither positioned nor
        /// cooked.
        /// </summary>
        private void Attach(InteractiveObject_FOOD food, int playerID)
        {
            Food = food;

            if (Food.Cooking == null)
            {
                return;
            }

            // When the fire is already lit, the food is marked as cooking right away instead of
            // waiting for the next Burn frame.
            if (_isBurning && !Food.Cooking.IsCooked)
            {
                Food.Cooking.IsBeingCooked = true;
            }

            // Subtracting the food's anchor offset puts the anchor, not the food's pivot, on
            // _attachedPosition; the rotation is composed the same way.
            Food.transform.position = _attachedPosition.position - Food.AttachingAnchor.GetPosition();
            Food.transform.rotation = _attachedPosition.rotation * Food.AttachingAnchor.GetRotation();

            Food.Attach(new StaticAttachingAnchor(_attachedPosition));
            // When the food reports being detached, Food_Detached runs Detach so Food no longer
            // points at it.
            Food.DetachedEvent += Food_Detached;
            AddCookable(Food.Cooking, playerID);

            BaseActionUtilities.Populate(ActionEventData, this);
            OnAttach?.Invoke(this, ActionEventData);

            _attachmentModel.SetActive(true);

            OnAttached(Food);
        }

        /// <summary>
        /// Reverses Attach: it stops cooking, unregisters the Cooking part, hides the model,
        /// unsubscribes and clears Food. It does nothing when no food is attached.
        /// </summary>
        private void Detach()
        {
            if (Food != null)
            {
                if (Food.Cooking)
                {
                    Food.Cooking.IsBeingCooked = false;
                    RemoveCookable(Food.Cooking);
                }

                _attachmentModel.SetActive(false);

                Food.DetachedEvent -= Food_Detached;
                Food = null;
            }
        }

        private void Food_Detached(IAttachable sender)
        {
            Detach();
        }

        /// <summary>
        /// Cooking parts heated by the fire. The attached food's part is one entry, and AddCookable
        /// keeps entries unique.
        /// </summary>
        private readonly List<Cooking> _cookables = new List<Cooking>();

        /// <summary>
        /// Starts Burn only when the fire is out and has fuel, so repeated calls don't start a
        /// second coroutine.
        /// </summary>
        public void Ignite(IPlayer player)
        {
            if (!_isBurning && _fuelHours > 0)
                StartCoroutine(Burn(player));
        }

        public void Ignite()
        {
            Ignite(null);
        }

        /// <summary>
        /// Runs once per frame while the fire burns. After lighting the visuals, each frame it
        /// drops cookables whose food was picked up, heats the rest, checks nearby players about
        /// once a second, raises the cooking start and stop events on changes, and drains fuel.
        /// When Extinguish clears _isBurning, the loop ends at its next check.
        /// </summary>
        private IEnumerator Burn(IPlayer player = null)
        {
            _isBurning = true;
            OnFireStarted(player);

            _light.SetActive(true);
            for (int i = 0; i < _particles.Length; i++)
            {
                _particles[i].Play();
            }           

            while (_isBurning)
            {
                if (_cookables.Count > 0)
                {
                    if (!_isCooking)
                    {
                        BaseActionUtilities.Populate(ActionEventData, this);
                        StartedCooking?.Invoke(this, ActionEventData);
                        _isCooking = true;
                    }


                    for (int i = 0; i < _cookables.Count; i++)
                    {
                        if (_cookables[i].Food.IsPickedUp)
                        {
                            _cookables[i].IsBeingCooked = false;
                            _cookables.RemoveAt(i);
                            // Steps back so the element shifted into slot i is not skipped.
                            --i;
                        }
                    }
                    for (int i = 0; i < _cookables.Count; i++)
                    {
                        // Only uncooked items get IsBeingCooked set, but every entry is passed to
                        // Burn.
                        if (!_cookables[i].IsCooked)
                            _cookables[i].IsBeingCooked = true;

                        _cookables[i].Burn(_burningPerHour);
                    }


                    // Counts real frame time, not game time, so the check runs about once per
                    // second of play whatever the game clock does.
                    _proximityCheckTimeleft -= Time.deltaTime;
                    if(_proximityCheckTimeleft <= 0)
                    {
                        _proximityCheckTimeleft = 1;
                        CheckPlayersInProximity();
                    }
                }
                else if (_isCooking)
                {
                    BaseActionUtilities.Populate(ActionEventData, this);
                    StoppedCooking?.Invoke(this, ActionEventData);
                    _isCooking = false;
                }

                // Fuel drains every frame, whether or not anything is cooking.
                RemoveFuel();
                yield return null;
            }
        }

        /// <summary>
        /// Each player in range gets one cooking experience award per uncooked cookable per check;
        /// for example, two uncooked items give two awards.
        /// </summary>
        private void CheckPlayersInProximity()
        {
            foreach (var player in PlayerRegistry.AllPlayers)
            {
                if (PlayerInProximity(player))
                    for (int i = 0; i < _cookables.Count; i++)
                    {
                        if (!_cookables[i].IsCooked)
                            player.PlayerSkills.ReplicatedAddCooking(_skillExpSource);
                    }
            }
        }

        private bool PlayerInProximity(IPlayer player)
        {
            // Compares squared distances to avoid a square root: a player counts as near within 8
            // units, that is, a squared distance of 64 or less.
            return Vector3.SqrMagnitude(player.transform.position - transform.position) <= PrinelixMath.Sqr(8f);
        }

        /// <summary>
        /// Burns a block of hours at once. Cookables and FireBurned get only the hours the fuel
        /// could cover, while the full amount is subtracted and the result clamped. For example,
        /// with 3 hours of fuel and 5 hours passing, cookables burn 3 and fuel ends at 0.
        /// </summary>
        private void BurnManual(float hours)
        {
            float burnHours = Mathf.Clamp(_fuelHours, 0, hours);
            for (int i = 0; i < _cookables.Count; i++)
            {
                _cookables[i].BurnManual(burnHours);
            }

            OnFireBurned(burnHours);
            _fuelHours -= hours;
            _fuelHours = Mathf.Clamp(_fuelHours, 0, MAXIMUM_FUEL_HOURS);
        }

        /// <summary>
        /// Refuels from the held object when IsRefillable accepts it. It adds the object's fuel
        /// hours clamped at 12 (10 plus 5 gives 12, and the extra 3 are lost), raises Refuelled,
        /// moves the sticks and has the player's holder release and destroy the object.
        /// </summary>
        private bool TryConsumeObjectAsFuel(InteractiveObject io, IPlayer player)
        {
            if (io == null)
                return false;

            if (!IsRefillable(io))
                return false;

            _fuelHours += io.Burning.FuelHours;
            _fuelHours = Mathf.Clamp(_fuelHours, 0, MAXIMUM_FUEL_HOURS);

            BaseActionUtilities.Populate(ActionEventData, this, io);
            Refuelled?.Invoke(this, ActionEventData);

            RepositionSticks();
            player.Holder.ReleaseAndDestroy(io);

            return true;
        }

        /// <summary>
        /// Per-frame drain by the game hours that have passed; reaching zero extinguishes the fire.
        /// Fuel isn't clamped here, so it can sit slightly below zero until BurnManual or a refuel
        /// clamps it.
        /// </summary>
        private void RemoveFuel()
        {
            _fuelHours -= _efficiency * GameTime.DeltaTimeHour;

            if (_fuelHours <= 0)
            {
                Extinguish();
            }

            RepositionSticks();
        }

        /// <summary>
        /// Adds a Cooking part only once, recording cookerID as the chef on it and on the food's
        /// Smoking part, if any. A duplicate returns false and keeps its chef.
        /// </summary>
        public bool AddCookable(Cooking cookable, int cookerID = -1)
        {
            if (_cookables.DoesntContain(cookable))
            {
                _cookables.Add(cookable);
                cookable.PlayerChefID = cookerID;
                if (cookable.Food.Smoking != null)
                {
                    cookable.Food.Smoking.PlayerChefID = cookerID;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Clears the chef ID even when the part wasn't registered, and returns whether it was
        /// removed.
        /// </summary>
        public bool RemoveCookable(Cooking cookable)
        {
            cookable.PlayerChefID = -1;
            return _cookables.Remove(cookable);
        }

        /// <summary>
        /// Game-time hour changes burn fuel in bulk only while the fire is lit.
        /// </summary>
        private void GameTime_HourChanged(float hours)
        {
            if (!_isBurning)
                return;

            this.BurnManual(hours);
        }



        /// <summary>
        /// Does nothing when the fire is already out. Otherwise it stops heating every cookable,
        /// closes an open cooking state with StoppedCooking, and clears _isBurning, which ends
        /// Burn's loop. It then raises the stop events and turns off the light and particles.
        /// </summary>
        private void Extinguish()
        {
            if (!_isBurning)
                return;

            for (int i = 0; i < _cookables.Count; i++)
            {
                _cookables[i].IsBeingCooked = false;
            }

            if (_isCooking)
            {
                BaseActionUtilities.Populate(ActionEventData, this);
                StoppedCooking?.Invoke(this, ActionEventData);
                _isCooking = false;
            }

            _isBurning = false;
            OnFireStopped();

            _light.SetActive(false);
            for (int i = 0; i < _particles.Length; i++)
            {
                _particles[i].Stop();
            }
        }

        private void RepositionSticks()
        {
            // The sticks rise linearly with fuel: at 6 of 12 hours, 0.24 / (12 / 6) = 0.12, so y =
            // -0.12, and full fuel gives 0. At zero fuel the float division yields infinity, the
            // offset becomes 0 and y is -0.24.
            float y = _emptyFuelStickPosition + (Mathf.Abs(_emptyFuelStickPosition) / (MAXIMUM_FUEL_HOURS / _fuelHours));
            // The clamp holds negative fuel at the empty position.
            y = Mathf.Clamp(y, _emptyFuelStickPosition, 0);
            foreach (var stickTransform in _sticksTransforms)
            {
                var position = stickTransform.localPosition;
                position.y = y;
                stickTransform.localPosition = position;
            }
        }

        /// <summary>
        /// Fuel is any object with a Burning part that provides positive fuel hours, excluding
        /// food.
        /// </summary>
        private bool IsRefillable(InteractiveObject io)
        {
            return io != null && io.Burning != null && io.Burning.FuelHours > 0 && !(io is InteractiveObject_FOOD); //NO COMIDA...
        }

        /// <summary>
        /// Damage goes through only when all of these hold: the campfire isn't in use, the damager
        /// is a pickupable whose owner resolves to a player, no food is attached, and no invalid
        /// connector holds a construction other than a fire. Each blocked case posts a low-priority
        /// notice to that owner.
        /// </summary>
        public override void Damage(float damage, IBase damager)
        {
            if (_isOnUsing)
                return;

            IPickupable pickup = damager as IPickupable;
            if (pickup.IsNullOrDestroyed())
                return;

            IPlayer owner = PlayerUtilities.GetPlayerFromId(pickup.OwnerId);
            if (owner.IsNullOrDestroyed())
                return;

            if (Food)
            {
                LocalizedNotification.Post(owner, NotificationPriority.Low, 4f, "CONSTRUCTING_NTF_CANT_DESTROY_WITH_ATTACHED_DESC");
                return;
            }

            for (int i = 0; i < MyConnectors.Length; i++)
            {
                // The dependent construction is the first construction on an invalid connector;
                // constructions whose crafting type is CRAFTING_FIRE don't block destruction.
                if (!MyConnectors[i].IsValid && MyConnectors[i].Constructions.Count > 0 && MyConnectors[i].Constructions[0].CraftingType.InteractiveType != InteractiveType.CRAFTING_FIRE)
                {
                    LocalizedNotification.Post(owner, NotificationPriority.Low, 4f, "CONSTRUCTING_NTF_CANT_DESTROY_ANOTHER_DEPENDS_DESC");
                    return;
                }
            }

            base.Damage(damage, damager);
        }

        /// <summary>
        /// Stores fuel, the burning state and the current game time under TimeLeft, which Load uses
        /// to compute the hours passed. Cookables are saved by food reference id, and the attached
        /// food is saved with its chef ID.
        /// </summary>
        public override JObject Save()
        {
            JObject data = base.Save();
            data.AddField("FuelHours", JSerializer.Serialize(_fuelHours));
            data.AddField("IsBurning", JSerializer.Serialize(_isBurning));
            data.AddField("TimeLeft", JSerializer.Serialize(GameTime.Now));

            if (_cookables.Count > 0)
            {
                JObject cookables = new JObject();
                for (int i = 0; i < _cookables.Count; i++)
                {
                    cookables.Add(_cookables[i].Food.ReferenceId.ToString());
                }
                data.AddField("Cookables", cookables);
            }

            if(Food != null)
            {
                data.AddField("PlayerChefID", Food.Cooking.PlayerChefID);
                data.AddField("Food", Food.ReferenceId.ToString());
            }

            return data;
        }
        /// <summary>
        /// Restores fuel and the burning state. A burning fire replays the hours passed since the
        /// saved time once loading finishes, then either goes out or restarts Burn. Attached food
        /// is re-attached during deferred loading by reference id, keeping the saved chef ID, or -1
        /// when none was saved.
        /// </summary>
        public override void Load(JObject data)
        {
            base.Load(data);
            JObject fuel = data.GetField("FuelHours");
            _fuelHours = fuel.GetValue<float>();

            JObject burning = data.GetField("IsBurning");
            _isBurning = burning.GetValue<bool>();
            if (_isBurning)
            {
                DateTime timeleft = JSerializer.Deserialize<DateTime>(data.GetField("TimeLeft"));
                float hoursEllapsed = GameTime.GetHoursSince(timeleft);
                // Runs after loading. _isBurning is already true here, so Extinguish takes effect
                // and Burn relights the visuals.
                LevelLoader.CurrentLoader.PostLoading.Add(delegate
                {
                    BurnManual(hoursEllapsed);
                    
                    if (_fuelHours <= 0)
                    {
                        Extinguish();
                        RepositionSticks();
                    }
                    else if (_fuelHours > 0)
                    {
                        StartCoroutine(Burn());
                    }
                });
            }

            JObject foodReferenceData = data.GetField("Food");
            if (foodReferenceData != null)
            {
                JObject playerChef = data.GetField("PlayerChefID");
                int cookerID = -1;
                if(playerChef != null)
                 cookerID = playerChef.GetValue<int>();
                LevelLoader.CurrentLoader.DeferredLoading.Add(delegate
                {
                    MiniGuid food = foodReferenceData.GetValue<string>().ToMiniGuid();
                    Food = MultiplayerMng.FindObject<InteractiveObject_FOOD>(food, false);

                    if (Food != null)
                    {
                        Attach(Food, cookerID);
                    }
                    else
                    {
                        Debug.LogError("Constructing_Campfire::Load:: Error finding food.");
                    }

                    IgnoreCookableCollisionsWhileLoading = true;
                });
            }
            // Subscribes to hour changes here because Start skips Initialize while loading.
            Initialize();
            RepositionSticks();
        }
    }
}
