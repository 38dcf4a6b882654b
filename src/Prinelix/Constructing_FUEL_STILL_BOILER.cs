/*
 * Removes mash from a boiler while the campfire in the same structure burns: placing the boiler
 * finds that campfire and subscribes to its start, stop and burned events. Those events start and
 * stop a timer coroutine that removes one unit of mash every two game hours, and the burned event
 * removes a whole batch for a span of elapsed hours. Players add mash one potato at a time, up to
 * four units. Each removal goes through ReplicatedBoil, which posts a ReplicateBoil message to
 * peers in multiplayer and then applies it locally. Only the master runs the timer. Save stores
 * the mash, the fire's reference id and the collector's state, and Load links the fire again from
 * the loader's DeferredLoading list.
 */
using System.Collections.Generic;
using Renmelia;
using Prinelix.Serialization;
using Prinelix.Serialization.Json;
using Prinelix.Utilities;
using MEC;
using UnityEngine;
using UnityEngine.Events;
using IconType = global::IconType;
using InteractiveType = Prinelix.InteractiveType;
using LevelLoader = global::LevelLoader;
using MultiplayerMessage = Renmelia.MultiplayerMessage;
using GameTime = Prinelix.GameTime;

namespace Prinelix
{
    public class Constructing_FUEL_STILL_BOILER : Crafting.Constructing, IInteractable, IHasCraftingType, global::IHaveAttribute
    {
        /// <summary>
        /// Fire_Burned also uses this interval to split a span of burned hours into whole removals
        /// and a leftover that carries into the timer.
        /// </summary>
        private const float DECREMENT_INTERVAL_HOURS = 2f; // Decrement every 2 hours
        private const int DECREMENT_UNIT = 1; // Decrement by 1
        /// <summary>
        /// Upper bound of _mash, so GetValue moves in steps of 0.25.
        /// </summary>
        private const int MAX_MASH = 4; // 4 times of refills 
        
        /// <summary>
        /// The collector's state is saved and loaded inside this boiler's record, under the
        /// "Collector" field.
        /// </summary>
        [PREFAB_PROCESSOR_GetComponentInChildren] [SerializeField]
        private Constructing_FUEL_STILL_COLLECTOR _collector;
        
        /// <summary>
        /// Set only by Initialize, so it stays null until Place or the deferred load has run;
        /// Refill and OnDestroy check it for that reason.
        /// </summary>
        private Crafting.Construction_CAMPFIRE _fire;
        
        /// <summary>
        /// StartBoiling and StopBoiling use IsRunning on this handle as the "is boiling" flag, and
        /// it is assigned only on the master.
        /// </summary>
        private CoroutineHandle _boilingSequence;
        /// <summary>
        /// Game hours gathered toward the next removal. It is reset on each removal and on stop,
        /// and Fire_Burned seeds it with its leftover.
        /// </summary>
        private float _boilingTimer;
        
        /// <summary>
        /// Starts at 0, so a new boiler does not boil until a potato has been added.
        /// </summary>
        private int _mash;

        [SerializeField] 
        private ParticleSystem _smokeParticle;

        [HideInInspector] public UnityEvent StartedBoiling;
        [HideInInspector] public UnityEvent StoppedBoiling;
        /// <summary>
        /// Raised with the number of units actually removed, after any stop that the removal
        /// caused.
        /// </summary>
        [HideInInspector] public FloatUnityEvent Boiled;
        [HideInInspector] public UnityEvent Refilled;

        public global::IconType Type => global::IconType.Fuel;
        public float GetValue()
        {
            return _mash / (float)MAX_MASH;
        }
        
        public bool CanInteract { get; set; } = true;
        /// <summary>
        /// Gives the add-mash prompt key only for a potato and only while the boiler is below
        /// MAX_MASH. Any other object, including a null one, gets an empty string.
        /// </summary>
        public string GetInteractionDescription(int playerId, IBase obj)
        {
            // Obj is null when prototype 

            if (_mash == MAX_MASH || PrinelixTeam.IsNullOrDestroyed(obj))
            {
                return string.Empty;
            }
            
            if (obj.CraftingType.InteractiveType == InteractiveType.FOOD_POTATO)
            {
                return "ITEM_INTERACTION_DESCRIPTION_ADD_MASH";
            }
            return string.Empty;
        }

