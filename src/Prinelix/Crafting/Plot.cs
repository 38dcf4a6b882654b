/*
 * Runs one farm plot's crop: planting through a plant factory, water that drains on a timer and
 * refills from rain or manual watering, crop death when water runs out, and saving and loading.
 * Timers use Unity's InvokeRepeating; water and plant polling are scheduled only on the master,
 * and rain handling is hooked up only when not a client. Each FixedUpdate the owner writes water
 * and growing state into the multiplayer state and other peers read it back. Crop kills and plant
 * polls go to peers as nested messages that call the same private methods there.
 */
using System;
using UnityEngine;
using Renmelia;
using Prinelix.Utilities;
using Prinelix.Serialization;
using Prinelix.Serialization.Json;

namespace Prinelix.Crafting
{
	[RequireComponent(typeof(Farming_PLOT))]
	public class Plot : MultiplayerBehaviour, IMultiplayerState<Photon.Bolt.IPlotState>
	{
		/// <summary>
		/// Game hours between each one-point water loss, also used to turn time spent unloaded into
		/// water loss on load.
		/// </summary>
		private const float DEPLETE_INTERVAL_HOURS = 24f;

		public bool Growing { get { return _growing; } }
		public Photon.Bolt.IPlotState MultiplayerState { get { return GetMultiplayerState<Photon.Bolt.IPlotState>(); } }

		/// Events
        public event Action<PlantType> CropCreated;
        protected virtual void OnCropCreated(PlantType type)
        {
            CropCreated?.Invoke(type);
        }

		private void Awake()
		{
			// The scene's FarmingManager serves as the factory that creates and destroys plants.
			FarmingManager farmingManager = FindObjectOfType<FarmingManager>();
			_plantFactory = farmingManager;
		}
		private void Start()
		{
			if (Game.Mode.IsClient())
			{
				return;
			}

			if (Singleton<global::AtmosphereStorm>.Instance != null)
			{
				Singleton<global::AtmosphereStorm>.Instance.WeatherStarted += AtmosphereStorm_WeatherStarted;
				Singleton<global::AtmosphereStorm>.Instance.WeatherStopped += AtmosphereStorm_WeatherStopped;

				// A weather event already active at start is handled as if it had just begun, so
				// rain polling starts at once.
				if (Singleton<global::AtmosphereStorm>.Instance.CurrentWeatherEvent != null)
				{
					AtmosphereStorm_WeatherStarted(Singleton<global::AtmosphereStorm>.Instance.CurrentWeatherEvent);
				}
			}
		}
        private void OnDestroy()
        {
            // Drops all crop listeners so none are invoked or held after destruction.
            CropCreated = null;

			if (Game.Mode.IsClient())
			{
				return;
			}

			if (Singleton<global::AtmosphereStorm>.Instance != null)
			{
				Singleton<global::AtmosphereStorm>.Instance.WeatherStarted -= AtmosphereStorm_WeatherStarted;
				Singleton<global::AtmosphereStorm>.Instance.WeatherStopped -= AtmosphereStorm_WeatherStopped;
			}
        }

		private void AtmosphereStorm_WeatherStarted(global::WeatherEvent weather)
		{
			// Only full humidity counts as rain; other weather events leave the plot untouched.
			if (Mathf.Approximately(weather.Humidity, 100f))
			{
				_isRaining = true;

				// Rain adds water once per game hour, with the first addition one game hour after
				// the rain begins.
				int rainingDaysBreak = 1;
				InvokeRepeating("PollRain_InvokeRepeating", GameTime.OneGameHour, rainingDaysBreak * GameTime.OneGameHour);
			}
		}
		private void AtmosphereStorm_WeatherStopped()
		{
			_isRaining = false;
			CancelInvoke("PollRain_InvokeRepeating");
		}

