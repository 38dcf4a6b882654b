/*
 * Tracks one player's sun exposure as a value from 0 to 1, applying SUNSTROKE at 1 and removing it
 * below 1. Initialize runs once; outside the main menu and when the difficulty is not Creative, it
 * hooks effect and hour events and starts a once-per-second shelter raycast that sets Protected.
 * Each frame Update builds up exposure during UV hours when the player is unsheltered and there is
 * no storm, lets it fall otherwise, and reports it through _onUpdateBurn. Applying SUNBLOCK resets
 * exposure, and the value is saved under "BurnTimer".
 */
using Prinelix.Serialization.Json;
using UnityEngine;

namespace Prinelix
{
	/// <summary>
	/// Manages sunburn.
	/// </summary>
	public class Sunburn : ScenePlayerEffect, IIdleUntilInitialized
	{
		public override string Name { get; } = "Sunburn";

		/// <summary>
		/// Whether the player is protected from the sun by shelter.
		/// </summary>
		public bool Protected { get; set; }

		/// <summary>
		/// Reports 0 under Creative difficulty whatever the stored value is.
		/// </summary>
		public float SunExposureTime => PlayerUtilities.GetServerGameDifficulty() != EGameDifficultyMode.Creative ? _sunExposureTime : 0;

		[SerializeField]
		private Player _player;

		[SerializeField]
		private LayerMask _shelterLayerMask;

		[SerializeField]
		private FloatUnityEvent _onUpdateBurn;

		private float _sunExposureTime;

		private float _lastNotification;

		/// <summary>
		/// Tracks whether SUNSTROKE is applied; set by the effect callbacks, so Update applies or
		/// removes it only once per crossing.
		/// </summary>
		private bool _burnt;

		/// <summary>
		/// Recovery rate per game hour: a full exposure of 1 falls to 0 in two unprotected-free
		/// game hours.
		/// </summary>
		private const float SUNSTROKE_REMOVE_TIME_HOURS = 0.5f;

		private bool _initialized;

		public bool IsInitialized => _initialized;

		public void Initialize()
		{
			if (_initialized)
				return;

			_initialized = true;

			ResetExposure();

			if (Game.State == GameState.MainMenu)
				return;

			// Check if creative difficulty.
			if (PlayerUtilities.GetServerGameDifficulty() == EGameDifficultyMode.Creative)
				return;

			_player.Statistics.PlayerEffectApplied += PlayerStatistics_PlayerEffectApplied;
			_player.Statistics.PlayerEffectRemoved += PlayerStatistics_PlayerEffectRemoved;

			Singleton<GameTime>.Instance.HourChanged += GameTime_HourChanged;

			// Raycasts immediately, then every second, to update Protected.
			InvokeRepeating(nameof(DoProtectionRaycast), 0, 1);
		}

		private void OnDestroy()
		{
			if (_player != null && _player.Statistics != null)
			{
				_player.Statistics.PlayerEffectApplied -= PlayerStatistics_PlayerEffectApplied;
				_player.Statistics.PlayerEffectRemoved -= PlayerStatistics_PlayerEffectRemoved;
			}

			if (Singleton<GameTime>.Instance != null)
			{
				Singleton<GameTime>.Instance.HourChanged -= GameTime_HourChanged;
			}
		}

		private void PlayerStatistics_PlayerEffectApplied(PlayerEffect effect)
		{
			if (effect.Name == "SUNBLOCK")
			{
				// Entirely reset sun exposure if the user applies
				// suncream.
				ResetExposure();
			}
			else if (effect.Name == "SUNSTROKE")
			{
				_burnt = true;
				// Speech plays only if more than 30 seconds have passed since the last SUNSTROKE
				// application; the timestamp updates every time, so repeated applications keep
				// pushing the next line back.
				if (Time.time - _lastNotification > 30)
				{
					IPlayerSpeech playerSpeech = _player.PlayerSpeech;
					(playerSpeech ?? NullObject<NullPlayerSpeech>.Instance).Play("STATUS_SUNBURN", _player.Gender, _player.Movement.IsUnderwater);
				}
				_lastNotification = Time.time;
			}
		}

