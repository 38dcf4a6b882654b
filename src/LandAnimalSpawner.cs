/*
 * Keeps at most one tracked land animal at a spawner's position and respawns it on game-hour
 * ticks. Initialize subscribes to the hourly tick and, if no creature is tracked, polls at once.
 * Each hour with no live creature advances a counter, and PollSpawn, on non-client modes only,
 * spawns a networked creature when the wildlife setting, player distance, nearby constructions and
 * the counter allow it. Save stores the transform, counter, save time and the creature's reference
 * id. Load restores these and relinks the creature only once deferred loading runs.
 */
using System;
using System.Collections.Generic;
using Prinelix;
using Prinelix.Crafting;
using Prinelix.Serialization.Json;
using Prinelix.Utilities;
using Renmelia;
using UnityEngine;

public class LandAnimalSpawner : SaveablePrefab
{
    [SerializeField]
    private GameObject _landCreature;

    private LandAnimal _activeCreature;

    [SerializeField]
    private bool _canRespawn;

    [SerializeField]
    private bool _ignoreRemovedWildLifeSetting;
    /// <summary>
    /// Refreshed from the server wildlife mode on every poll, not cached from startup.
    /// </summary>
    private bool _removedWildlifeSetting;

    [SerializeField]
    private int _respawnHours;

    /// <summary>
    /// -1 means nothing has spawned yet and forces a spawn on the next allowed poll. Spawning
    /// resets it to 0, and it then counts hours without a live creature.
    /// </summary>
    private int _respawningTimer = -1;
    /// <summary>
    /// Written at save time and read at load time to add the hours that passed in between.
    /// </summary>
    private DateTime _lastPollTime;

    void Start()
    {
        // While a level is loading, Initialize is left to Load or OnCustomMapLoaded.
        if (LevelLoader.IsLoading())
        {
            return;
        }

        Initialize();
    }

    public override void OnCustomMapLoaded()
    {
        base.OnCustomMapLoaded();
        Initialize();
    }

    private void Initialize()
    {
        if (Singleton<GameTime>.Instance != null)
        {
            Singleton<GameTime>.Instance.HourTick += GameTime_HourTick;
        }

        if (_activeCreature.IsNullOrDestroyed())
        {
            PollSpawn();
        }
    }

    private void SetDifficultyParams()
    {
        _removedWildlifeSetting = PlayerUtilities.GetServerWildlifeMode() == EGameWildlifeMode.Removed;
    }

    private void OnDestroy()
    {
        // Unsubscribing stops the game clock from calling back into a destroyed spawner.
        if (Singleton<GameTime>.Instance != null)
        {
            Singleton<GameTime>.Instance.HourTick -= GameTime_HourTick;
        }
    }

    private void GameTime_HourTick()
    {
        if (_activeCreature.IsNullOrDestroyed())
        {
            // The counter advances only in hours when the creature is missing or destroyed.
            _respawningTimer++;
            PollSpawn();
        }
    }

    private void PollSpawn()
    {
        // Clients return here, so spawning happens only in non-client modes and is replicated
        // through MultiplayerMng.
        if (Game.Mode.IsClient())
        {
            return;
        }

        SetDifficultyParams();

        if (_removedWildlifeSetting && !_ignoreRemovedWildLifeSetting)
        {
            return;
        }

        // Dead players are included. With no player at all, nothing spawns, not even the first
        // creature.
        IPlayer closestPlayer = FindClosestPlayer(transform.position, true);

        if (closestPlayer == null)
        {
            return;
        }

        // Distance is measured on the xz plane only, so height is ignored. Under 20 units counts
        // as in range.
        bool isPlayerInRange = transform.position.DistanceOnAxis(closestPlayer.transform.position, Vector3Tools.xz) < 20;
        // && binds tighter than ||, so a counter of -1 spawns regardless of _canRespawn or player
        // range. Otherwise a spawn needs _canRespawn, no player in range, and a counter above
        // _respawnHours. For example, with 24 hours set, the spawn happens on the tick that raises
        // the counter to 25.
        if (_canRespawn && !isPlayerInRange && _respawningTimer > _respawnHours || _respawningTimer == -1)
        {
            // A construction within 1.5 units blocks the spawn. The counter is not reset, so the
            // check repeats on the next hour tick.
            if (SpawnerInsideStructure())
            {
                return;
            }

            _respawningTimer = 0;

            GameObject animalGameObject = MultiplayerMng.Instantiate<SaveablePrefab>(_landCreature.GetComponent<SaveablePrefab>().PrefabId, transform.position, Quaternion.identity, MiniGuid.New(), null).gameObject;
            // Tracking the creature stops hour ticks from advancing the counter while it lives.
            _activeCreature = animalGameObject.GetComponent<LandAnimal>();
        }
    }