        /// <summary>
        /// Runs base placement first, then looks up the campfire. Initialize dereferences the fire
        /// at once, so the structure must hold one.
        /// </summary>
        public override void Place()
        {
            base.Place(); 
            
            var fire = Structure.GetConstruction<Crafting.Construction_CAMPFIRE>();
            Initialize(fire);
        }

        /// <summary>
        /// If the fire is already lit when this subscribes, boiling starts here instead of waiting
        /// for the next FireStarted.
        /// </summary>
        private void Initialize(Crafting.Construction_CAMPFIRE fire)
        {
            _fire = fire;
            _fire.FireStarted += Fire_Started;
            _fire.FireStopped += Fire_Stopped;
            _fire.FireBurned += Fire_Burned;

            if (_fire.IsBurning)
            {
                Fire_Started();
            }
        }
        
        /// <summary>
        /// Unsubscribing stops the campfire from calling back into this destroyed boiler. The
        /// events are emptied and nulled, which the ?.Invoke calls elsewhere tolerate.
        /// </summary>
        private void OnDestroy()
        {
            Timing.KillCoroutines(_boilingSequence);
			
            StartedBoiling.RemoveAllListeners();
            StoppedBoiling.RemoveAllListeners();
            Boiled.RemoveAllListeners();
            Refilled.RemoveAllListeners();
            
            StartedBoiling = null;
            StoppedBoiling = null; 
            Boiled = null;
            Refilled = null;
            
            
            if(_fire != null)
            {
                _fire.FireStarted -= Fire_Started;
                _fire.FireStopped -= Fire_Stopped;
                _fire.FireBurned -= Fire_Burned;
            }
        }

        private void Fire_Started() => StartBoiling();

        private void Fire_Stopped() => StopBoiling();
        
        /// <summary>
        /// Example: 5 burned hours gives 2.5, so 2 units are removed and 0.5 × 2 = 1 hour is put
        /// into the timer. When the mash runs out, the timer is not seeded.
        /// </summary>
        private void Fire_Burned(float hours)
        {
            var totalDecrement = hours / DECREMENT_INTERVAL_HOURS;
			
            var numberOfDecrements = Mathf.FloorToInt(totalDecrement);
            ReplicatedBoil(numberOfDecrements);

            if(_mash > 0)
            {
                var leftOver = totalDecrement - numberOfDecrements;	
                _boilingTimer = leftOver * DECREMENT_INTERVAL_HOURS;
            }
        }

        /// <summary>
        /// Returns early when there is no mash or the timer already runs. The smoke and
        /// StartedBoiling happen on every machine, but only the master starts the coroutine.
        /// </summary>
        private void StartBoiling()
        {
            if (_mash == 0 || _boilingSequence.IsRunning)
            {
                return;
            }

            if (_smokeParticle != null)
            {
                _smokeParticle.Play();
            }

            if(Game.Mode.IsMaster())
                _boilingSequence = Timing.RunCoroutine(Boil_Sequence());
            StartedBoiling?.Invoke();
        }
        
        private void StopBoiling()
        {
            if (!_boilingSequence.IsRunning)
            {
                return;
            }
            
            if (_smokeParticle != null)
            {
                _smokeParticle.Stop();
            }
            
            if(Game.Mode.IsMaster())
                Timing.KillCoroutines(_boilingSequence);

            StoppedBoiling?.Invoke();
			// Clearing the timer makes the next start count a full two-hour interval.
			_boilingTimer = 0f;
        }

        /// <summary>
        /// MEC coroutine: yield return 0f resumes it on the next frame. Each frame adds the frame's
        /// game hours, and past two hours it replicates one removal and resets to 0, dropping any
        /// overshoot.
        /// </summary>
        private IEnumerator<float> Boil_Sequence()
        {
            while (true)
            {
                _boilingTimer += GameTime.DeltaTimeHour;
				if (_boilingTimer > DECREMENT_INTERVAL_HOURS)
				{
					_boilingTimer = 0f;
                    ReplicatedBoil(DECREMENT_UNIT);
				} 

                yield return 0f;
			}
        }