		public void Place()
		{
		}
        public bool Plant(Plantable plantable)
        {
            // A plot holds one growing crop at a time; a dead crop that is still present is
            // cleared first.
            if (_growing)
            {
                return false;
            }

            ClearCrop();

            // A new crop starts with one water, so with no rain or watering it dies at the first
            // depletion poll, 24 game hours later.
            _water = 1;

            CreateCrop(plantable.PlantType);
			Initialize();

            return true;
        }
		private void CreateCrop(PlantType plantType)
		{
			_growing = true;
			_plant = _plantFactory.CreatePlant(plantType);
			_plant.transform.parent = gameObject.transform;
			_plant.transform.position = _plantPosition.position;

			OnCropCreated(plantType);
		}
		private void Initialize()
		{
			// Cancelling first keeps replanting or reloading from stacking duplicate repeating
			// invokes. Water first drops one full interval after this call, while plant polling
			// starts after 3 seconds and repeats every game hour.
			if (Game.Mode.IsMaster())
			{
				CancelInvoke("PollWater_InvokeRepeating");
				CancelInvoke("PollPlant_InvokeRepeating");

				InvokeRepeating("PollWater_InvokeRepeating", DEPLETE_INTERVAL_HOURS * GameTime.OneGameHour, DEPLETE_INTERVAL_HOURS * GameTime.OneGameHour);
				InvokeRepeating("PollPlant_InvokeRepeating", 3f, GameTime.OneGameHour);
			}
		}

		private void PollRain_InvokeRepeating()
		{
            if (global::LevelLoader.IsLoading(gameObject) || global::LevelLoader.IsServerJoinInProgress)
            {
                return;
            }

			if (_isRaining)
			{
                // With the default maximum of 4, an empty plot is full after four rainy game
                // hours.
                _water += 1;
				_water = Mathf.Clamp(_water, 0, _maxWater);
			}
		}

		private void PollPlant_InvokeRepeating()
		{
            if (global::LevelLoader.IsLoading() || global::LevelLoader.IsServerJoinInProgress)
            {
                return;
            }

            if (!_growing || _plant == null)
            {
                return;
            }

            // The server also tells peers to run the same poll, so each copy of the plant is
            // advanced.
            if (MPExtensions.IsServer(Game.Mode))
            {
                new ReplicatePoll() { Prefab = GetComponent<global::SaveablePrefab>() }.Post();
            }
            _plant.Poll();
		}
		private void PollWater_InvokeRepeating()
		{
            if (global::LevelLoader.IsLoading() || global::LevelLoader.IsServerJoinInProgress)
            {
                return;
            }

			// Rain suspends depletion completely.
			if (_isRaining)
			{
				return;
			}

			// With the default maximum of 4, a full plot reaches 0 on its fourth dry poll, and the
			// crop is then killed locally and broadcast by the owner.
			_water -= 1;
			_water = Mathf.Clamp(_water, 0, _maxWater);

			if (_water <= 0)
			{
				ReplicatedKillCrop();
			}
		}

        public bool WaterCrop(int amount)
        {
            // Watering works only while a crop grows and is not yet full. The amount is clamped,
            // so adding 3 to 3 with a maximum of 4 gives 4 and still returns true.
            if (_growing && _water < _maxWater)
            {
                _water += amount;
                _water = Mathf.Clamp(_water, 0, _maxWater);
                return true;
            }

            return false;
        }

		public bool ClearCrop()
		{
			if (_plant == null)
			{
				return false;
			}

			_plant.ClearFruit();
			_plantFactory.DestroyPlant(_plant);
			_plant = null;
			_water = 0;
			_growing = false;

			// Only the water timer stops; the plant poll keeps firing but returns early while
			// nothing grows.
			if (Game.Mode.IsMaster())
			{
				CancelInvoke("PollWater_InvokeRepeating");
			}

			return true;
		}
		private void KillCrop()
		{
			// Unlike ClearCrop, a kill keeps the plant object, and a later Plant call removes it.
			if (!_growing)
			{
				return;
			}

			_plant.Kill();
			_water = 0;
			_growing = false;

			if (Game.Mode.IsMaster())
			{
				CancelInvoke("PollWater_InvokeRepeating");
			}
		}
		protected void FixedUpdate()
		{
			// The entity owner is the authority: it pushes water and growing state every physics
			// step, and all other peers overwrite their local values from it.
			if (Game.Mode.IsMultiplayer())
			{
				if (!entity.IsOwner)
				{
					_water = MultiplayerState.Water;
					_growing = MultiplayerState.Growing;
				}
				else
				{
					MultiplayerState.Water = _water;
					MultiplayerState.Growing = _growing;
				}
			}
		}