    private bool SpawnerInsideStructure()
    {
        ICollection<Constructing> objectsNearby = transform.position.GetComponentsInSphere<Constructing>(1.5f, 1 << Layers.CONSTRUCTIONS | 1 << Layers.CONSTRUCTIONS_SMALL);

        if (objectsNearby.Count > 0)
        {
            return true;
        }

        return false;
    }

    private IPlayer FindClosestPlayer(Vector3 position, bool includeDeadPlayers)
    {
        return PlayerUtilities.FindClosestPlayer(position, includeDeadPlayers);
    }

    public override JObject Save()
    {
        JObject save = base.Save();

        JObject value = JSerializer.Serialize(transform);
        save.AddField("Transform", value);

        save.AddField("respawnCounter", JSerializer.Serialize(_respawningTimer));
        _lastPollTime = GameTime.Now;
        save.AddField("lastPollTime", JSerializer.Serialize(_lastPollTime));

        // A reference id is stored only when the creature is alive and has an InteractiveObject.
        if (!_activeCreature.IsNullOrDestroyed())
        {
            InteractiveObject activeCreatureIO = _activeCreature.GetComponent<InteractiveObject>();
            if (!activeCreatureIO.IsNullOrDestroyed())
            {
                save.AddField("ActiveAnimal", activeCreatureIO.ReferenceId.ToString());
            }
        }

        return save;
    }

    public override void Load(JObject data)
    {
        base.Load(data);
        if (data != null && !(data.IsNull()))
        {
            JObject transformData = data.GetField("Transform");
            JSerializer.DeserializeInto(transformData, transform);
            CompleteTransformSerialization();

            // Read without a null check, so saved data is expected to contain respawnCounter.
            int respawnCounter = data.GetField("respawnCounter").GetValue<int>();
            _respawningTimer = respawnCounter;

            JObject lastPollTimeData = data.GetField("lastPollTime");
            if (lastPollTimeData != null)
            {
                _lastPollTime = JSerializer.Deserialize<DateTime>(lastPollTimeData);
                int hoursSinceLastPoll = (int)GameTime.GetHoursSince(_lastPollTime);
                // Elapsed hours are added only to a positive counter. For example, a counter of 3
                // saved 10 hours earlier loads as 13, while 0 and -1 are kept unchanged.
                if (_respawningTimer > 0)
                {
                    _respawningTimer += hoursSinceLastPoll;
                }
            }

            JObject activeAnimalData = data.GetField("ActiveAnimal");
            if (activeAnimalData != null)
            {
                // Runs after other saved objects are loaded, because the animal may not exist yet.
                // If it is found, it is tracked again, its StartingPosition is set to the spawner
                // and Initialize runs. If it is not found, this action does not call Initialize.
                Action completeSerialization = () =>
                {
                    var animalIO = MultiplayerMng.FindObject<InteractiveObject>(activeAnimalData.GetValue<string>().ToMiniGuid(), false);
                    if (!animalIO.IsNullOrDestroyed())
                    {
                        LandAnimal animal = animalIO.GetComponent<LandAnimal>();
                        if (!animal.IsNullOrDestroyed())
                        {
                            _activeCreature = animal;
                            _activeCreature.StartingPosition = this.transform.position;
                            Initialize();
                        }
                    }
                };
                LevelLoader.CurrentLoader.DeferredLoading.Add(completeSerialization);
                // Returning here leaves Initialize to the deferred action alone.
                return;
            }
        }

        // Reached when there is no data or no saved animal. The loaded counter, or -1, then
        // decides the first poll.
        Initialize();
    }
}
