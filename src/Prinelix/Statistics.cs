/*
 * Tracks one player's survival vitals (health, calories, fluids, sleep, fibres, fats, proteins,
 * oxygen and stamina) and the set of timed status effects that push them up or down. Initialize
 * must run before anything advances: it sets the difficulty-based drain rates and hooks the hourly
 * clock, the event manager and a once-per-second food timer, while SetPlayer supplies the player,
 * controller and speech that the per-step code reads. Each FixedUpdate applies active effects,
 * then runs hunger, thirst, oxygen, health, sleep and stamina in that order and raises events for
 * the UI. Knockout, effect application and damage can be mirrored to peers through small
 * multiplayer messages. Save and Load write and read the vitals plus both effect collections as
 * JSON.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Prinelix.Events;
using Prinelix.Obfuscated.Users;
using Prinelix.Serialization;
using Prinelix.Serialization.Json;
using Prinelix.UI;
using Prinelix.Utilities;

using Renmelia;

using MEC;

using UnityEngine;

namespace Prinelix
{
    /// <summary>
    /// The component reads the player's movement through the injected player rather than through
    /// GetComponent, but the attribute still guarantees a Movement sits on the same object.
    /// </summary>
    [RequireComponent(typeof(Movement))]
    public class Statistics : MonoBehaviour, INeedPlayerComponent, ISaveable,IIdleUntilInitialized
    {
        /// <summary>
        /// Commands sent between peers as a single byte by ReplicatedApply, so the order of members
        /// fixes their wire values.
        /// </summary>
        private enum DebugCommand
        {
            Knockout,
            Bleed,
            Poison,
            Vomit,
        }

        public bool IsInitialized => _initialized;

        private IPlayer _player;
        private bool _initialized;

        /// <summary>
        /// ONE_HEALTH_BAR is also used as the fluid penalty for vomiting or diarrhoea in Eat, where
        /// 700 fluids lose 100 per event.
        /// </summary>
        public const float ONE_HEALTH_BAR = 100;
        public const float HEALTH_POINTS_MAXIMUM = 700f;
        public const float CALORIE_POINTS_MAXIMUM = 700f;
        public const float THIRST_POINTS_MAXIMUM = 700f;
        private const float SLEEP_POINTS_MAXIMUM = 700f;
        private const float NUTRIENT_POINTS_MAXIMUM = 700f;

        /// <summary>
        /// Per-day drain rates that stay zero until SetDifficultyParams fills them from the
        /// maximums and the day counts below.
        /// </summary>
        private float CALORIE_POINTS_PER_DAY;
        private float THIRST_POINTS_PER_DAY;
        private float SLEEP_POINTS_PER_DAY;
        private float NUTRIENT_POINTS_PER_DAY;
        /// <summary>
        /// Normal-mode day counts; with a 700-point maximum, 2 days gives 350 calories per day and
        /// 1 day gives 700 fluids per day.
        /// </summary>
        private const float DAYS_TO_DEPLETE_HUNGER = 2f;
        private const float DAYS_TO_DEPLETE_NUTRIENT = 1f;
        private const float DAYS_TO_DEPLETE_THIRST = 1f;
        private const float DAYS_TO_DEPLETE_SLEEP = 3f;
        /// <summary>
        /// Hard-mode day counts halve each normal one, which doubles the drain: 700 / 0.5 = 1400
        /// fluids per day.
        /// </summary>
        private const float HARD_DAYS_TO_DEPLETE_HUNGER = 1;
        private const float HARD_DAYS_TO_DEPLETE_NUTRIENT = .5f;
        private const float HARD_DAYS_TO_DEPLETE_THIRST = .5f;
        private const float HARD_DAYS_TO_DEPLETE_SLEEP = 1.5f;
        /// <summary>
        /// Fraction of the 700-point maximum removed from calories and fluids for each slept hour
        /// in SleepForHours: 0.024 × 700 = 16.8 points per hour.
        /// </summary>
        private const float DAY_TO_SLEEP_CALORIE_RATIO = 0.024f;

        public bool DisplayGUI = false;

        /// <summary>
        /// Every vital starts full at its 700-point maximum, so the Percent properties below return
        /// values from 0 to 1 and begin at 1.
        /// </summary>
        private float _health = 700f;
        public float HealthPercent
        {
            get => _health / HEALTH_POINTS_MAXIMUM;
        }

        private float _calories = 700f;
        public float CaloriesPercent
        {
            get => _calories / CALORIE_POINTS_MAXIMUM;
        }

        private float _fluids = 700f;
        private float _sleep = 700f;

        private float _fibres = 700f;
        public float FibresPercent
        {
            get => _fibres / NUTRIENT_POINTS_MAXIMUM;
        }

        private float _fats = 700f;
        public float FatsPercent
        {
            get => _fats / NUTRIENT_POINTS_MAXIMUM;
        }

        private float _proteins = 700f;
        public float ProteinsPercent
        {
            get => _proteins / NUTRIENT_POINTS_MAXIMUM;
        }

        public float FluidsPercent
        {
            get => _fluids / THIRST_POINTS_MAXIMUM;
        }

        /// <summary>
        /// Base stamina ceiling; the effective ceiling is this times the player's
        /// PhysicalMultiplier, so 100 with a multiplier of 1.2 becomes 120.
        /// </summary>
        private float _stamina = 100f;
        private float _maxStamina = 100f;
        private CharacterController _controller;
        private IPlayerSpeech _speech;

        /// <summary>
        /// Set when stamina hits exactly zero and cleared only once stamina refills to within 0.01
        /// of its effective maximum, so a short rest does not clear it.
        /// </summary>
        private bool _outOfBreath;
        public bool OutOfBreath
        {
            get => _outOfBreath;
        }

        /// <summary>
        /// Written by both the hunger and the thirst updates each step, so between steps it holds
        /// the thirst rate.
        /// </summary>
        private float _calorieBurnFactor;
        private bool _extremeCalorieBurn;

        private float _nutrientBurnFactor;

        public float SleepPercent
        {
            get => _sleep / THIRST_POINTS_MAXIMUM;
        }

        private float _drownTimer;
        public bool CanEat { get; set; } = true;

        public float DrowningTimer
        {
            get => _drownTimer;
        }

        /// <summary>
        /// Seconds of real time the player can spend with zero oxygen before UpdateOxygen knocks
        /// them out.
        /// </summary>
        private float _drownTime = 15f;

        /// <summary>
        /// Oxygen is refilled at _oxygenRegainSpeed (40 per second) and drained at
        /// _oxygenDrainSpeed (3.5 per second), so a full tank of 100 lasts about 28.6 seconds
        /// underwater.
        /// </summary>
        private float _oxygen = 100f;
        public float Oxygen
        {
            get => _oxygen;
        }

        private float _maxOxygen = 100f;
        /// <summary>
        /// Effective oxygen ceiling; UpdateOxygen and AddOxygen clamp against the same product, so
        /// a PhysicalMultiplier of 1.5 lets oxygen reach 150.
        /// </summary>
        public float MaxOxygen
        {
            get
            {
                return _maxOxygen * _player.PlayerSkills.PhysicalMultiplier;
            }
        }

        private float _underWaterTime;
        private bool _inWater;
        private float _velocity;
        private float _oxygenRegainSpeed = 40;
        private float _oxygenDrainSpeed = 3.5f;

        private float _lastCough;
        private float _coughTimer;

        private bool _knockedOut = false;
        public bool KnockedOut
        {
            get => _knockedOut;
            set => _knockedOut = value;
        }

        private bool _invincible;
        /// <summary>
        /// Reads true whenever a level is loading or a server join is under way, even if the stored
        /// flag is false, so damage, knockouts and unforced effects are all blocked during those
        /// phases.
        /// </summary>
        public bool Invincible
        {
            get => _invincible || LevelLoader.IsLoading() || LevelLoader.IsServerJoinInProgress;
            set => _invincible = value;
        }

        public float bodyTemperature = 98.0f;
        public float environmentTemperature = 75.0f;
        public bool IsReviving { get; set; }

        /// <summary>
        /// Scene-assigned effect components, looked up by exact type in GetPlayerEffect and saved
        /// under their type names.
        /// </summary>
        [SerializeField] private ScenePlayerEffect[] _scenePlayerEffects;

        /// <summary>
        /// The comparer decides which effects count as duplicates, so Add in ApplyStatusEffect can
        /// refuse an effect already present and Remove can take out a different instance that
        /// compares equal.
        /// </summary>
        private HashSet<PlayerEffect> _playerEffects = new HashSet<PlayerEffect>(new PlayerEffectComparer());
        /// <summary>
        /// Matches on the exact runtime type, so a subclass of TEffect is not returned; yields null
        /// when no scene effect has that type.
        /// </summary>
        public TEffect GetPlayerEffect<TEffect>() where TEffect : class, IPlayerEffect
        {
            return _scenePlayerEffects.FirstOrDefault(effect => effect.GetType() == typeof(TEffect)) as TEffect;
        }
        public IEnumerable<PlayerEffect> PlayerEffects
        {
            get => _playerEffects;
        }

        public event Action<PlayerEffect> PlayerEffectApplied;

        protected virtual void OnPlayerEffectApplied(PlayerEffect effect)
        {
            PlayerEffectApplied?.Invoke(effect);
        }
        public event Action<PlayerEffect> PlayerEffectRemoved;
        protected virtual void OnPlayerEffectRemoved(PlayerEffect effect)
        {
            PlayerEffectRemoved?.Invoke(effect);
        }
        public event Action<IndicatorDataBase> DirectionalDamage;
        protected virtual void OnDirectionalDamage(IndicatorDataBase data)
        {
            DirectionalDamage?.Invoke(data);
        }
        public event Action Damaged;
        protected virtual void OnDamaged()
        {
            Damaged?.Invoke();
        }
        public event Action Poisoned;
        protected virtual void OnPoisoned()
        {
            Poisoned?.Invoke();
        }
        public event Action<float> Vomited;
        protected virtual void OnVomited(float vomitTime)
        {
            Vomited?.Invoke(vomitTime);
        }
        public event Action<float> Pooped;
        protected virtual void OnPooped(float poopTime)
        {
            Pooped?.Invoke(poopTime);
        }
        public event Action Dived;
        protected virtual void OnDived()
        {
            Dived?.Invoke();
        }
        public event Action<float> Resurfaced;
        protected virtual void OnResurfaced(float underwaterTime)
        {
            Resurfaced?.Invoke(underwaterTime);
        }

        public event Action<float> StaminaUpdated;
        protected virtual void OnStaminaUpdated(float stamina)
        {
            StaminaUpdated?.Invoke(stamina);
        }
        public event Action<float> DrowningUpdated;

        protected virtual void OnDrowningUpdated(float value)
        {
            DrowningUpdated?.Invoke(value);
        }

        public event Action DrowningRestored;
        protected virtual void OnDrowningRestored()
        {
            DrowningRestored?.Invoke();
        }

        public event Action<float> OxygenUpdated;
        protected virtual void OnOxygenUpdated(float value)
        {
            OxygenUpdated?.Invoke(value);
        }

        public event Action OxygenRestored;
        protected virtual void OnOxygenRestored()
        {
            OxygenRestored?.Invoke();
        }

        public event Action<InteractiveType, MeatProvenance> Ate;
        public event Action<InteractiveType, MeatProvenance> Drank;

        #region FoodTracking

        /// <summary>
        /// Per-food counters that CheckDiarrhoea increments and UpdateFoods_InvokeRepeating resets
        /// once 10 game minutes pass after the last meal.
        /// </summary>
        private class FoodRecord
        {
            public int AmountEaten = 0;
            public int AmountSick = 0;
            public DateTime LastTimeEaten;
        }

        /// <summary>
        /// Only these three food types are tracked; each causes diarrhoea from the third helping
        /// eaten within the reset window, and any other type never does.
        /// </summary>
        private readonly Dictionary<InteractiveType, FoodRecord> _foodRecords = new Dictionary<InteractiveType, FoodRecord>()
        {
            {InteractiveType.FOOD_COCONUT_DRINKABLE, new FoodRecord{AmountSick = 3}},
            {InteractiveType.FOOD_COCONUT_HALF, new FoodRecord{AmountSick = 3}},
            {InteractiveType.FOOD_POTATO, new FoodRecord{AmountSick=3}}
        };
        #endregion

        #region INeedPlayerComponent

        IPlayer INeedPlayerComponent.Player => _player;

        #endregion

        #region Initialization/Destruction
        /// <summary>
        /// A second call returns at once, so listeners and the repeating food timer are registered
        /// only once per instance.
        /// </summary>
        public void Initialize()
        {
            if (_initialized)
            {
                return;
            }
            _initialized = true;
            Singleton<GameTime>.Instance.HourChanged += GameTime_HourChanged;

            EventManager.AddListener<FreezePlayerEffectsEvent>(EventManager_FreezePlayerEffects);
            EventManager.AddListener<DifficultyChangedEvent>(EventManager_DifficultyChangedEvent);

            SetDifficultyParams();

            // Starts the food-record reset immediately and repeats it every second of scaled time
            // for as long as this component is active.
            InvokeRepeating(nameof(UpdateFoods_InvokeRepeating), 0, 1f);
        }

        /// <summary>
        /// Falls back to a shared null speech object when the player has none, so ApplyStatusEffect
        /// can call Play without null checks.
        /// </summary>
        public void SetPlayer(IPlayer player)
        {
            _player = player;
            _controller = _player.Movement.CharacterController;
            _speech = (IPlayerSpeech)_player.PlayerSpeech ?? NullObject<NullPlayerSpeech>.Instance;
            ClampClientVitals();
        }

        /// <summary>
        /// In multiplayer, for the player whose Id is 1, raises health, calories and fluids to at
        /// least 15% of their maximum, which is 0.15 × 700 = 105 points; higher values are left
        /// alone.
        /// </summary>
        private void ClampClientVitals()
        {
            if (Game.Mode.IsMultiplayer() && _player.IsValid() && _player.Id == 1)
            {
                const float Min = .15f;
                if (_health < HEALTH_POINTS_MAXIMUM * Min) _health = HEALTH_POINTS_MAXIMUM * Min;
                if (_calories < CALORIE_POINTS_MAXIMUM * Min) _calories = CALORIE_POINTS_MAXIMUM * Min;
                if (_fluids < THIRST_POINTS_MAXIMUM * Min) _fluids = THIRST_POINTS_MAXIMUM * Min;
            }
        }

        /// <summary>
        /// Recomputes the drain rates and the creative-mode invincibility from the server
        /// difficulty; runs at initialization and again on every difficulty change.
        /// </summary>
        private void SetDifficultyParams()
        {
            var hardMode = PlayerUtilities.GetServerGameDifficulty() == EGameDifficultyMode.Hard;

            CALORIE_POINTS_PER_DAY = CALORIE_POINTS_MAXIMUM / (hardMode ? HARD_DAYS_TO_DEPLETE_HUNGER : DAYS_TO_DEPLETE_HUNGER);
            NUTRIENT_POINTS_PER_DAY = NUTRIENT_POINTS_MAXIMUM / (hardMode ? HARD_DAYS_TO_DEPLETE_NUTRIENT : DAYS_TO_DEPLETE_NUTRIENT);
            THIRST_POINTS_PER_DAY = THIRST_POINTS_MAXIMUM / (hardMode ? HARD_DAYS_TO_DEPLETE_THIRST : DAYS_TO_DEPLETE_THIRST);
            SLEEP_POINTS_PER_DAY = SLEEP_POINTS_MAXIMUM / (hardMode ? HARD_DAYS_TO_DEPLETE_SLEEP : DAYS_TO_DEPLETE_SLEEP);

            // Overwrites any invincibility set earlier through the Invincible setter: any mode
            // other than Creative turns it off.
            Invincible = PlayerUtilities.GetServerGameDifficulty() == EGameDifficultyMode.Creative;

            StatusEffect.CreateEffects();
        }

        private void EventManager_FreezePlayerEffects(FreezePlayerEffectsEvent e)
        {
        }

        private void EventManager_DifficultyChangedEvent(DifficultyChangedEvent e)
        {
            SetDifficultyParams();
        }

        /// <summary>
        /// Clears every event's subscribers so listeners cannot keep this destroyed component
        /// reachable, then unhooks the clock and event-manager handlers that Initialize added.
        /// </summary>
        private void OnDestroy()
        {
            PlayerEffectApplied = null;
            PlayerEffectRemoved = null;
            DirectionalDamage = null;
            Damaged = null;
            Poisoned = null;
            Vomited = null;
            Dived = null;
            Resurfaced = null;
            StaminaUpdated = null;
            OxygenUpdated = null;
            DrowningUpdated = null;
            DrowningRestored = null;
            OxygenRestored = null;
            Ate = null;
            Drank = null;
            // The GameTime singleton may already be gone during shutdown, so its presence is
            // checked before unsubscribing.
            if(Singleton<GameTime>.Instance)Singleton<GameTime>.Instance.HourChanged -= GameTime_HourChanged;
            EventManager.RemoveListener<FreezePlayerEffectsEvent>(EventManager_FreezePlayerEffects);
            EventManager.RemoveListener<DifficultyChangedEvent>(EventManager_DifficultyChangedEvent);
        }
        #endregion

        /// <summary>
        /// Runs each physics step once initialized, outside scene loads, while polling is enabled
        /// and time is not paused; sprinting, water and speed are sampled before the invincibility
        /// and knockout checks.
        /// </summary>
        private void FixedUpdate()
        {
            if (!_initialized)
            {
                return;
            }
            if (LevelLoader.IsLoadingScene())
            {
                return;
            }
            if (!_poll || Time.timeScale == 0)
            {
                return;
            }

            // Controller speed is capped at 20 before being stored.
            _velocity = Mathf.Clamp(_controller.velocity.magnitude, 0, 20);
            _inWater = _player.Movement.InWater;
            _extremeCalorieBurn = _player.Movement.sprinting;

            // Invincible players keep sprinting available and skip all effect and vital updates,
            // so their vitals stay frozen.
            if (Invincible)
            {
                _player.Movement.CanSprint = true;
                return;
            }

            if (_knockedOut)
                return;

            var tempPerHour = 0f;
            var healthy = true;
            // Each effect adds its per-hour rates scaled by the game-hour length of this step; any
            // effect that is not positive marks the player unhealthy, which blocks health
            // regeneration.
            foreach (PlayerEffect effect in _playerEffects)
            {
                // A Duration of -1 means the effect never expires; otherwise it lasts that many
                // game hours from StartedTime. Removing one effect ends this step early, so vitals
                // skip this tick and the next expired effect is handled on a later step.
                if (effect.Duration != -1 && GameTime.GetHoursSince(effect.StartedTime) > effect.Duration)
                {
                    RemoveStatusEffect(effect);
                    return;
                }

                _health += effect.HealthPerHour * GameTime.DeltaTimeHour;
                _fluids += effect.FluidsPerHour * GameTime.DeltaTimeHour;
                _calories += effect.CaloriesPerHour * GameTime.DeltaTimeHour;
                tempPerHour += effect.TemperaturePerHour * GameTime.DeltaTimeHour;

                if (!effect.PositiveEffect)
                {
                    healthy = false;
                }

                // Checked after each effect so a damaging effect can trigger a knockout before the
                // remaining effects run.
                if (_health <= 0)
                {
                    ReplicatedKnockout();
                    return;
                }
            }

            // The vitals run in the order UpdateVitals fixes, then the server may refresh its copy
            // of this player.
            UpdateVitals(healthy);
            UpdateServerClientCopy();
        }

        private void UpdateVitals(bool healthy = true)
        {
            UpdatePlayerHunger();
            UpdatePlayerThirst();
            UpdateOxygen();
            UpdatePlayerHealth(healthy);
            UpdatePlayerSleep();
            UpdateStamina();
        }

        /// <summary>
        /// Regeneration is applied only while the player has no negative effects and both calories
        /// and fluids are at least 500 of 700; otherwise it is removed. Health is then clamped to
        /// 0–700.
        /// </summary>
        private void UpdatePlayerHealth(bool healthy)
        {
            if (_health <= 0)
            {
                ReplicatedKnockout();
                return;
            }

            if (healthy && _calories >= 500 && _fluids >= 500)
            {
                ApplyStatusEffect(StatusEffect.HEALTH_REGENERATION);
            }
            else
            {
                RemoveStatusEffect(StatusEffect.HEALTH_REGENERATION);
            }

            _health = Mathf.Clamp(_health, 0, HEALTH_POINTS_MAXIMUM);
        }

        /// <summary>
        /// Sprinting raises the drain by 20%, so in normal mode calories fall at 350 × 1.2 = 420
        /// per game day instead of 350.
        /// </summary>
        private void UpdatePlayerHunger()
        {
            var sprintBonusDrain = _extremeCalorieBurn ? 1.2f : 1;
            _calorieBurnFactor = CALORIE_POINTS_PER_DAY * sprintBonusDrain;
            _nutrientBurnFactor = NUTRIENT_POINTS_PER_DAY * sprintBonusDrain;
            _calories -= _calorieBurnFactor * GameTime.DeltaTimeDay;
            _calories = Mathf.Clamp(_calories, 0, CALORIE_POINTS_MAXIMUM);

            // After the clamp to zero, Approximately detects an empty stomach and applies
            // starvation; any remaining calories remove it.
            if (Mathf.Approximately(_calories, 0))
            {
                ApplyStatusEffect(StatusEffect.STARVATION);
            }
            else
            {
                RemoveStatusEffect(StatusEffect.STARVATION);
            }

            // Malnutrition holds while any one of fibres, fats or proteins is at zero or below.
            if (_fibres > 0 && _fats > 0 && _proteins > 0)
            {
                RemoveStatusEffect(StatusEffect.MALNUTRITION);
            }
            else
            {
                ApplyStatusEffect(StatusEffect.MALNUTRITION);
            }
        }

        /// <summary>
        /// Drains fluids at the thirst rate (20% faster while sprinting), clamps to 0–700 and
        /// toggles dehydration the same way hunger toggles starvation.
        /// </summary>
        private void UpdatePlayerThirst()
        {
            var sprintBonusDrain = _extremeCalorieBurn ? 1.2f : 1;
            _calorieBurnFactor = THIRST_POINTS_PER_DAY * sprintBonusDrain;
            _fluids -= GameTime.DeltaTimeDay * _calorieBurnFactor;
            _fluids = Mathf.Clamp(_fluids, 0, THIRST_POINTS_MAXIMUM);

            if (Mathf.Approximately(_fluids, 0))
            {
                ApplyStatusEffect(StatusEffect.DEHYDRATION);
            }
            else
            {
                RemoveStatusEffect(StatusEffect.DEHYDRATION);
            }
        }

        /// <summary>
        /// Re-enables sprinting on every step.
        /// </summary>
        private void UpdatePlayerSleep()
        {
            _player.Movement.CanSprint = true;
        }

        private void UpdateOxygen()
        {
            // When the camera test reports true, oxygen drains and the dive timer runs; when it
            // reports false or the player is knocked out, oxygen refills and a finished dive is
            // reported.
            var canBreathe = Cameras.IsUnderwater(_player.PlayerCamera.transform);
            if (_knockedOut)
            {
                canBreathe = false;
            }

            // Refill is in real time at 40 per second, so an empty tank of 100 refills in 2.5
            // seconds; a non-zero dive time raises Resurfaced once and is then reset.
            if (!canBreathe)
            {
                if (_oxygen < _maxOxygen * _player.PlayerSkills.PhysicalMultiplier)
                {
                    _oxygen += GameTime.RealDeltaTime * _oxygenRegainSpeed;
                }
                if (_underWaterTime > 0)
                {
                    OnResurfaced(_underWaterTime);
                    _underWaterTime = 0;
                }
            }
            else
            {
                // A dive time of zero marks the first step under water, which raises Dived before
                // the timer starts.
                if (Mathf.Approximately(_underWaterTime, 0))
                {
                    OnDived();
                }

                _underWaterTime += GameTime.RealDeltaTime;
                _oxygenRestored = false;
                if (_oxygen > 0)
                {
                    // Breath boost halves the drain from 3.5 to 1.75 per second, so 100 oxygen
                    // lasts about 57 seconds instead of about 28.6.
                    var oxygenEfficencyBoost = HasStatusEffect(StatusEffect.BOOST_BREATH);
                    _oxygen -= GameTime.RealDeltaTime * (_oxygenDrainSpeed * (oxygenEfficencyBoost ? 0.5f : 1f));
                }
            }

            // With no oxygen the drown timer runs in real time; once it exceeds 15 seconds a
            // knockout follows, and the drowning effect is applied every step until oxygen
            // returns.
            if (_oxygen <= 0)
            {
                _drowningRestored = false;
                _drownTimer += GameTime.RealDeltaTime;

                if (_drownTimer > _drownTime)
                {
                    ReplicatedKnockout();
                }
                ApplyStatusEffect(StatusEffect.DROWNING);
            }
            else
            {
                _drownTimer = 0;
                RemoveStatusEffect(StatusEffect.DROWNING);
            }

            // The clamp keeps the timer at 15 at most, so the next increment past it is what
            // triggers the knockout on a later step.
            _drownTimer = Mathf.Clamp(_drownTimer, 0, _drownTime);

            // While the drown timer is between 0 and 15, its progress is reported as a fraction
            // (7.5 seconds gives 0.5); otherwise DrowningRestored fires once until drowning starts
            // again.
            if (_drownTimer > 0 && !Mathf.Approximately(_drownTimer, _drownTime))
            {
                var value = _drownTimer / (_drownTime);
                OnDrowningUpdated(value);
            }
            else if (!_drowningRestored)
            {
                OnDrowningRestored();
                _drowningRestored = true;
            }

            _oxygen = Mathf.Clamp(_oxygen, 0, _maxOxygen * _player.PlayerSkills.PhysicalMultiplier);
            // Any oxygen level below the ceiling is reported as a fraction each step; reaching the
            // ceiling fires OxygenRestored once, and diving resets that one-shot flag.
            if (_oxygen >= 0 && !Mathf.Approximately(_oxygen, _maxOxygen * _player.PlayerSkills.PhysicalMultiplier))
            {
                var value = _oxygen / (_maxOxygen * _player.PlayerSkills.PhysicalMultiplier);
                OnOxygenUpdated(value);
            }
            else if (!_oxygenRestored)
            {
                OnOxygenRestored();
                _oxygenRestored = true;
            }
        }

        /// <summary>
        /// Stamina falls at 5 per real second while sprinting and rises at 5 otherwise; from empty
        /// to 100 takes 20 seconds, or 40 seconds when a nutrient is depleted and the rate is
        /// halved.
        /// </summary>
        private void UpdateStamina()
        {
            var sign = _extremeCalorieBurn ? -5.0f : 5.0f;

            if (_fibres <= 0 || _fats <= 0 || _proteins <= 0)
            {
                _stamina += sign * 0.5f * GameTime.RealDeltaTime;
            }
            else
            {
                _stamina += sign * GameTime.RealDeltaTime;
            }

            _stamina = Mathf.Clamp(_stamina, 0, _maxStamina * _player.PlayerSkills.PhysicalMultiplier);

            // Exact comparison with zero works because the clamp above pins stamina to 0 when it
            // drains past it.
            if (_stamina == 0)
            {
                _outOfBreath = true;
            }
            else if (_outOfBreath && _stamina >= _maxStamina * _player.PlayerSkills.PhysicalMultiplier - 0.01f)
            {
                _outOfBreath = false;
            }

            float value = _stamina / (_maxStamina * _player.PlayerSkills.PhysicalMultiplier);

            // Raised every step with stamina as a 0–1 fraction of its effective maximum.
            OnStaminaUpdated(value);
        }

        private bool _oxygenRestored;
        private bool _drowningRestored;

        /// <summary>
        /// Skips while loading or joining, then clears the eaten count of any tracked food last
        /// eaten 10 or more game minutes ago, which restarts its diarrhoea count.
        /// </summary>
        private void UpdateFoods_InvokeRepeating()
        {
            if (LevelLoader.IsLoading() || LevelLoader.IsServerJoinInProgress)
            {
                return;
            }

            foreach (var kvp in _foodRecords)
            {
                if (kvp.Value.AmountEaten > 0 && GameTime.GetMinutesSince(kvp.Value.LastTimeEaten) >= 10)
                {
                    Debug.Log("Reset " + kvp.Key);
                    kvp.Value.AmountEaten = 0;
                }
            }
        }

        /// <summary>
        /// Applies illness when the ocean temperature at this object's height is 45 or lower; the
        /// argument is not read, and the hourly handler removes illness again.
        /// </summary>
        private void UpdatePlayerTemperature(float effectTemperature)
        {
            var ocean = Singleton<AtmosphereTemperature>.Instance.GetOceanTemperatureForDepth(this.transform.position.y);
            if (ocean <= 45)
            {
                ApplyStatusEffect(StatusEffect.ILLNESS);
            }
        }

        private float _clientCopyLastUpdateTime;

        #region Imperative Statistics

        /// <summary>
        /// Only the server refreshes the copy for the player whose Id is 1, and at most once every
        /// 30 seconds of unscaled time.
        /// </summary>
        private void UpdateServerClientCopy()
        {
            if (!Game.Mode.IsServer() || _player == null || _player.Id != 1 || Time.unscaledTime <= _clientCopyLastUpdateTime + 30)
            {
                return;
            }

            _clientCopyLastUpdateTime = Time.unscaledTime;
            LevelLoader.Instance?.UpdateServerClientCopy(_player);
        }

        /// <summary>
        /// Caps health at 700 but sets no lower bound, so a negative argument can push health below
        /// zero until the next health update clamps it.
        /// </summary>
        public void AddHealth(float health)
        {
            _health += health;
            _health = Mathf.Min(_health, HEALTH_POINTS_MAXIMUM);
        }

        /// <summary>
        /// Caps oxygen at the effective maximum, the same product that UpdateOxygen clamps against.
        /// </summary>
        public void AddOxygen(float oxygen)
        {
            _oxygen += oxygen;
            _oxygen = Mathf.Min(_oxygen, (_maxOxygen * _player.PlayerSkills.PhysicalMultiplier));
        }

        /// <summary>
        /// Adds a full day's sleep points whatever hours value is passed, while calories and fluids
        /// each lose 16.8 points per hour: 3 hours costs 50.4 of each.
        /// </summary>
        private void SleepForHours(float sleptTime)
        {
            _sleep += SLEEP_POINTS_PER_DAY;
            _sleep = Mathf.Clamp(_sleep, 0, SLEEP_POINTS_MAXIMUM);

            _calories -= DAY_TO_SLEEP_CALORIE_RATIO * CALORIE_POINTS_MAXIMUM * sleptTime;
            _calories = Mathf.Clamp(_calories, 0, CALORIE_POINTS_MAXIMUM);

            _fluids -= DAY_TO_SLEEP_CALORIE_RATIO * THIRST_POINTS_MAXIMUM * sleptTime;
            _fluids = Mathf.Clamp(_fluids, 0, THIRST_POINTS_MAXIMUM);
        }

        /// <summary>
        /// Runs on each game-hour change with the hours reported by the clock, then clears any
        /// illness.
        /// </summary>
        private void GameTime_HourChanged(float hours)
        {
            SleepForHours(hours);
            RemoveStatusEffect(StatusEffect.ILLNESS);
        }
        #endregion

        #region Attacks
        /// <summary>
        /// The directional event is raised before the health change, so the hit indicator still
        /// shows when the damage causes a knockout.
        /// </summary>
        public void ApplyDamage(float damage, Vector3 direction, string attackCause = "")
        {
            if (Invincible) return;

            OnDirectionalDamage(new IndicatorDataBase(direction));
            ApplyDamage(damage, attackCause);
        }

        /// <summary>
        /// A hit that leaves 10 health or less knocks the player out and skips the Damaged event;
        /// with 30 health, 20 damage leaves 10 and triggers the knockout.
        /// </summary>
        public void ApplyDamage(float damage, string attackCause = "")
        {
            if (Invincible) return;

            _health -= damage;

            if (_health <= 10)
            {
                ReplicatedKnockout();
                return;
            }

            OnDamaged();
        }
        #endregion

        /// <summary>
        /// Raises Drank when the fluid gain exceeds the calorie gain and Ate otherwise, before any
        /// sickness is rolled.
        /// </summary>
        public void Eat(InteractiveType type, MeatProvenance provenance, int calorieGain, int fibresGain, int fatGain, int proteinsGain, float fluidGain = 0.0f, float vomitChance = 0.0f, bool canCauseDiarrhoea = false)
        {
            (fluidGain > calorieGain ? Drank : Ate)?.Invoke(type, provenance);

            // Random.Range with two ints returns 0 to 99, so a vomit chance of 0 never triggers,
            // 100 always does, and 25 triggers on a quarter of the rolls.
            var vomit = UnityEngine.Random.Range(0, 100) < vomitChance;
            if (vomit)
            {
                Vomit();
                _fluids -= ONE_HEALTH_BAR; //Take away one health bar
            }

            // CheckDiarrhoea runs only when the food can cause it, and only then does it update
            // that food's eaten count.
            var diarrhoea = canCauseDiarrhoea && CheckDiarrhoea(type);
            if (diarrhoea && _fluids > 0)
            {
                Poop();
                _fluids -= ONE_HEALTH_BAR; //Take away one health bar
            }

            // Vomiting or diarrhoea cancels every gain from this meal.
            if (vomit || diarrhoea)
            {
                return;
            }

            // Calories are scaled by the cooking skill and truncated, so 150 with a multiplier of
            // 1.25 gives 187; nothing is clamped here, and the next hunger and thirst updates
            // bring calories and fluids back within 0–700.
            calorieGain = (int)(calorieGain * _player.PlayerSkills.CookingMultiplier);

            //Give some attributes to player
            _calories += calorieGain;
            _fibres += fibresGain;
            _proteins += proteinsGain;
            _fats += fatGain;

            _fluids += fluidGain;
        }

        /// <summary>
        /// Foods absent from _foodRecords return false without being counted; tracked ones
        /// increment their count and timestamp first, so with a threshold of 3 the first two
        /// helpings return false and the third returns true.
        /// </summary>
        private bool CheckDiarrhoea(InteractiveType type)
        {
            _foodRecords.TryGetValue(type, out var record);

            if (record == null)
            {
                return false;
            }

            record.AmountEaten += 1;
            record.LastTimeEaten = GameTime.Now;

            if (record.AmountEaten < record.AmountSick)
            {
                return false;
            }

            return true;
        }

        private CoroutineHandle _poopSequence;
        /// <summary>
        /// Stops any running sequence before starting a new one, so repeated calls restart rather
        /// than overlap.
        /// </summary>
        private void Poop(float poopTime = 3)
        {
            Timing.KillCoroutines(_poopSequence);
            _poopSequence = Timing.RunCoroutine(Poop_Sequence(poopTime));
        }

        /// <summary>
        /// Blocks eating at once, waits 2 seconds, marks movement busy and raises the events, then
        /// after poopTime applies diarrhoea and releases both locks. IsBusy is a counter, so the
        /// increment and decrement must stay paired.
        /// </summary>
        private IEnumerator<float> Poop_Sequence(float poopTime)
        {
            CanEat = false;
            yield return Timing.WaitForSeconds(2.0f);
            _player.Movement.IsBusy++;
            OnPoisoned();
            OnPooped(poopTime);
            yield return Timing.WaitForSeconds(poopTime);

            ApplyStatusEffect(StatusEffect.DIARRHOEA);

            _player.Movement.IsBusy--;
            CanEat = true;
        }

        private CoroutineHandle _vomitSequence;
        /// <summary>
        /// Restarts the vomit sequence in the same way Poop restarts its own.
        /// </summary>
        private void Vomit(float vomitTime = 3)
        {
            Timing.KillCoroutines(_vomitSequence);
            _vomitSequence = Timing.RunCoroutine(Vomit_Sequence(vomitTime));
        }

        /// <summary>
        /// Same timing as Poop_Sequence, but no status effect is applied at the end.
        /// </summary>
        private IEnumerator<float> Vomit_Sequence(float vomitTime)
        {
            CanEat = false;
            yield return Timing.WaitForSeconds(2.0f);
            _player.Movement.IsBusy++;
            OnPoisoned();
            OnVomited(vomitTime);
            yield return Timing.WaitForSeconds(vomitTime);

            _player.Movement.IsBusy--;
            CanEat = true;
        }

        private bool _poll = true;

        /// <summary>
        /// In multiplayer the knockout is posted to peers before running locally, so each copy of
        /// this player runs its own knockout sequence.
        /// </summary>
        private void ReplicatedKnockout()
        {
            if (Game.Mode.IsMultiplayer())
                new ReplicateKnockOut()
                {
                    Player = this._player,
                }
                .Post();

            Knockout();
        }

        /// <summary>
        /// On receipt, knocks out the receiving peer's copy of the player directly, without posting
        /// again, so the message does not echo back.
        /// </summary>
        private class ReplicateKnockOut : MultiplayerMessage
        {
            [Replicate]
            public IPlayer Player;

            public override void OnPeer()
            {
                Player.Statistics.Knockout();
            }
        }

        /// <summary>
        /// Carries a DebugCommand as a byte; the receiver casts it back and runs Apply locally.
        /// </summary>
        private class ReplicateApply : MultiplayerMessage
        {
            [Replicate]
            public IPlayer Player;

            [Replicate]
            public byte Command;

            public override void OnPeer()
            {
                this.Player.Statistics.Apply((DebugCommand)Command);
            }
        }

        /// <summary>
        /// Replays non-directional damage on the peer through ApplyDamage, which keeps the
        /// invincibility check on the receiving side.
        /// </summary>
        private class ReplicateApplyDamage : MultiplayerMessage
        {
            [Replicate]
            public IPlayer Player;
            [Replicate]
            public float Damage;
            [Replicate]
            public string AttackCause;

            public override void OnPeer()
            {
                Player.Statistics.ApplyDamage(Damage, AttackCause);
            }
        }

        /// <summary>
        /// Replays directional damage on the peer, so the hit indicator is raised there too.
        /// </summary>
        private class ReplicateApplyDamageDir : MultiplayerMessage
        {
            [Replicate]
            public IPlayer Player;
            [Replicate]
            public float Damage;
            [Replicate]
            public Vector3 Direction;
            [Replicate]
            public string AttackCause;
            public override void OnPeer()
            {
                Player.Statistics.ApplyDamage(Damage, Direction, AttackCause);
            }
        }

        private void Knockout()
        {
            Timing.RunCoroutine(Knockout_Sequence());
        }

        /// <summary>
        /// Ignored while invincible or already knocked out, so repeated triggers from drowning or
        /// damage collapse into one knockout.
        /// </summary>
        private IEnumerator<float> Knockout_Sequence()
        {
            if (Invincible || KnockedOut)
            {
                yield break;
            }

            KnockedOut = true;

            _player.Movement.IsBusy++;
            _player.Movement.ResetChecks();
            // Scaling the player to zero hides the body while the ragdoll stands in for it; Revive
            // restores a scale of 1.
            _player.transform.localScale = new Vector3(0, 0, 0);

            // An active placement is cancelled and given 0.2 seconds to finish before the ragdoll
            // is created.
            if (_player.Crafter.IsPlacing)
            {
                _player.Crafter.CancelPlacing();
                yield return Timing.WaitForSeconds(0.2f);
            }

            // Only the owning client creates the ragdoll, at this object's position; the game-over
            // check runs on every copy.
            if (_player.IsOwner)
                _player.Character.CharacterFirstPerson.InstantiatePlayerRagdoll(transform.position);

            PlayerRegistry.CheckAndHandleGameOver();
        }

        public void Die()
        {
        }

        /// <summary>
        /// Starts 4 units above the revive point and casts 10 units down against terrain and
        /// terrain objects. If the hit is no more than 0.2 below the revive height, the player
        /// stands 1 unit above it: a point at y 5 over ground at 5.5 gives y 6.5. Otherwise the
        /// revive point itself is used.
        /// </summary>
        public void Revive(Transform RagdollRevivePos)
        {
            KnockedOut = false;

            var origin = RagdollRevivePos.position + RagdollRevivePos.TransformDirection(Vector3.up) * 4f;
            RaycastHit hit;
            var direction = RagdollRevivePos.TransformDirection(Vector3.down);
            if (Physics.Raycast(origin, direction, out hit, 10, 1 << Layers.TERRAIN | 1 << Layers.TERRAIN_OBJECTS))
            {
                if (hit.point.y + 0.2f >= RagdollRevivePos.position.y)
                    _player.transform.position = new Vector3(RagdollRevivePos.position.x, hit.point.y + 1f, RagdollRevivePos.position.z);
                else
                    _player.transform.position = RagdollRevivePos.position;
            }
            else
            {
                _player.transform.position = RagdollRevivePos.position;
            }

            // Keeps the player's pitch and roll but takes the yaw from the revive transform.
            _player.transform.rotation = Quaternion.Euler(_player.transform.eulerAngles.x, RagdollRevivePos.eulerAngles.y, _player.transform.eulerAngles.z);
            _player.transform.localScale = new Vector3(1, 1, 1);

            _player.Movement.ResetChecks();
            _player.Character.PlayingEventAnimation = false;
            _player.PlayerCamera.CameraMovement.ResetCameraTarget();

            Reset_Vitals();
            _player.Statistics.IsReviving = false;
        }

        /// <summary>
        /// Strips negative effects, then lifts sleep, health, calories and fluids to at least 100
        /// each and refills oxygen to its base value without the skill multiplier; higher values
        /// stay as they were.
        /// </summary>
        private void Reset_Vitals()
        {
            RemoveNegativeStatusEffects();
            var goodState = 100;

            _oxygen = _maxOxygen;

            if (_sleep < goodState)
                _sleep = goodState;

            if (_health < goodState)
                _health = goodState;

            if (_calories < goodState)
                _calories = goodState;

            if (_fluids < goodState)
                _fluids = goodState;

            // Runs one full vitals pass right away so effects and events match the new values
            // before the next physics step.
            UpdateVitals();
        }

        #region Status Effects
        public bool HasStatusEffect(PlayerEffect effect)
        {
            return _playerEffects.Contains(effect);
        }

        /// <summary>
        /// Returns false when invincibility blocks the effect (unless forced) or when an equal
        /// effect is already active; otherwise it stamps the start time, raises the applied event
        /// and, for negative effects, adds one to the player's status-effect stats.
        /// </summary>
        public bool ApplyStatusEffect(PlayerEffect effect, bool force = false)
        {
            if (Invincible && !force)
            {
                return false;
            }

            var applied = _playerEffects.Add(effect);
            if (!applied)
            {
                return false;
            }

            effect.StartedTime = GameTime.Now;
            OnPlayerEffectApplied(effect);
            if (!effect.PositiveEffect)
            {
                EventManager.RaiseEvent(new AddStatsEvent(_player.Id, new Stats
                {
                    StatusEffects = 1,
                }));
            }
            var inWater = _player.Movement.IsUnderwater;
            var gender = _player.Gender;
            // Picks a voice line by effect name; regeneration and names not listed play nothing.
            switch (effect.Name)
            {
                case nameof(StatusEffect.HEALTH_REGENERATION):
                    break;
                case nameof(StatusEffect.SUNBLOCK):
                    _speech.Play("STATUS_SUNBLOCK", gender, inWater);
                    break;
                case nameof(StatusEffect.BOOST_BREATH):
                    _speech.Play("STATUS_BREATH", gender, inWater);
                    break;
                // A new break removes any active splint.
                case nameof(StatusEffect.BROKEN_BONES):
                    RemoveStatusEffect(StatusEffect.SPLINT);
                    _speech.Play("STATUS_BROKEN_BONES", gender, inWater);
                    break;
                case nameof(StatusEffect.POISON):
                    _speech.Play("STATUS_POISON", gender, inWater);
                    OnPoisoned();
                    break;
                case nameof(StatusEffect.ILLNESS):
                    _speech.Play("STATUS_ILLNESS", gender, inWater);
                    break;
                case nameof(StatusEffect.HYPOTHERMIA):
                    _speech.Play("STATUS_HYPOTHERMIA", gender, inWater);
                    break;
                case nameof(StatusEffect.DEHYDRATION):
                    _speech.Play("STATUS_DEHYDRATION", gender, inWater);
                    break;
                case nameof(StatusEffect.STARVING):
                    _speech.Play("STATUS_STARVING", gender, inWater);
                    break;
                case nameof(StatusEffect.BLEEDING):
                    _speech.Play("STATUS_BLEEDING", gender, inWater);
                    break;
                case nameof(StatusEffect.TIRED):
                    _speech.Play("STATUS_TIRED", gender, inWater);
                    break;
                case nameof(StatusEffect.DIARRHOEA):
                    _speech.Play("STATUS_DIARRHOEA", gender, inWater);
                    break;
                case nameof(StatusEffect.MALNUTRITION):
                    _speech.Play("STATUS_MALNUTRITION", gender, inWater);
                    break;
            }
            return applied;
        }

        /// <summary>
        /// Raises the removed event only when the effect was actually present, so removing an
        /// absent effect is silent.
        /// </summary>
        public bool RemoveStatusEffect(PlayerEffect effect)
        {
            var removed = _playerEffects.Remove(effect);
            if (removed)
            {
                OnPlayerEffectRemoved(effect);
            }
            return removed;
        }

        /// <summary>
        /// Iterates over a copied list because RemoveStatusEffect changes the set being filtered.
        /// </summary>
        private void RemoveNegativeStatusEffects()
        {
            foreach (var effect in _playerEffects.Where(effect => !effect.PositiveEffect).ToList())
            {
                RemoveStatusEffect(effect);
            }
        }

        public IList<string> GetStatusEffects()
        {
            return _playerEffects.Select(effect => effect.DisplayName).ToList();
        }

        public IList<string> GetNegativeStatusEffects()
        {
            return _playerEffects.Where(effect => !effect.PositiveEffect).Select(effect => effect.DisplayName).ToList();
        }

        /// <summary>
        /// Prefixes each name with "+ " for positive effects and "- " for negative ones.
        /// </summary>
        public IList<string> GetStatusEffectsWatch()
        {
            return _playerEffects.Select(effect => (effect.PositiveEffect ? "+ " : "- ") + effect.DisplayName).ToList();
        }
        #endregion

        /// <summary>
        /// Executes a command locally only; ReplicatedApply is the path that also posts it to
        /// peers.
        /// </summary>
        private void Apply(DebugCommand command)
        {
            switch (command)
            {
                default:
                    break;
                case DebugCommand.Knockout:
                    Knockout();
                    break;
                case DebugCommand.Bleed:
                    ApplyStatusEffect(StatusEffect.BLEEDING);
                    break;
                case DebugCommand.Poison:
                    ApplyStatusEffect(StatusEffect.POISON);
                    break;
                case DebugCommand.Vomit:
                    Vomit();
                    break;
            }
        }

        private void ReplicatedApply(DebugCommand command)
        {
            if (Game.Mode.IsMultiplayer())
                new ReplicateApply()
                {
                    Player = this._player,
                    Command = (byte)command,
                }
                .Post();

            Apply(command);
        }

        /// <summary>
        /// Posts the directional damage to peers first and then applies it locally; each side runs
        /// its own invincibility check.
        /// </summary>
        public void ReplicatedApplyDamage(float damage, Vector3 direction, string attackCause = "")
        {
            if (Game.Mode.IsMultiplayer())
                new ReplicateApplyDamageDir
                {
                    Player = this._player,
                    Damage = damage,
                    Direction = direction,
                    AttackCause = attackCause,
                }.Post();

            this.ApplyDamage(damage, direction, attackCause);
        }

        /// <summary>
        /// The non-directional variant follows the same post-then-apply order.
        /// </summary>
        public void ReplicatedApplyDamage(float damage, string attackCause = "")
        {
            if (Game.Mode.IsMultiplayer())
                new ReplicateApplyDamage()
                {
                    Player = this._player,
                    Damage = damage,
                    AttackCause = attackCause,
                }.Post();

            this.ApplyDamage(damage, attackCause);
        }

        /// <summary>
        /// Writes six vitals under fixed keys that Load reads back; fibres, fats, proteins and
        /// stamina are not part of the save.
        /// </summary>
        public JObject Save()
        {
            var json = new JObject();
            json.AddField("player_health",JSerializer.Serialize((object) this._health));
            json.AddField("playerCalorie",JSerializer.Serialize((object) this._calories));
            json.AddField("playerBodyfluid",JSerializer.Serialize((object) this._fluids));
            json.AddField("playerBreath",JSerializer.Serialize((object) this._oxygen));
            json.AddField("playerBodytemp",JSerializer.Serialize((object) this.bodyTemperature));
            json.AddField("Sleep",JSerializer.Serialize((object) this._sleep));

            // Scene effects are stored under their type name and skipped when they produce no
            // data; the whole section is omitted when there are none.
            if (_scenePlayerEffects != null && _scenePlayerEffects.Length > 0)
            {
                var scenePlayerEffectsData = new JObject();

                foreach (var scenePlayerEffect in _scenePlayerEffects)
                {
                    var data = SavingUtilities.Save(scenePlayerEffect);

                    if (data == null)
                    {
                        continue;
                    }

                    scenePlayerEffectsData.AddField(scenePlayerEffect.GetType().Name, data);
                }

                json.AddField("ScenePlayerEffects", scenePlayerEffectsData);
            }

            // Active effects are added as unnamed children of one object, which Load walks by
            // index.
            var playerEffectsData = new JObject();

            foreach (var effect in _playerEffects)
            {
                var data = SavingUtilities.Save(effect);
                playerEffectsData.Add(data);
            }

            json.AddField("PlayerEffects", playerEffectsData);

            return json;
        }

        /// <summary>
        /// Logs an error and leaves every value unchanged when the data is null or empty.
        /// </summary>
        public void Load(JObject data)
        {
            if (data == null || data.IsNull())
            {
                Debug.LogError("Statistics::Load:: Save data was null or empty.", this);
                return;
            }

            // Each vital is read straight from its key and assigned without clamping; the 15%
            // floor at the end is the only adjustment made.
            var healthSaveData = data.GetField("player_health").GetValue<float>();
            _health = healthSaveData;
            var calorieSaveData = data.GetField("playerCalorie").GetValue<float>();
            _calories = calorieSaveData;
            var bodyfuildSaveData = data.GetField("playerBodyfluid").GetValue<float>();
            _fluids = bodyfuildSaveData;
            var breathSaveData = data.GetField("playerBreath").GetValue<float>();
            _oxygen = breathSaveData;
            var bodyTempSaveData = data.GetField("playerBodytemp").GetValue<float>();
            bodyTemperature = bodyTempSaveData;
            var sleepSaveData = data.GetField("Sleep").GetValue<float>();
            _sleep = sleepSaveData;

            //Load _scenePlayerEffects
            if (_scenePlayerEffects != null && _scenePlayerEffects.Length > 0)
            {
                // Every configured scene effect looks up its data by type name, so renaming an
                // effect's class breaks matching for existing saves.
                var scenePlayerEffects = data.GetField("ScenePlayerEffects");

                if (scenePlayerEffects != null && !scenePlayerEffects.IsNull())
                {
                    for(int i = 0; i < _scenePlayerEffects.Length; i++)
                    {
                        var scenePlayerEffect = _scenePlayerEffects[i];
                        var scenePlayerEffectData = scenePlayerEffects.GetField(scenePlayerEffect.GetType().Name);
                        SavingUtilities.Load(scenePlayerEffect, scenePlayerEffectData);
                    }
                }
            }

            var playerEffectsData = data.GetField("PlayerEffects");

            if (playerEffectsData != null && !playerEffectsData.IsNull() && playerEffectsData.Children.Count > 0)
            {
                for (var i = 0; i < playerEffectsData.Children.Count; i++)
                {
                    // Each saved entry becomes a fresh effect that is filled from its data before
                    // being added.
                    var effect = new PlayerEffect();

                    var effectSaveData = playerEffectsData.Children[i];

                    if (SavingUtilities.Load(effect, effectSaveData))
                    {
                        var startedTime = effect.StartedTime;
                        // Forcing skips the invincibility check, which the loading flags would
                        // otherwise trip, so saved effects are kept; duplicates are still refused
                        // by the set.
                        if (!this.ApplyStatusEffect(effect, true))
                        {
                            Debug.Log("Statistics::Load:: Effect already added.", this);
                        }
                        // Applying stamps the effect as new; a loaded one keeps its saved start.
                        effect.StartedTime = startedTime;
                    }
                    else
                    {
                        Debug.LogError("Statistics::Load:: Error loading effect.", this);
                    }
                }
            }

            // Reapplies the multiplayer 15% minimum, since the loaded values can fall below it.
            ClampClientVitals();
            Debug.Log("Statistics::Load:: Loaded.", this);
        }
    }
}