        /// <summary>
        /// Removes no more than the mash held; for example, 3 units requested with 1 held removes
        /// 1. Empty mash or zero units changes nothing and raises no event. Reaching zero stops
        /// boiling before Boiled fires.
        /// </summary>
        private void Boil(int units)
        {
            var toBoil = Mathf.Min(_mash, units);
            
            if (toBoil > 0)
            {
                _mash -= toBoil;
				_mash = Mathf.Clamp(_mash,0,MAX_MASH);
                
                if (_mash == 0)
                {
                    StopBoiling();
                }

                Boiled?.Invoke(toBoil);
            }
        }
        
        /// <summary>
        /// StartBoiling refuses to run with zero mash, so after adding a unit the boiler checks the
        /// fire again to resume boiling.
        /// </summary>
        private void Refill()
        {
            if (_mash == MAX_MASH)
            {
                return;
            }
            _mash += 1;
            
            _mash = Mathf.Clamp(_mash,0,MAX_MASH);
            
            Refilled?.Invoke();
            if (_fire != null && _fire.IsBurning)
            {
                Fire_Started();
            }
        }

        public bool Interact(Prinelix.IPlayer player)
        {
            return false;
        }
        
        /// <summary>
        /// A potato is taken from the player's hand and destroyed before the refill. A full boiler
        /// and non-potato objects return false, the latter through Interact.
        /// </summary>
        public bool InteractWithObject(Prinelix.IPlayer player, IBase obj)
        {
            if (_mash == MAX_MASH)
            {
                return false;
            }
            
            if (obj.CraftingType.InteractiveType == InteractiveType.FOOD_POTATO)
            {
                player.Holder.ReleaseAndDestroyCurrent();
                Refill();
                return true;
            }
            
            return Interact(player);
        }
        
        /// <summary>
        /// Carries the boiler and the unit count to peers.
        /// </summary>
        public class ReplicateBoil : MultiplayerMessage
        {
            [Replicate] public global::SaveablePrefab FuelBoiler;
            [Replicate] public int Units;

            public override void OnPeer()
            {
                // Calls Boil directly rather than ReplicatedBoil, so a peer applies the change
                // without posting the message again.
                FuelBoiler?.GetComponent<Constructing_FUEL_STILL_BOILER>().Boil(Units);
            }
        }
        
        /// <summary>
        /// The message is posted first and the local Boil follows, so the sender's state changes on
        /// every path.
        /// </summary>
        public void ReplicatedBoil(int units)
        {
            if (Game.Mode.IsMultiplayer())
            {
                new ReplicateBoil()
                {
                    FuelBoiler = gameObject.GetComponent<global::SaveablePrefab>(), 
                    Units = units, 
                }.Post();
            }
            
            Boil(units);
        }
        
        public override JObject Save()
        {
            // The base record comes first, and the mash count, fire reference and collector data
            // are added to it as fields.
            var obj = base.Save();
            obj.AddField("Mash", _mash);
            // The fire, when present, is stored by reference id so Load can find it again.
            if (_fire != null)
            {
                obj.AddField("Fire",_fire.ReferenceId.ToString());
            }

            var collectorData = SavingUtilities.Save(_collector);
            if (collectorData != null)
            {
                obj.AddField("Collector", collectorData);
            }
            
            return obj;
        }
        
        /// <summary>
        /// Mash is read without a presence check, while Collector and Fire are optional.
        /// </summary>
        public override void Load(JObject data)
        {
            base.Load(data);
            var mash = data.GetField("Mash").GetValue<int>();
            
            _mash = mash;
            
            var collectorData = data.GetField("Collector");
            if (collectorData != null)
            {
                SavingUtilities.Load(_collector, collectorData);
            }
            
            var fireField = data.GetField("Fire");
            if (fireField == null)
            {
                return;
            }
            // The fire is found later, by this id under the structure's transform, when the loader
            // processes DeferredLoading. If it is found, Initialize subscribes and may start
            // boiling at once; if not, an error is logged and the boiler stays unlinked.
            var fireReferenceState = fireField.GetValue<string>().ToMiniGuid();
            
            global::LevelLoader.CurrentLoader.DeferredLoading.Add(() =>
            {
                var fire = ZoneUtilities.FindObject<Crafting.Construction_CAMPFIRE>(Structure.transform, fireReferenceState, false);
                if (fire!= null)
                {
                    Initialize(fire);
                }
                else
                {
                    Debug.LogError($"{GetType().Name}::Load:: Error finding fire.");
                }
            });
        }
    }
}