		private void ReplicatedKillCrop()
		{
			global::SaveablePrefab saveablePrefab = GetComponent<global::SaveablePrefab>();
			// Only the owner broadcasts the kill, but the local kill below runs in every case.
			if (saveablePrefab != null && saveablePrefab.IsOwner)
			{
				new ReplicateKillCrop() { Prefab = GetComponent<global::SaveablePrefab>() }.Post();
			}

			KillCrop();
		}

		public JObject Save()
		{
			JObject data = new JObject();

            // The type is always written, as NONE for an empty plot, so Load can tell that case
            // apart; the other fields exist only when a plant is present.
            PlantType type = _plant != null ? _plant.PlantType : PlantType.NONE;
            data.AddField("PlantType", JSerializer.Serialize(type));

			if (_plant == null)
			{
				return data;
			}

			JObject plants = new JObject();
            plants.Add(SavingUtilities.Save(_plant));
			data.AddField("Plants", plants);
			data.AddField("Water", (float)_water);

			// The save time lets Load charge water for the game time spent unloaded.
			data.AddField("LastPollTime", JSerializer.Serialize(GameTime.Now));

			return data;
		}

		public void Load(JObject data)
		{
			PlantType type = JSerializer.Deserialize<PlantType>(data.GetField("PlantType"));

			if (type == PlantType.NONE)
			{
				return;
			}

			CreateCrop(type);
			_water = data.GetField("Water").GetValue<int>();
			// A crop saved with no water is recreated and then killed at once.
			if (_water <= 0)
			{
				ReplicatedKillCrop();
				return;
			}

			JObject plants = data.GetField("Plants");
            // Plant data is read from the first child of Plants; older saves keep it under a
            // single legacy field.
            JObject plantData = plants?.Children.FirstOrDefault_NonAlloc();

            if (plantData == null)
            {
                // Legacy.
                plantData = data.GetField("[0]Plant");
            }

			if (SavingUtilities.Load(_plant, plantData))
			{
				// Water.
				JObject lastPollTimeData = data.GetField("LastPollTime");

				if (lastPollTimeData != null && !lastPollTimeData.IsNull())
				{
					// Hours are truncated to an int before dividing. For example, 60 hours gives
					// 2.5, which rounds to 2 (halves round to even), so water drops by 2. Rain
					// during the time unloaded is not counted.
					int daysSinceLastPoll = Mathf.RoundToInt((int)GameTime.GetHoursSince(JSerializer.Deserialize<DateTime>(lastPollTimeData)) / DEPLETE_INTERVAL_HOURS);

					_water -= daysSinceLastPoll;

					if (_water <= 0)
					{
						ReplicatedKillCrop();
						return;
					}
				}

				// Timers restart only when the plant data loaded; otherwise the new crop is
				// removed.
				Initialize();
			}
			else
			{
				ClearCrop();
			}
		}

		[SerializeField] private Transform _plantPosition;
		[SerializeField] private int _maxWater = 4;

		private IPlantFactory _plantFactory;

		private Plant _plant;
		private int _water = 1;
		private bool _growing = false;
		private bool _isRaining = false;

		public float GetNormalizedWater()
		{
			// Fraction of capacity; for example, 3 water with a maximum of 4 gives 0.75.
			return (float)_water / (float)_maxWater;
		}

		/// <summary>
		/// Sent by the owner so each peer kills the crop on its copy of the plot found through the
		/// replicated prefab.
		/// </summary>
		public class ReplicateKillCrop : MultiplayerMessage
		{
			[Replicate] public global::SaveablePrefab Prefab;

			public override void OnPeer()
			{
				Prefab.GetComponent<Plot>().KillCrop();
			}
		}

		/// <summary>
		/// Lets peers run the same plant poll as the server, including its loading and growing
		/// checks.
		/// </summary>
		public class ReplicatePoll : MultiplayerMessage
		{
			[Replicate] public global::SaveablePrefab Prefab;

			public override void OnPeer()
			{
				Prefab.GetComponent<Plot>().PollPlant_InvokeRepeating();
			}
		}
	}
}