		private void PlayerStatistics_PlayerEffectRemoved(PlayerEffect effect)
		{
			if (effect.Name == "SUNSTROKE")
				_burnt = false;
		}

		private void GameTime_HourChanged(float hours)
		{
			if (Protected)
			{
				ResetExposure();
			}
			else if (!Protected)
			{
				// Exposure gained per hour is one over the burn time, clamped to 1: a burn time of
				// 4 gives 0.25 per hour.
				float burnPercentHour = Mathf.Clamp01(1 / UVIndexUtility.GetBurnTime(Singleton<AtmosphereTemperature>.Instance.GetUVIndex()));
				_sunExposureTime += burnPercentHour * hours;
			}

			// Keeps exposure within 0 to 1 after the hourly step.
			_sunExposureTime = Mathf.Clamp01(_sunExposureTime);
		}

		public void ResetExposure()
		{
			_sunExposureTime = 0;
			_onUpdateBurn?.Invoke(0);
		}

		public bool IsDayTimeUV()
		{
			// True for hours 10 through 15 inclusive.
			return Singleton<GameTime>.Instance.MilitaryTime >= 10 && Singleton<GameTime>.Instance.MilitaryTime <= 15;
		}

		private void Update()
		{
			if (PlayerUtilities.GetServerGameDifficulty() == EGameDifficultyMode.Creative || !_initialized)
				return;

			// Don't update during load time
			if (LevelLoader.IsLoadingScene()) return;

			// Check for status effects
			if (_player.Statistics.Invincible)
				return;

			if (_player.Statistics.HasStatusEffect(StatusEffect.SUNBLOCK))
				return;

			float burnPercentHour = Mathf.Clamp01(1 / UVIndexUtility.GetBurnTime(Singleton<AtmosphereTemperature>.Instance.GetUVIndex()));
			bool daytimeUV = IsDayTimeUV();

			// A storm needs humidity above 90 and an active event; with no current event the
			// lifted comparison is false.
			bool storming = Singleton<AtmosphereStorm>.Instance.CurrentWeatherEvent?.Humidity > 90 && Singleton<AtmosphereStorm>.Instance.CurrentWeatherEvent.IsActive;

			if (daytimeUV && !storming && !Protected)
			{
				// For example, at 0.25 per hour, 0.1 game hours of exposure adds 0.025.
				_sunExposureTime += burnPercentHour * GameTime.DeltaTimeHour;
			}
			else if (!daytimeUV || storming || Protected)
			{
				// Slowly recover.
				_sunExposureTime -= SUNSTROKE_REMOVE_TIME_HOURS * GameTime.DeltaTimeHour;
			}

			_sunExposureTime = Mathf.Clamp01(_sunExposureTime);

			// Applies SUNSTROKE once exposure reaches 1 and removes it once exposure falls back
			// below 1.
			if (!_burnt && _sunExposureTime >= 1.0f)
			{
				_player.Statistics.ApplyStatusEffect(StatusEffect.SUNSTROKE, false);
			}
			else if (_burnt && _sunExposureTime < 1.0f)
			{
				_player.Statistics.RemoveStatusEffect(StatusEffect.SUNSTROKE);
			}

			_onUpdateBurn?.Invoke(_sunExposureTime);
		}

		private void DoProtectionRaycast()
		{
			Vector3 playerToSun = Singleton<Atmosphere>.Instance.SunIlluminary.Transform.position - _player.Movement.transform.position;

			// Sheltered when a ray toward the sun hits the shelter layers within 100 units,
			// triggers included; being underwater also counts.
			Protected = Physics.Raycast(_player.Movement.transform.position, playerToSun, 100, _shelterLayerMask.value, QueryTriggerInteraction.Collide);
			Protected |= _player.Movement.IsUnderwater;
		}

		#region ISaveable Impl

		public override JObject Save()
		{
			JObject data = new JObject();
			data.AddField("BurnTimer", _sunExposureTime);
			return data;
		}

		public override void Load(JObject data)
		{
			JObject field = data.GetField("BurnTimer");
			if (field != null)
			{
				float value = field.GetValue<float>();
				// Saved values above 1 load as 0 instead of being clamped.
				if (value > 1) value = 0;
				_sunExposureTime = value;
			}
		}

		#endregion ISaveable Impl
	}
}
