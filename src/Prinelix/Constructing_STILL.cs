/*
 * Runs a water still that uses up fibre (leaves or palm fronds, up to four) through a timer
 * coroutine that ticks once per game hour, raising Collected for what each tick produces. While it
 * rains, a tick raises Collected with 1 and uses no fibre, and no tick does anything while the
 * collector is full. Weather events from AtmosphereStorm start collecting when humidity is 100 and
 * clear the rain flag when the weather stops. On load, the hours passed since the saved game time
 * are applied in one catch-up step. Scene proxies are switched on and off to show the fibre left.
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
    public class Constructing_STILL : Crafting.Constructing, IInteractable, IHasCraftingType, global::IHaveAttribute
    {
        /// <summary>
        /// Still_Collected also uses this interval to turn hours passed during load into whole
        /// units and a leftover.
        /// </summary>
        private const float DECREMENT_INTERVAL_HOURS = 1f; // Decrement every 1 hour
        private const int DECREMENT_UNIT = 1; // Decrement by 1
        /// <summary>
        /// Also the number of _fibreProxies that Reposition_Fibres visits, so that array needs at
        /// least four entries.
        /// </summary>
        private const int MAX_FIBRE = 4; // 4 times of refills 
        
        [PREFAB_PROCESSOR_GetComponentInChildren] [SerializeField]
        private Constructing_STILL_COLLECTOR _collector;
        
        private CoroutineHandle _collectingSequence;
        private float _collectingTimer;

        /// <summary>
        /// Starts at 1, so a newly placed still begins collecting.
        /// </summary>
        private int _fibre = 1;
        /// <summary>
        /// Set only by weather at 100 humidity. It lets StartCollecting run without fibre and makes
        /// each tick collect without using fibre.
        /// </summary>
        private bool _isRaining;
        [SerializeField] 
        private ParticleSystem _splashParticle;
        
        /// <summary>
        /// Proxy i is active while i is below _fibre.
        /// </summary>
        [SerializeField]
        private GameObject[] _fibreProxies;

        [HideInInspector] public UnityEvent StartedCollecting;
        [HideInInspector] public UnityEvent StoppedCollecting;
        [HideInInspector] public FloatUnityEvent Collected;
        [HideInInspector] public UnityEvent Refilled;

        public global::IconType Type => global::IconType.Fuel;
        public float GetValue()
        {
            return _fibre / (float)MAX_FIBRE;
        }
        
        public bool CanInteract { get; set; } = true;
        public string GetInteractionDescription(int playerId, IBase obj)
        {
            // Obj is null when prototype 

            if (_fibre == MAX_FIBRE || PrinelixTeam.IsNullOrDestroyed(obj))
            {
                return string.Empty;
            }
            
            if (IsRefillable(obj))
            {
                return "ITEM_INTERACTION_DESCRIPTION_ADD_FIBRE";
            }
            
            return string.Empty;
        }

        /// <summary>
        /// Starts collecting only when fibre remains, then matches the proxies to the loaded or
        /// initial fibre.
        /// </summary>
        public override void Place()
        {
            base.Place();

            if (_fibre > 0)
            {
                StartCollecting();
            }
            
            Reposition_Fibres();
        }
        
        /// <summary>
        /// If a weather event is already running when this subscribes, it is handled at once so
        /// earlier rain is not missed.
        /// </summary>
        protected override void Start() 
        {
            base.Start();
            
            if (AtmosphereStorm.Instance != null)
            {
                AtmosphereStorm.Instance.WeatherStarted += AtmosphereStorm_WeatherStarted;
                AtmosphereStorm.Instance.WeatherStopped += AtmosphereStorm_WeatherStopped;
                
                if (AtmosphereStorm.Instance.CurrentWeatherEvent != null)
                {
                    AtmosphereStorm_WeatherStarted(AtmosphereStorm.Instance.CurrentWeatherEvent);
                }
            }
        }

        /// <summary>
        /// Besides clearing its own events, this unsubscribes from the storm singleton so weather
        /// changes do not reach the destroyed still.
        /// </summary>
        private void OnDestroy()
        {
            Timing.KillCoroutines(_collectingSequence);
			
            StartedCollecting.RemoveAllListeners();
            StoppedCollecting.RemoveAllListeners();
            Collected.RemoveAllListeners();
            Refilled.RemoveAllListeners();
            
            StartedCollecting = null;
            StoppedCollecting = null; 
            Collected = null;
            Refilled = null;
            
            if (AtmosphereStorm.Instance != null)
            {
                AtmosphereStorm.Instance.WeatherStarted -= AtmosphereStorm_WeatherStarted;
                AtmosphereStorm.Instance.WeatherStopped -= AtmosphereStorm_WeatherStopped;
            }
        }

        /// <summary>
        /// Only humidity approximately equal to 100 counts as rain. Other weather leaves _isRaining
        /// as it was.
        /// </summary>
        private void AtmosphereStorm_WeatherStarted(global::WeatherEvent weather)
        {
            if (Mathf.Approximately(weather.Humidity, 100f))
            {
                _isRaining = true;
                StartCollecting();
            }
        }
        
        /// <summary>
        /// Only clears the flag; a running timer keeps ticking, and once fibre is 0 each tick
        /// produces nothing.
        /// </summary>
        private void AtmosphereStorm_WeatherStopped()
        {
            _isRaining = false;
        }
        
        /// <summary>
        /// Runs with fibre or with rain, and never twice. Every call that passes these checks plays
        /// the splash particle and raises StartedCollecting.
        /// </summary>
        private void StartCollecting()
        {
            if (_fibre == 0 && !_isRaining)
            {
                return;
            }

            if (_collectingSequence.IsRunning)
            {
                return;
            }

            if (_splashParticle != null)
            {
                _splashParticle.Play();
            }
            
            // Unlike the boiler, every machine runs this timer, and each tick boils locally only.
            _collectingSequence = Timing.RunCoroutine(Boil_Sequence());
            StartedCollecting?.Invoke();
        }
        
        private void StopCollecting()
        {
            if (!_collectingSequence.IsRunning)
            {
                return;
            }
            
            if (_splashParticle != null)
            {
                _splashParticle.Stop();
            }
            
            Timing.KillCoroutines(_collectingSequence);

            StoppedCollecting?.Invoke();
			// Clearing the timer makes the next start count a full hour.
			_collectingTimer = 0f;
        }
        
        /// <summary>
        /// MEC coroutine that runs once per frame. Each frame adds the frame's game hours, and past
        /// one hour it calls Boil with one unit and resets to 0.
        /// </summary>
        private IEnumerator<float> Boil_Sequence()
        {
            while (true)
            {
                _collectingTimer += GameTime.DeltaTimeHour;
				if (_collectingTimer > DECREMENT_INTERVAL_HOURS)
				{
					_collectingTimer = 0f;
                    Boil(DECREMENT_UNIT);
				} 

                yield return 0f;
			}
        }

        /// <summary>
        /// Checks run in this order: a full collector blocks everything, then rain produces 1
        /// without using fibre. Otherwise it uses up to `units` fibre; for example, 2 requested
        /// with 1 held uses 1, reaches 0, stops the timer and raises Collected with 1.
        /// </summary>
        private void Boil(int units)
        {
            // Don't boil if collector is full 
            if (_collector.Water >= _collector.MaxWater)
            {
                return;
            }

            if (_isRaining)
            {
                Collected?.Invoke(1);
                return;
            }

            var toCollect = Mathf.Min(_fibre, units);
            
            if (toCollect > 0)
            {
                _fibre -= toCollect;
				_fibre = Mathf.Clamp(_fibre,0,MAX_FIBRE);
                
                if (_fibre == 0)
                {
                    StopCollecting();
                }

                Collected?.Invoke(toCollect);
            }
            
            // Runs on the fibre path even when nothing was used; the rain and full-collector paths
            // return before it.
            Reposition_Fibres();

        }
        
        /// <summary>
        /// Adds one fibre up to MAX_FIBRE. StartCollecting does nothing if the timer already runs,
        /// so refilling never starts a second coroutine.
        /// </summary>
        private void Refill()
        {
            if (_fibre == MAX_FIBRE)
            {
                return;
            }
            _fibre +=1;
            
            _fibre = Mathf.Clamp(_fibre,0,MAX_FIBRE);

            
            Refilled?.Invoke();
            StartCollecting();

            Reposition_Fibres();
        }

        public bool Interact(Prinelix.IPlayer player)
        {
            return false;
        }
        
        /// <summary>
        /// Leaves or a palm frond are taken from the player's hand and destroyed before the refill.
        /// A full still and other objects return false.
        /// </summary>
        public bool InteractWithObject(Prinelix.IPlayer player, IBase obj)
        {
            if (_fibre == MAX_FIBRE)
            {
                return false;
            }
            
            if (IsRefillable(obj))
            {
                player.Holder.ReleaseAndDestroyCurrent();
                Refill();
                return true;
            }
            
            return Interact(player);
        }
        
        /// <summary>
        /// Dereferences obj, so callers must check for null first; GetInteractionDescription does
        /// that check.
        /// </summary>
        private bool IsRefillable(IBase obj)
        {
            return obj.CraftingType.InteractiveType == InteractiveType.CRAFTING_LEAVES ||
                   obj.CraftingType.InteractiveType == InteractiveType.CRAFTING_PALM_FROND;
        }
        
        /// <summary>
        /// For example, with fibre 2, proxies 0 and 1 are shown and proxies 2 and 3 are hidden.
        /// </summary>
        private void Reposition_Fibres()
        {
            for (var i = 0; i < MAX_FIBRE; i++)
            {
                bool isActive = false;
                if (i < _fibre)
                {
                    isActive = true;
                }
                
                _fibreProxies[i].SetActive(isActive);

            }
        }
        
        /// <summary>
        /// Example: 2.5 hours gives one ReplicatedBoil call with 2 units, which still uses at most
        /// the fibre held, or produces 1 if raining, and nothing if the collector is full. While
        /// fibre remains, the 0.5-hour leftover seeds the timer and collecting restarts.
        /// </summary>
        private void Still_Collected(float hours)
        {
            var totalDecrement = hours / DECREMENT_INTERVAL_HOURS;
			
            var numberOfDecrements = Mathf.FloorToInt(totalDecrement);
            ReplicatedBoil(numberOfDecrements);

            if(_fibre > 0)
            {
                var leftOver = totalDecrement - numberOfDecrements;	
                _collectingTimer = leftOver * DECREMENT_INTERVAL_HOURS;
                StartCollecting();
            }
            
        }

        /// <summary>
        /// Carries the still and the unit count to peers.
        /// </summary>
        public class ReplicateBoil : MultiplayerMessage
        {
            [Replicate] public global::SaveablePrefab WaterStill;
            [Replicate] public int Units;

            public override void OnPeer()
            {
                // Calls Boil directly, so a peer applies the change without posting the message
                // again.
                WaterStill?.GetComponent<Constructing_STILL>().Boil(Units);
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
                    WaterStill = gameObject.GetComponent<global::SaveablePrefab>(), 
                    Units = units, 
                }.Post();
            }
            
            Boil(units);
        }
        
        public override JObject Save()
        {
            var obj = base.Save();
            // Fibre is written as a float and read back as an int in Load.
            obj.AddField("Fibre", (float) _fibre);
            // TimeLeft holds the game time at saving, not a remaining duration; Load measures the
            // hours since it.
            obj.AddField("TimeLeft", JSerializer.Serialize(GameTime.Now));
            
            var collectorData = SavingUtilities.Save(_collector);
            if (collectorData != null)
            {
                obj.AddField("Collector", collectorData);
            }

            return obj;
        }
        
        public override void Load(JObject data)
        {
            base.Load(data);
            // Fibre is optional; without it, the starting value of 1 remains.
            var fibreState = data.GetField("Fibre");
            if (fibreState != null)
            {
                _fibre = fibreState.GetValue<int>();
            }
            
            var collectorData = data.GetField("Collector");
            if (collectorData != null)
            {
                SavingUtilities.Load(_collector, collectorData);
            }
            
            // The catch-up runs from the loader's PostLoading list, so the still's state is
            // already restored when it runs. A record without TimeLeft gets no catch-up.
            global::LevelLoader.CurrentLoader.PostLoading.Add(() =>
            {
                var timerData = data.GetField("TimeLeft");   
                
                if (timerData != null)
                {
                    var time = GameTime.GetHoursSince(JSerializer.Deserialize<System.DateTime>(timerData));
                    Still_Collected(time);
                }
            });

        }
    }
}
