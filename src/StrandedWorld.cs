/*
 * Streams a grid of island zones around the players: it lays out zones from the world's map list,
 * tracks each zone's serialized objects in a lookup keyed by the zone GameObject name, and loads,
 * unloads, saves and swaps impostors for zones as players move. A new world runs
 * CreateWorld_Sequence (world, objects, starting zone, shelters). A saved game runs
 * LoadWorld_Sequence, which restores player zones instead. Both finish by raising WorldGenerated,
 * subscribing to zone loader events and polling every 0.3 s through PollZones. Save writes the
 * seed, player positions, the lookup's zone entries and shelter placement, and LoadObjects and
 * LoadShelterData read that layout back. Zones, the lookup, the zone loader and the static shelter
 * array are shared state that every stage reads and rewrites.
 */
using Prinelix;
using Prinelix.Serialization;
using Prinelix.Serialization.Json;
using System;
using Prinelix.Events;
using Prinelix.Terrain;
using System.Linq;
using UnityEngine;
using MEC;
using System.Collections;
using System.Collections.Generic;
using Prinelix.Utilities;
using Prinelix.Obfuscated.Users;
using Ceto;
using Renmelia;
using UnityEngine.SceneManagement;

/// <summary>
/// StrandedWorld Class that acts as zone pooling + zone saving + main generation script.
/// </summary>
public class StrandedWorld : Singleton<StrandedWorld>, IDynamicParentProvider, IZoneDataProvider, ITerrainProvider, ICheckBounds, IPersistentSaveable, ISaveable
{
    #region Constants
    /// <summary>
    /// Spacing multiplier between zones. It is not read here.
    /// </summary>
    public const float ZONE_SPACING = 1.25f;
    public const float ZONE_SIZE = 500;
    public const float ZONE_SIZE_HALF = 250;
    /// <summary>
    /// Terrain footprint is half of ZONE_SIZE, and ZONE_SIZE_HALF doubles as the wave overlay's
    /// width and height in AddWaveOverlay.
    /// </summary>
    public const float ZONE_TERRAIN_SIZE = 250;
    public const float ZONE_TERRAIN_SIZE_HALF = 125;

    /// <summary>
    /// Declared alongside the load and unload distances, but the polling checks here use those two
    /// constants directly.
    /// </summary>
    const float ZONE_LOAD_UNLOAD_BUFFER = 10;

    /// <summary>
    /// A player must come within 240 m (on the XZ plane) of an unloaded zone's centre to load it. A
    /// zone loads only once a player is inside 240 m and unloads only once every player is beyond
    /// 250 m. A player hovering at 245 m therefore neither loads nor unloads the zone, so it does
    /// not flicker.
    /// </summary>
    public const float ZONE_LOAD_DISTANCE = 240;
    public const float ZONE_UNLOAD_DISTANCE = ZONE_TERRAIN_SIZE;
    // 257 is needed to match 128 per 250m ratio unity uses
    public const int ZONE_HEIGHTMAP_SIZE = 257; 
    /// <summary>
    /// Height scale for zone heightmaps. It is not read here.
    /// </summary>
    public const int ZONE_HEIGHTMAP_HEIGHT = 150;

    /// <summary>
    /// Seed used outside multiplayer. SetWorldSeed writes it, and 0 passed in there means "pick a
    /// random seed".
    /// </summary>
    public static int LOCAL_WORLD_SEED;

    /// <summary>
    /// In multiplayer every peer reads the server peer's seed, so shelter types and local random
    /// streams derived from it match across peers.
    /// </summary>
    public static int WORLD_SEED 
    {
        get
        {
            if (Game.Mode.IsMultiplayer())
            {
                return PlayerRegistry.ServerPeer.WorldSeed;
            }

            return LOCAL_WORLD_SEED;
        }
    }

    /// <summary>
    /// Vertical offset applied to every terrain height sample. A raw terrain sample of 110 becomes
    /// world height 10.
    /// </summary>
    public const int TERRAIN_Y_POSITION = -100;

    public const int TERRAIN_RESOLUTION = 45;
    public const int TERRAIN_DETAIL_DISTANCE = 70;

    /// <summary>
    /// The world is a 7 by 7 grid, so 49 zone slots. Loops over saved zone data and World.MapList
    /// use this count rather than Zones.Length.
    /// </summary>
    public const int WORLD_ZONES = 7;
    public const int WORLD_ZONES_SQUARED = WORLD_ZONES * WORLD_ZONES;

    public const int LEGACY_WORLD_ZONES = 5;
    public const float LEGACY_ZONE_SIZE = 630;
    public const float LEGACY_ZONE_SIZE_HALF = 315;

    public const float IMPOSTOR_VIEW_DISTANCE = 1000f;
    /// <summary>
    /// Squared once so range checks can compare squared distances without a square root.
    /// </summary>
    const float SQR_IMPOSTOR_VIEW_DISTANCE = IMPOSTOR_VIEW_DISTANCE * IMPOSTOR_VIEW_DISTANCE;

    /// <summary>
    /// 40 m buffer, squared. It is added to the squared impostor distance to form the release
    /// threshold.
    /// </summary>
    const float SQR_LOADING_BUFFER = 40 * 40;
    #endregion

    #region Properties
    /// <summary>
    /// Holding area for saveable objects that are outside every loaded zone's save bounds. SaveZone
    /// moves such objects here and later reclaims them into whichever zone's save bounds they fall
    /// inside.
    /// </summary>
    public Transform SaveDynamicContainer;

    [SerializeField]
    Zone[] _zones;
    [SerializeField]
    Zone _nmlZone;

    TerrainData[] _terrainDatas;

    public ZoneEvents ZoneEvents;
    public ProceduralObjectManager ProceduralObjectsManager;

    [SerializeField]
    Zone _zonePrefab;
    [SerializeField]
    Transform _zoneContainer;

    public Zone[] Zones => _zones;
    public Zone NmlZone => _nmlZone;

    public int ShelterCount { get; private set; }

    /// <summary>
    /// Returns null when there is no instance or the position is in no grid zone, unless
    /// fallbackToNml is set, in which case the extra zone is returned.
    /// </summary>
    public static Zone GetZone(Vector3 worldPosition, bool fallbackToNml = false) => Instance?.GetZone_(worldPosition) ?? (fallbackToNml ? Instance?._nmlZone : null);
    /// <summary>
    /// Linear search by reference. Returns -1 for null or for a zone not in the grid, which
    /// includes the extra zone.
    /// </summary>
    public int GetZoneId(Zone zone)
    {
        if (null == zone) return -1;
        for (int i = 0; i < Zones.Length; i++)
        {
            if (zone == Zones[i])
                return i;
        }
        return -1;
    }
    /// <summary>
    /// Returns the first grid zone whose bounds contain the position, so if bounds overlap the
    /// lower index wins.
    /// </summary>
    Zone GetZone_(Vector3 worldPosition)
    {
        for (int i = 0; i < Zones.Length; i++)
        {
            Zone zone = Zones[i];
            if (!zone.InBounds(worldPosition))
                continue;
            return zone;
        }

        return null;
    }

    /// <summary>
    /// Falls back to RANDOM when there is no instance or the position is in no zone.
    /// </summary>
    public static Zone.BiomeType GetBiome(Vector3 worldPosition) => Instance?.GetBiome_(worldPosition) ?? Zone.BiomeType.RANDOM;
    Zone.BiomeType GetBiome_(Vector3 worldPosition) => GetZone_(worldPosition)?.Biome ?? Zone.BiomeType.RANDOM;
    #endregion

    #region Providers
    /// <summary>
    /// Dynamic objects are parented to the holding container only during world creation or play. In
    /// any other state this returns null.
    /// </summary>
    public Transform GetParent()
    {
        switch (Game.State)
        {
            case GameState.WORLDCREATION:
            case GameState.PLAYING:
                return SaveDynamicContainer;
        }

        return null;
    }

    /// <summary>
    /// Returns null when the zone has no entry in the lookup. Entries are written by LoadObjects,
    /// SaveZone and OnZoneDownloaded.
    /// </summary>
    public JObject GetZoneData(Zone zone)
    {
        JObject zoneData = null;
        _zoneSavedObjectsLookup.TryGetValue(zone.gameObject.name, out zoneData);
        return zoneData;
    }

    /// <summary>
    /// Terrain.SampleHeight is relative to the terrain, so the fixed Y offset is added back. With
    /// no zone or no terrain the base offset itself is returned.
    /// </summary>
    public float GetHeight(Vector3 worldPosition)
    {
        Zone zone = GetZone(worldPosition);
        if (zone?.Terrain == null)
        {
            return TERRAIN_Y_POSITION;
        }

        return zone.Terrain.SampleHeight(worldPosition) + TERRAIN_Y_POSITION;
    }

    /// <summary>
    /// Same height rule as GetHeight, but keeps the caller's X and Z and replaces only Y.
    /// </summary>
    public Vector3 GetPoint(Vector3 worldPosition)
    {
        Vector3 point = worldPosition;
        Zone zone = GetZone(worldPosition);
        if (zone?.Terrain == null)
        {
            point.y = TERRAIN_Y_POSITION;
            return point;
        }

        point.y = zone.Terrain.SampleHeight(worldPosition) + TERRAIN_Y_POSITION;
        return point;
    }

    public Vector3 GetNormal(Vector3 worldPosition)
    {
        Zone zone = GetZone(worldPosition);
        if (zone?.Terrain == null)
        {
            return Vector3.up;
        }

        // The normal lookup wants 0..1 coordinates. InverseLerp maps the terrain-local offset into
        // that range and clamps it. With a 250 m terrain, a local x of 125 gives 0.5.
        Vector3 localPosition = worldPosition - zone.Terrain.transform.position;
        TerrainData terrainData = zone.Terrain.terrainData;
        return terrainData.GetInterpolatedNormal(
            Mathf.InverseLerp(0, terrainData.size.x, localPosition.x),
            Mathf.InverseLerp(0, terrainData.size.z, localPosition.z));
    }

    /// <summary>
    /// A position counts as in bounds only if a grid zone contains it and that zone's stricter save
    /// bounds also contain it.
    /// </summary>
    public bool InBounds(Vector3 worldPosition)
    {
        Zone zone = GetZone(worldPosition);
        if (zone == null)
        {
            return false;
        }

        return zone.InSaveBounds(worldPosition);
    }
    #endregion

    #region Events
    public event EmptyEventHandler WorldGenerated;

    protected void OnWorldGenerated()
    {
        if (WorldGenerated != null)
        {
            WorldGenerated();
        }
    }

    public event System.Action<Zone> ZoneEntered;

    protected void OnZoneEntered(Zone zone)
    {
        if (ZoneEntered != null)
        {
            ZoneEntered(zone);
        }
    }
    #endregion

    #region Unity
    #region Initialization
    /// <summary>
    /// The download listener is registered here and removed in OnDestroy. Zone data the server
    /// sends can therefore arrive before the world is generated.
    /// </summary>
    void Awake()
    {
        EventManager.AddListener<ZoneDownloadedEvent>(OnZoneDownloaded);
    }
    #endregion
    #endregion

    #region Private Methods
    #region World Generation
    #region Zone Location Functions
    /// <summary>
    /// Generates zone positions from the current seed only when none were loaded. Each stored 2D
    /// point maps x to world X and y to world Z, with height left at 0. Only the first 49 entries
    /// are used.
    /// </summary>
    void LoadZonePositions()
    {
        // if not zone positions are found generate new ones
        if (World.GenerationZonePositons == null)
        {
            World.CreateWorldZonePoints(WORLD_SEED);
            Debug.Log("StrandedWorld::CreateZones:: No Zone Positions Loaded - Creating New World Zone Positions");
        }

        for (int i = 0; i < WORLD_ZONES_SQUARED; i++)
        {
            Vector3 position = Vector3.zero;
            position.x = World.GenerationZonePositons[i].x;
            position.z = World.GenerationZonePositons[i].y;

            _zones[i].transform.position = position;

            // Zone 0 is flagged as the starting island, which keeps it out of shelter placement in
            // IsMapViable.
            if (i == 0)
            {
                _zones[i].IsStartingIsland = true;
            }
        }
    }
    #endregion

    #region Creation & Loading
    /// <summary>
    /// Blocks the calling coroutine until the whole creation sequence has finished.
    /// </summary>
    public float CreateWorld_Async()
    {
        return Timing.WaitUntilDone(CreateWorld());
    }

    public CoroutineHandle CreateWorld()
    {
        return Timing.RunCoroutine(CreateWorld_Sequence());
    }

    /// <summary>
    /// Each yield of 0 waits one frame so the loading text raised just before it can appear before
    /// the heavy step runs.
    /// </summary>
    IEnumerator<float> CreateWorld_Sequence()
    {
        // World heightmaps and zone positions are loaded locally only outside multiplayer.
        if (!Game.Mode.IsMultiplayer())
        {
            EventManager.RaiseEvent(new LoadingProgressChangedEvent("LOADING_PROGRESS_TEXT_LOADING_WORLD"));

            yield return 0;

            LoadWorld();
        }

        EventManager.RaiseEvent(new LoadingProgressChangedEvent("LOADING_PROGRESS_TEXT_LOADING_OBJECTS"));

        yield return 0;

        LoadObjects();

        EventManager.RaiseEvent(new LoadingProgressChangedEvent("LOADING_PROGRESS_TEXT_LOADING_STARTING_ZONE"));

        yield return 0;

        InitializeZones();

        int zoneIndex = 0;
        // The starting zone is the zone whose centre is nearest the world origin, not necessarily
        // index 0.
        var startingZone = FindClosestZone(Vector3.zero, out zoneIndex);

        if (startingZone != null && zoneIndex != -1)
        {
            var zoneData = GetZoneData(startingZone);

            if (zoneData != null)
            {
                startingZone.Enter();

                // The starting zone loads in the faster processing mode. The previous mode is
                // restored afterwards so later streaming keeps its normal pace.
                var savedObjectProcessingMode = _zoneLoader.ObjectProcessingMode;
                _zoneLoader.ObjectProcessingMode = ZoneLoader.EObjectProcessingMode.Faster;

                JObject objectData = zoneData.GetField("Objects");
                // Saved or custom-map objects are loaded and shown as impostors. Otherwise the
                // zone is generated procedurally, impostors are built from the result, and objects
                // are created for it.
                if (objectData != null && !objectData.IsNull())
                {
                    startingZone.LoadImpostors(objectData);
                    yield return _zoneLoader.LoadZone_Async(startingZone, zoneData);
                }
                else
                {
                    _zoneLoader.GenerateZone(startingZone);
                    startingZone.CreateImpostors();
                    yield return _zoneLoader.CreateZoneObjects_Async(startingZone, zoneIndex);
                }

                _zoneLoader.ObjectProcessingMode = savedObjectProcessingMode;
            }
            else
            {
                Debug.LogError("StrandedWorld::LoadAsync:: Something went wrong. No starting zone data was found.");
            }
        }
        else
        {
            Debug.LogError("StrandedWorld::LoadAsync:: Something went wrong. No starting zone was found.");
        }

        // Order matters here. Shelter types must be chosen before zones are flagged, and
        // SetSheltersOnWorldZones reads both the chosen types and the HasShelter flags.
        Initialize_shelterTypes();
        SetShelterOnZones();
        SetSheltersOnWorldZones();

        OnWorldGenerated();
        OnZoneEntered(startingZone);

        // The starting island counts as explored once. Loader events are subscribed only
        // afterwards, so this first load is not also counted as a hop.
        EventManager.RaiseEvent(new AddStatsEvent(0, new Stats
        {
            IslandsExplored = 1
        }));

        SubscribeToZoneLoaderEvents();

        // Polling starts immediately and repeats every 0.3 s until the object is destroyed.
        InvokeRepeating("PollZones", 0, 0.3f);
    }

    void SubscribeToZoneLoaderEvents()
    {
        // Both created and loaded zones go to one handler, so a first-time generation and a reload
        // from save both count as a hop.
        _zoneLoader.CreatedZone += ZoneLoader_LoadedZone;
        _zoneLoader.LoadedZone += ZoneLoader_LoadedZone;
    }

    void UnsubscribeFromZoneLoaderEvents()
    {
        if (_zoneLoader != null)
        {
            _zoneLoader.CreatedZone -= ZoneLoader_LoadedZone;
            _zoneLoader.LoadedZone -= ZoneLoader_LoadedZone;
        }
    }

    /// <summary>
    /// Every load adds one hop. One explored island is added only when the zone was not already
    /// visited.
    /// </summary>
    void ZoneLoader_LoadedZone(Zone zone)
    {
        EventManager.RaiseEvent(new AddStatsEvent(0, new Stats
        {
            IslandsHopped = 1
        }));

        if (!zone.HasVisited)
        {
            EventManager.RaiseEvent(new AddStatsEvent(0, new Stats
            {
                IslandsExplored = 1
            }));
        }
    }

    /// <summary>
    /// The event fields are cleared so subscribers on other objects are not kept alive by this
    /// singleton after it is gone.
    /// </summary>
    protected override void OnDestroy()
    {
        UnsubscribeFromZoneLoaderEvents();

        WorldGenerated = null;
        ZoneEntered = null;

        EventManager.RemoveListener<ZoneDownloadedEvent>(OnZoneDownloaded);

        base.OnDestroy();
    }
    #endregion

    #region World
    /// <summary>
    /// Activates every zone and lowers terrain quality: a higher pixel error gives a coarser mesh,
    /// and a 180 m basemap distance limits full-detail splat rendering.
    /// </summary>
    void InitializeZones()
    {
        for (int i = 0; i < Zones.Length; i++)
        {
            Zone zone = Zones[i];

            zone.gameObject.SetActive(true);

            zone.Terrain.heightmapPixelError = 75;
            zone.Terrain.basemapDistance = 180;

            var zoneData = GetZoneData(zone);
            bool savedDataExists = zoneData != null && !zoneData.IsNull();
        }
    }

    /// <summary>
    /// On failure the error is logged and zones keep whatever layout they had.
    /// </summary>
    void LoadWorld()
    {
        var result = World.LoadWorld();
        if (result.Succeeded)
        {
            ApplyWorldToZones();
        }
        else
        {
            Debug.LogError("StrandedWorld:: Error loading world: " + result.Message);
        }
    }

    /// <summary>
    /// Positions the zones, then copies each map's heights and editor metadata onto the zone at the
    /// same index. The zone seed is simply its index.
    /// </summary>
    public void ApplyWorldToZones()
    {
        LoadZonePositions();

        // -- FillIn
        for (int i = 0; i < WORLD_ZONES_SQUARED; i++)
        {
            var zone = Zones[i];
            var map = World.MapList[i];

            // Apply heights 
            zone.Terrain.terrainData.SetHeights(0, 0, map.HeightmapData);

            zone.ZoneName = map.EditorData.Name;
            zone.Id = map.EditorData.Id;
            zone.Version = map.EditorData.VersionNumber;
            zone.Biome = map.EditorData.Biome;
            zone.IsMapEditor = map.IsCustomMap();
            zone.IsUserMap = map.IsUserMap();

            zone.Seed = i;

            // Apply wave overlay
            Texture2D overlayHeightTexture = WorldTools.CreateHeightMapTexture(zone.Terrain.terrainData);
            Texture2D overlayShoreMaskTexture = WorldTools.CreateShoreMaskTexture(zone.Terrain.terrainData);

            // Only island-like biomes and the carrier get a wave overlay. Both textures are
            // created for every zone regardless.
            if (zone.Biome == Zone.BiomeType.ISLAND ||
                zone.Biome == Zone.BiomeType.ISLAND_SMALL ||
                zone.Biome == Zone.BiomeType.ISLAND_ROCK ||
                zone.Biome == Zone.BiomeType.CARRIER)
            {
                zone.WaveOverlay = AddWaveOverlay(zone.gameObject, overlayHeightTexture, overlayShoreMaskTexture);
            }

            // Moving the save container to the end of the zone's children keeps it after the wave
            // overlay added just above.
            zone.SaveContainer.transform.SetAsLastSibling();
        }
    }

    /// <summary>
    /// Keyed by zone GameObject name, so zone names must be unique or Add throws.
    /// </summary>
    readonly Dictionary<string, JObject> _zoneSavedObjectsLookup = new Dictionary<string, JObject>();
    ZoneLoader _zoneLoader = new ZoneLoader();

    /// <summary>
    /// Rebuilds the lookup from scratch. While playing it reads the save file (or the root passed
    /// in). During world creation it builds fresh entries from the maps.
    /// </summary>
    void LoadObjects(JObject rootData = null)
    {
        _zoneSavedObjectsLookup.Clear();

        if (Game.State == GameState.PLAYING)
        {
            // A root passed in from LoadWorld_Sequence is used as is. Only CreateWorld_Sequence
            // falls back to reading the save file here.
            rootData = rootData ?? SaveManager.LoadSaveFile(Game.Mode);

            var persistentData = SaveManager.GetPersistentData(rootData);
            // A missing persistent section returns silently, which leaves the lookup empty and
            // every zone to be generated fresh.
            if (persistentData == null || persistentData.IsNull())
            {
                return;
            }

            JObject strandedWorldData = persistentData.GetField("StrandedWorld");
            if (strandedWorldData == null || strandedWorldData.IsNull())
            {
                Debug.LogError("StrandedWorld data is null or empty.");
                return;
            }

            JObject zonesDataJObject = strandedWorldData.GetField("Zones");
            if (zonesDataJObject == null || zonesDataJObject.IsNull())
            {
                Debug.LogError("Zones data is null or empty.");
                return;
            }

            for (int i = 0; i < WORLD_ZONES_SQUARED; i++)
            {
                Zone zone = Zones[i];
                Map map = World.MapList[i];

                // Saved zones are matched to grid slots by position in the array, not by name.
                JObject zoneData = zonesDataJObject.Children[i];

                string savedMapId = zoneData.GetField("Id").GetValue<string>();
                int savedMapVersion = zoneData.GetField("Version").GetValue<int>();

                // If the map in this slot changed id or version since the save, the saved entry is
                // discarded and replaced with the map's fresh data. Objects are kept only for
                // custom maps, and the old discovery and attributes are lost.
                if (map.EditorData.Id != savedMapId || map.EditorData.VersionNumber != savedMapVersion)
                {
                    JObject freshZoneData = new JObject();

                    freshZoneData.AddField("Name", map.EditorData.Name);
                    freshZoneData.AddField("Id", map.EditorData.Id);
                    freshZoneData.AddField("Version", (float)map.EditorData.VersionNumber);

                    if (map.IsCustomMap())
                    {
                        freshZoneData.AddField("Objects", map.ObjectData);
                    }

                    zoneData = freshZoneData;
                }

                JObject discoveryField = zoneData.GetField("Discovered");
                if (discoveryField != null)
                {
                    bool discoveryValue = discoveryField.GetValue<bool>();
                    zone.HasVisited = discoveryValue;
                }

                JObject zoneAttributesField = zoneData.GetField("Attributes");
                if (zoneAttributesField != null)
                {
                    SavingUtilities.Load(zone.Attributes, zoneAttributesField);
                }

                JObject zoneObjectsField = zoneData.GetField("Objects");
                if (zoneObjectsField != null && !zoneObjectsField.IsNull())
                {
                    // Saved objects let the impostor pass rebuild billboards from data instead of
                    // generating the zone.
                    zone.HasObjectsForBillboard = true;
                }

                _zoneSavedObjectsLookup.Add(zone.gameObject.name, zoneData);
            }

            // check for what should be our nml data
            if (zonesDataJObject.Children.Count == WORLD_ZONES_SQUARED + 1)
            {
                JObject nmlZoneData = zonesDataJObject.GetZoneData(_nmlZone.Id);
                if (nmlZoneData.IsValid())
                {
                    _zoneSavedObjectsLookup.Add(_nmlZone.gameObject.name, nmlZoneData);
                }
            }

            LoadShelterData(strandedWorldData);
        }
        else if (Game.State == GameState.WORLDCREATION)
        {
            // World creation seeds entries with name, id and version only. Custom maps also carry
            // their authored objects, which makes those zones load rather than generate.
            for (int i = 0; i < WORLD_ZONES_SQUARED; i++)
            {
                Zone zone = Zones[i];
                Map map = World.MapList[i];

                JObject zoneData = new JObject();

                zoneData.AddField("Name", map.EditorData.Name);
                zoneData.AddField("Id", map.EditorData.Id);
                zoneData.AddField("Version", (float)map.EditorData.VersionNumber);

                if (map.IsCustomMap())
                {
                    zoneData.AddField("Objects", map.ObjectData);
                    zone.HasObjectsForBillboard = true;
                }

                _zoneSavedObjectsLookup.Add(zone.gameObject.name, zoneData);
            }
        }
    }

    /// <summary>
    /// Reads pairs "Shelter1".."Shelter3" (type) with "ShelterN_zone" (zone index) plus a "Wollie"
    /// zone index. A pair with either value missing stays -1 and does not mark any zone.
    /// </summary>
    void LoadShelterData(JObject strandedWorldData)
    {
        // reset shelters array
        var sheltersOnWorld = new[] { -1, -1, -1 };
        var sheltersZone = new[] { -1, -1, -1 };
        int wollieZone = -1;
        JObject shelterData = strandedWorldData.GetField("Shelters");
        if (shelterData != null)
        {
            JObject subData = null;
            // Runs for i = 1..3 so the keys match the 1-based names written by Save.
            for (int i = 1; i < _shelters.Length + 1; i++) // +1 due to shelter indexes starting at 1
            {
                int shelter = -1;
                int zone = -1;

                subData = shelterData.GetField("Shelter" + i);
                if (subData != null)
                    shelter = subData.GetValue<int>();

                subData = shelterData.GetField("Shelter" + i + "_zone");
                if (subData != null)
                    zone = subData.GetValue<int>();

                if (shelter == -1 || zone == -1)
                {
                    Debug.LogError("Load: Shelter " + i + "Data Not Found. Possible Old Save.");
                    continue;
                }

                sheltersOnWorld[i - 1] = shelter;
                sheltersZone[i - 1] = zone;
            }

            subData = shelterData.GetField("Wollie");
            if (subData != null)
                wollieZone = subData.GetValue<int>();

            if (wollieZone == -1)
            {
                Debug.LogError("Load: Wollie Data Not Found. Possible Old Save.");
            }

            // Assign saved shelter data
            for (int i = 0; i < _shelters.Length; i++)
            {
                int zoneIndex = sheltersZone[i];
                _shelters[i] = sheltersOnWorld[i];
                if (_shelters[i] != -1)
                {
                    Zones[zoneIndex].HasShelter = true;
                    Zones[zoneIndex].ShelterType = _shelters[i];
                }
            }

            if (wollieZone != -1)
            {
                Zones[wollieZone].HasWollie = true;
            }
        }
        else
        {
            Debug.LogError("StrandedWorld::Load: Old Save Detected. Shelter Data not found.");
        }
    }

    /// <summary>
    /// Skipped while the zone loader is mid-generation or a level load or server join is running,
    /// so streaming never overlaps those. Each zone's terrain object is enabled only while some
    /// player is within the impostor release range.
    /// </summary>
    void PollZones()
    {
        if (_zoneLoader.IsGenerating || LevelLoader.IsLoading() || LevelLoader.IsServerJoinInProgress)
        {
            return;
        }

        for (int i = 0; i < Zones.Length; i++)
        {
            Zone zone = Zones[i];

            bool playerInViewRange = PlayerRegistry.AllPlayers.Any_NonAlloc(InImpostorViewRange, zone);
            zone.Terrain.gameObject.SetActive(playerInViewRange);

            PollImposters(zone);
            PollZone(zone);
        }
    }

    /// <summary>
    /// Only unloaded zones use impostors. They are built once a player comes within 1000 m and
    /// released only when every player is beyond about 1000.8 m (squared 1,000,000 plus the 1,600
    /// buffer). The gap stops a player at the boundary from rebuilding them every poll.
    /// </summary>
    void PollImposters(Zone zone)
    {
        if (zone.Loaded)
            return;

        if (!zone.Billboarding &&
            PlayerRegistry.AllPlayers.Any_NonAlloc(InImpostorLoadingRange, zone))
        {
            // Zones with saved objects build impostors from that data. Others are generated
            // procedurally first, and impostors are made only if generation reports success.
            if (zone.HasObjectsForBillboard)
            {
                JObject objectData = GetZoneData(zone).GetField("Objects");
                if (objectData != null && !objectData.IsNull())
                {
                    zone.LoadImpostors(objectData);
                }
            }
            else if (_zoneLoader.GenerateZone(zone))
            {
                zone.CreateImpostors();
            }
        }
        else if (zone.Billboarding &&
                    !PlayerRegistry.AllPlayers.Any_NonAlloc(InImpostorViewRange, zone))
        {
            zone.ReleaseImpostors();
        }
    }

    void PollZone(Zone zone)
    {
        PollUnload(zone);
    }

    /// <summary>
    /// A loaded zone with no player inside 250 m is saved and unloaded, and that poll ends there,
    /// so a zone is never unloaded and reloaded in the same pass.
    /// </summary>
    void PollUnload(Zone zone)
    {
        if (zone.Loaded &&
            !PlayerRegistry.AllPlayers.Any_NonAlloc(InZoneUnLoadingBounds, zone))
        {
            SaveZone(zone);

            // The server pushes the fresh zone data to clients. The zone index fits a byte because
            // the grid has 49 zones.
            if (Game.Mode.IsServer())
            {
                var mzs = MultiplayerZoneSync.Instance;
                if (mzs is null) return;

                mzs.SendZone((byte)GetZoneId(zone), _zoneSavedObjectsLookup[zone.gameObject.name]);
            }

            return;
        }

        PollLoad(zone);
    }

    void PollLoad(Zone zone)
    {
        if (!zone.Loaded &&
            PlayerRegistry.AllPlayers.Any_NonAlloc(InZoneLoadingBounds, zone))
        {
            LoadZone(zone);
        }
    }

    /// <summary>
    /// Serializes a zone's saveable objects into the lookup and optionally destroys them. Time is
    /// frozen for the duration so physics cannot move objects between the bounds checks and
    /// serialization, and the previous scales are restored at the end.
    /// </summary>
    private void SaveZone(Zone zone, bool destroy = true, bool hardSave = false, bool handleOufOfGameBounds4SaveDynamicContainer = true)
    {
        float savedTimeScale = Time.timeScale;
        float savedfixedDeltaTime = Time.fixedDeltaTime;

        Time.fixedDeltaTime = 0;
        Time.timeScale = 0;
        // -- SaveablePrefabs.
        JObject zoneData = new JObject();
        JObject zoneSaveablePrefabs = new JObject();

        var saveablePrefabsinZone = zone.SaveContainer.GetComponentsInChildren<SaveablePrefab>(true);
        // Furthest-first ordering means objects near the zone edge are serialized before central
        // ones.
        OrderByFurthestFromPoint(saveablePrefabsinZone, zone.transform.position);

        for (int i = 0; i < saveablePrefabsinZone.Length; i++)
        {
            SaveablePrefab sp = saveablePrefabsinZone[i];

            // Inactive objects and objects outside the vertical game bounds are not saved.
            if (!sp.gameObject.activeInHierarchy || IsOutOfGameBounds(sp.transform.position))
                continue;

            // Only the master reparents and serializes. Other peers still destroy their copies
            // when destroy is set, so the master's data is the one kept.
            if (zone.InSaveBounds(sp.transform.position))
            {
                if (Game.Mode.IsMaster())
                {
                    ParentObjectToTransform(sp, zone.SaveContainer);

                    JObject prefabData = SavingUtilities.SavePrefabToJObject(sp);
                    if (prefabData != null)
                    {
                        zoneSaveablePrefabs.Add(prefabData);
                    }
                }

                if (destroy)
                {
                    MultiplayerMng.Destroy(sp, DestroyDelay.NOW);
                }
            }
            else
            {
                // Objects that drifted outside this zone's save bounds move to the holding
                // container so they survive this zone's unload.
                ParentObjectToTransform(sp, SaveDynamicContainer);
            }
        }

        SaveablePrefab[] saveablePrefabsinSaveDynamicContainer = null;
        // Second pass: objects waiting in the holding container that now sit inside this zone's
        // save bounds are claimed and saved with it.
        if (SaveDynamicContainer != zone.SaveContainer)
        {
            saveablePrefabsinSaveDynamicContainer = SaveDynamicContainer.GetComponentsInChildren<SaveablePrefab>(true);
            for (int i = 0; i < saveablePrefabsinSaveDynamicContainer.Length; i++)
            {
                SaveablePrefab sp = saveablePrefabsinSaveDynamicContainer[i];

                if (!sp.gameObject.activeInHierarchy || IsOutOfGameBounds(sp.transform.position))
                    continue;

                if (zone.InSaveBounds(sp.transform.position))
                {
                    if (Game.Mode.IsMaster())
                    {
                        ParentObjectToTransform(sp, zone.SaveContainer);

                        JObject prefabData = SavingUtilities.SavePrefabToJObject(sp);
                        if (prefabData != null)
                        {
                            zoneSaveablePrefabs.Add(prefabData);
                        }
                    }

                    if (destroy)
                    {
                        MultiplayerMng.Destroy(sp, DestroyDelay.NOW);
                    }

                    continue;
                }
            }
        }

        if (Game.Mode.IsMaster())
        {
            try
            {
                // Objects above 300 or below -25 are destroyed late. Failures are logged rather
                // than thrown, so the zone data below is still written.
                HandleOutOfGameBounds(saveablePrefabsinZone);
                if (handleOufOfGameBounds4SaveDynamicContainer)
                    HandleOutOfGameBounds(saveablePrefabsinSaveDynamicContainer);
            }
            catch (Exception e)
            {
                Debug.LogError($"Error in SaveZone.HandleOutOfGameBounds: {e.Message}\n{e.StackTrace}");
            }

            zoneData.AddField("Name", zone.gameObject.name);
            zoneData.AddField("Id", zone.Id);
            zoneData.AddField("Version", (float)zone.Version);
            // Version is written as a float. LoadObjects reads it back as an int and compares it
            // with the map version to decide whether the save still applies.
            zoneData.AddField("Discovered", zone.HasVisited);

            JObject attributes = SavingUtilities.Save(zone.Attributes);

            if (attributes != null)
            {
                zoneData.AddField("Attributes", attributes);
            }

            zoneData.AddField("Objects", zoneSaveablePrefabs);

            // Adds the key first if missing, then overwrites, so the entry exists whether or not
            // LoadObjects created it.
            if (!_zoneSavedObjectsLookup.ContainsKey(zone.gameObject.name))
            {
                _zoneSavedObjectsLookup.Add(zone.gameObject.name, null);
            }
            _zoneSavedObjectsLookup[zone.gameObject.name] = zoneData;
        }

        // A hard save (from Save) keeps the zone entered and loaded. A normal save exits it and
        // marks it for impostors from saved data.
        if (!hardSave)
        {
            zone.Exit();
            zone.HasObjectsForBillboard = true;

            zone.Loaded = false;
        }

        Time.fixedDeltaTime = savedfixedDeltaTime;
        Time.timeScale = savedTimeScale;

        _lastSavePosition = zone.transform.position;
    }

    Vector3 _lastSavePosition;
    Vector3 _playerPosition;

    /// <summary>
    /// Replaces the stored data for the grid zone at the downloaded index, so the next load of that
    /// zone uses the server's objects.
    /// </summary>
    void OnZoneDownloaded(ZoneDownloadedEvent @event)
    {
        int id = @event.ZoneId;

        _zoneSavedObjectsLookup[Zones[id].gameObject.name] = @event.Zone;
    }

    /// <summary>
    /// Zones with saved objects are loaded from data. Zones without them, including zones with no
    /// entry at all, are created procedurally.
    /// </summary>
    void LoadZone(Zone zone)
    {
        var zoneData = GetZoneData(zone);

        JObject objectData = zoneData?.GetField("Objects");
        if (objectData != null && !objectData.IsNull())
        {
            _zoneLoader.LoadZone(zone, zoneData);
        }
        else
        {
            _zoneLoader.CreateZone(zone);
        }
    }
    #endregion

    #region Gameplay
    /// <summary>
    /// Static, so the chosen shelter types are shared across instances and persist between worlds
    /// until reset or reloaded.
    /// </summary>
    static int[] _shelters = new int[] { -1, -1, -1 };

    /// <summary>
    /// Picks three distinct shelter types from 0..7 with a generator seeded by the world seed, so
    /// the same seed always gives the same three. The array is reset to -1 first so values from a
    /// previous world do not block the duplicate check.
    /// </summary>
    void Initialize_shelterTypes()
    {
        for (int i = 0; i < _shelters.Length; i++)
        {
            _shelters[i] = -1;
        }

        System.Random random = new System.Random(WORLD_SEED);
        int shelterIndex = 0;
        for (int i = 0; i < _shelters.Length; i++)
        {
            int r;
            do
            {
                // Next(0, 8) never returns -1, so -1 safely marks a rejected duplicate and forces
                // another draw.
                r = random.Next(0, 8);
                for (int j = 0; j < _shelters.Length; j++)
                {
                    if (r == _shelters[j])
                    {
                        r = -1;
                        break;
                    }
                }
            } while (r == -1);

            _shelters[shelterIndex] = r;
            shelterIndex++;
        }
    }

    /// <summary>
    /// Clears all shelter flags, then picks up to three distinct viable zone indices using the zone
    /// loader's random stream, and places the one Wollie among them. With no viable zones it
    /// returns early and no Wollie is placed.
    /// </summary>
    void SetShelterOnZones()
    {
        for (int i = 0; i < Zones.Length; i++)
        {
            Zones[i].HasShelter = false;
        }

        int numberOfShelters = CountViableMaps();
        if (numberOfShelters == 0)
        {
            return;
        }

        var sheltersOnWorld = new List<int>(numberOfShelters);

        // Redraws until enough distinct viable indices are found. The count was capped at the
        // number of viable zones, so enough candidates always exist.
        for (int i = 0; i < numberOfShelters;)
        {
            int randomIndex = _zoneLoader.Random.Next(0, Zones.Length);
            if (sheltersOnWorld.Contains(randomIndex) || !IsMapViable(randomIndex))
                continue;

            sheltersOnWorld.Add(randomIndex);
            i++;
        }

        for (int i = 0; i < sheltersOnWorld.Count; i++)
        {
            Zones[sheltersOnWorld[i]].HasShelter = true;
        }

        SetWollieOnShelterZone(sheltersOnWorld);
    }

    /// <summary>
    /// A zone is viable when it is not a custom editor map, not the starting island, not already
    /// holding a shelter, and its id does not contain the internal mission marker.
    /// </summary>
    bool IsMapViable(int randIndex)
    {
        // only add shelter to maps if the map is a mission type or original branding maps
        // cant exclude original branding maps by their biome so using the id here
        return Zones[randIndex].IsMapEditor == false &&
        Zones[randIndex].IsStartingIsland == false &&
        Zones[randIndex].HasShelter == false &&
        !Zones[randIndex].Id.Contains("INTERNAL_MISSION");
    }

    int CountViableMaps()
    {
        var viableMapCount = 0;
        for (int i = 0; i < Zones.Length; i++)
        {           
            // only add shelter to maps if the map is a mission type or original branding maps
            // cant exclude original branding maps by their biome so using the id here
            if (IsMapViable(i))
            {
                viableMapCount++;
            }
        }

        return System.Math.Min(_shelters.Length, viableMapCount); //will cap number of shelters to 3 or map count            
                      
    }

    /// <summary>
    /// Hands out shelter types in zone index order, so the lowest-indexed shelter zone gets the
    /// first type. ShelterCount records how many were assigned, at most three.
    /// </summary>
    void SetSheltersOnWorldZones()
    {
        int shelterTypeIndex = 0;
        for (int i = 0; i < Zones.Length; i++)
        {
            if (Zones[i].HasShelter)
            {
                Zones[i].ShelterType = _shelters[shelterTypeIndex];
                shelterTypeIndex++;

                if (shelterTypeIndex >= _shelters.Length) { break; }
            }
        }
        ShelterCount = shelterTypeIndex;
    }

    /// <summary>
    /// Picks one of the shelter zones at random. The caller returns early when there are no
    /// shelters, so the list is never empty here.
    /// </summary>
    void SetWollieOnShelterZone(List<int> sheltersOnWorld)
    {
        int auxIndex = _zoneLoader.Random.Next(0, sheltersOnWorld.Count); //randnum 0,sheltersOnWorld.count
        Zones[sheltersOnWorld[auxIndex]].HasWollie = true;
    }
    #endregion

    #region Utility
    /// <summary>
    /// Exchange sort that leaves the array ordered by descending squared distance from the point.
    /// Pairs where either object cannot be reordered are skipped, so those objects keep their
    /// positions.
    /// </summary>
    static void OrderByFurthestFromPoint(SaveablePrefab[] arr, Vector3 point)
    {
        for (int i = 0; i < arr.Length - 1; i++)
        {
            for (int j = i + 1; j < arr.Length; j++)
            {
                SaveablePrefab sp1 = arr[i];
                SaveablePrefab sp2 = arr[j];

                if (!sp1.CanReorder || !sp2.CanReorder)
                {
                    continue;
                }

                float dist1 = (point - sp1.transform.position).sqrMagnitude;
                float dist2 = (point - sp2.transform.position).sqrMagnitude;

                if (dist1 < dist2)
                {
                    arr[i] = sp2;
                    arr[j] = sp1;
                }
            }
        }
    }

    Zone FindClosestZone(Vector3 position)
    {
        int index = 0;
        return FindClosestZone(position, out index);
    }

    /// <summary>
    /// Compares full 3D distance to each zone centre and returns the strict nearest. Ties keep the
    /// lower index. index stays -1 and null is returned when there are no zones.
    /// </summary>
    Zone FindClosestZone(Vector3 position, out int index)
    {
        index = -1;
        Zone nearestZone = null;
        float nearestDist3D = float.PositiveInfinity;

        for (int i = 0; i < Zones.Length; i++)
        {
            float dist3D = Vector3.Distance(position, Zones[i].transform.position);

            if (dist3D < nearestDist3D)
            {
                nearestDist3D = dist3D;
                nearestZone = Zones[i];
                index = i;
            }
        }

        return nearestZone;
    }

    /// <summary>
    /// Matches against zone Id exactly. Returns the first match, or null.
    /// </summary>
    public Zone FindZone(string name)
    {
        Zone result = null;

        for (int i = 0; i < Zones.Length; i++)
        {
            if (Zones[i].Id.Equals(name))
            {
                result = Zones[i];
                break;
            }
        }

        return result;
    }

    public Zone FindEndGameZone()
    {
        Zone result = null;

        for (int i = 0; i < Zones.Length; i++)
        {
            if (Zones[i].Id.Equals("INTERNAL_MISSION_3"))
            {
                result = Zones[i];
                break;
            }
        }

        return result;
    }
    #endregion

    #region Utility 
    /// <summary>
    /// Uses distance on the XZ plane only, so player height does not affect load or unload.
    /// </summary>
    bool InZoneUnLoadingBounds(IPlayer player, Zone zone)
    {
        Vector2 playerPosition = new Vector2(player.transform.position.x, player.transform.position.z);
        Vector2 zonePosition = new Vector2(zone.transform.position.x, zone.transform.position.z);

        return Vector2.Distance(playerPosition, zonePosition) < ZONE_UNLOAD_DISTANCE;
    }

    bool InZoneLoadingBounds(IPlayer player, Zone zone)
    {
        Vector2 playerPosition = new Vector2(player.transform.position.x, player.transform.position.z);
        Vector2 zonePosition = new Vector2(zone.transform.position.x, zone.transform.position.z);

        return Vector2.Distance(playerPosition, zonePosition) < ZONE_LOAD_DISTANCE;
    }

    bool InImpostorLoadingRange(IPlayer player, Zone zone)
    {
        return Vector3Tools.SqrDistanceOnAxis(player.transform.position, zone.transform.position, Vector3Tools.xz) <
                (IMPOSTOR_VIEW_DISTANCE * IMPOSTOR_VIEW_DISTANCE);
    }

    bool InImpostorViewRange(IPlayer player, Zone zone)
    {
        return Vector3Tools.SqrDistanceOnAxis(player.transform.position, zone.transform.position, Vector3Tools.xz) <
                (SQR_IMPOSTOR_VIEW_DISTANCE + SQR_LOADING_BUFFER);
    }


    /// <summary>
    /// BaseObjects with parenting enabled are detached and go through their own parenting call.
    /// BaseObjects that cannot be parented are left where they are. Any other saveable is
    /// reparented directly.
    /// </summary>
    void ParentObjectToTransform(SaveablePrefab sp, Transform parent)
    {
        var baseObj = sp as BaseObject;

        if (baseObj != null)
        {
            if (baseObj.CanParent)
            {
                baseObj.transform.parent = null;
                baseObj.TransformParent = parent;
                baseObj.Parent();
            }
            return;
        }

        sp.transform.parent = parent;
    }

    /// <summary>
    /// Builds a child overlay at the zone origin covering 250 by 250. The height, normal and foam
    /// layers each use the shore texture as the image and the height texture as the wave mask. The
    /// clip layer uses only the shore texture.
    /// </summary>
    AddWaveOverlay AddWaveOverlay(GameObject zone, Texture2D height, Texture2D shore)
    {
        AddWaveOverlay component;

        GameObject go = new GameObject("WaveOverlay");
        go.transform.parent = zone.transform;
        go.transform.localPosition = Vector3.zero;
        component = go.AddComponent<AddWaveOverlay>();
        component.width = ZONE_SIZE_HALF;
        component.height = ZONE_SIZE_HALF;

        component.heightTexture = new OverlayHeightTexture();
        component.heightTexture.tex = shore;
        component.heightTexture.mask = height;
        component.heightTexture.alpha = 0;
        component.heightTexture.maskMode = Ceto.OVERLAY_MASK_MODE.WAVES;
        component.heightTexture.maskAlpha = .9f;
        component.normalTexture = new OverlayNormalTexture();
        component.normalTexture.tex = shore;
        component.normalTexture.mask = height;
        component.normalTexture.alpha = 0;
        component.normalTexture.maskAlpha = .4f;
        component.normalTexture.maskMode = Ceto.OVERLAY_MASK_MODE.WAVES;
        component.foamTexture = new OverlayFoamTexture();
        component.foamTexture.tex = shore;
        component.foamTexture.mask = height;
        component.foamTexture.alpha = .4f;
        component.foamTexture.maskMode = Ceto.OVERLAY_MASK_MODE.WAVES;
        component.clipTexture = new OverlayClipTexture();
        component.clipTexture.tex = shore;
        component.clipTexture.ignoreQuerys = true; //! This is important to allow boats to see the islands

        return component;
    }

    /// <summary>
    /// Masks the tick count to a non-negative value and keeps at most its first eight digits, so
    /// the result always fits in an int. A tick count of 1234567890 gives 12345678.
    /// </summary>
    public static int GetRandowWorldSeed()
    {
        string time = (Environment.TickCount & Int32.MaxValue).ToString();
        int seed = Int32.Parse(time.Substring(0, Mathf.Min(time.Length, 8)));
        return seed;
    }

    public static void SetRandomWorldSeed()
    {
        SetWorldSeed(0);
    }

    /// <summary>
    /// A seed of 0 means "random", so 0 itself can never be a custom seed.
    /// </summary>
    public static void SetWorldSeed(int seed)
    {
        if (seed == 0)
        {
            LOCAL_WORLD_SEED = GetRandowWorldSeed();
            Debug.Log("StrandedWorld::SetWorldSeed:: Random [" + LOCAL_WORLD_SEED + "]");
            return;
        }

        LOCAL_WORLD_SEED = seed;
        Debug.Log("StrandedWorld::SetWorldSeed:: Custom [" + LOCAL_WORLD_SEED + "]");
    }

    /// <summary>
    /// Only the first eight characters are parsed. "123456789" becomes 12345678. Text that does not
    /// parse leaves the seed at 0, which falls through to a random seed.
    /// </summary>
    public static void SetWorldSeed(string seedValue)
    {
        if (string.IsNullOrEmpty(seedValue))
        {
            SetWorldSeed(0);
            return;
        }

        string seedString = seedValue.Substring(0, Mathf.Min(seedValue.Length, 8));
        int seed = 0;

        if (!int.TryParse(seedString, out seed))
        {
            Debug.LogWarning("StrandedWorld::SetWorldSeed:: Could not parse seed value. Seed likely contains invalid characters.");
        }

        SetWorldSeed(seed);
    }
    #endregion

    public static GameObject AddDebugAxis(Vector3 position, Quaternion rotation)
    {
        return null;
    }

    public static GameObject AddDebugAxis(Vector3 position, Quaternion rotation, string text)
    {
        return null;
    }

    #region Generate Seed
    /// <summary>
    /// Derives a per-position generator from the angle (in whole degrees) and distance (in whole
    /// metres) of the point around the origin on the XZ plane, scaled by addedValue + 1. At (0, y,
    /// 100) with addedValue 0, the angle is 90 and the distance 100, giving WORLD_SEED + 190. With
    /// addedValue 1 it gives WORLD_SEED + 380.
    /// </summary>
    public System.Random GenerateLocalSeed(Vector3 objectPosition, int addedValue = 0)
    {
        Vector3 inTheMiddle = Vector3.zero;
        Vector3 objectPositionMod = new Vector3(objectPosition.x, 0, objectPosition.z);
        float objectAngle = Mathf.Atan2(objectPositionMod.z - inTheMiddle.z, objectPositionMod.x - inTheMiddle.x) * 180.0f / Mathf.PI;
        int objectDistance = (int)Vector3.Distance(inTheMiddle, objectPositionMod);

        addedValue++;

        return new System.Random(WORLD_SEED + ((int)objectAngle + objectDistance) * addedValue);
    }
    #endregion
    #endregion
    #endregion

    #region Save / Load
    public JObject Save()
    {
        JObject data = new JObject();

        // -- Save world seeds
        data.AddField("WorldSeed", JSerializer.Serialize(WORLD_SEED));

        // -- Save Players Save Data
        JObject allPlayersData = new JObject();
        for (int i = 0; i < PlayerRegistry.AllPlayers.Count; i++)
        {
            var player = PlayerRegistry.AllPlayers[i];

            var singlePlayerData = new JObject();
            singlePlayerData.AddField("Position", JSerializer.Serialize(player.transform.position));
            // Players outside every grid zone are stored with the extra zone's id.
            singlePlayerData.AddField("ZoneId", JSerializer.Serialize(GetZone(player.transform.position, true).Id));
            allPlayersData.Add(singlePlayerData);
        }

        data.AddField("PlayersData", allPlayersData);

        // -- Save World & Zones
        // try save all our zones. might be active or inactive.
        foreach (Zone zone in Zones)
        {
            if (zone.Loaded)
            {
                SaveZone(zone, false, true, false);
            }
        }

        // try to save our nml zone if there are objects.
        if (_nmlZone.SaveContainer.childCount != 0)
        {
            SaveZone(_nmlZone, false, true, true);
        }
        else
        {
            HandleOutOfGameBounds_SaveDynamicContainer();
        }

        // save zone data
        JObject zones = new JObject();
        // Zone entries are written in grid order with the extra zone last, which is the order and
        // the 50-entry count that LoadObjects expects.
        for (int i = 0; i < WORLD_ZONES_SQUARED; i++)
        {
            zones.Add(GetZoneData(Zones[i]));
        }

        var nmlZoneData = GetZoneData(_nmlZone);
        if (nmlZoneData.IsValid())
        {
            zones.Add(nmlZoneData);
        }

        data.AddField("Zones", zones);

        data.AddField("ShelterCount", JSerializer.Serialize(ShelterCount));
        // Save shelter data

        JObject shelterData = new JObject();

        // Keys start at "Shelter1", matching the 1-based loop in LoadShelterData.
        int sheltersInWorld = 1;//not 0 indexed for zone parsing to be backwards compatible
        int wollieZone = -1;

        for (int i = 0; i < Zones.Length; i++)
        {
            Zone zone = Zones[i];

            if (zone.HasShelter)
            {
                shelterData.AddField("Shelter" + sheltersInWorld, zone.ShelterType);
                shelterData.AddField("Shelter" + sheltersInWorld + "_zone", i);
                sheltersInWorld++;
            }

            if (zone.HasWollie)
            {
                wollieZone = i;
            }
        }

        shelterData.AddField("Wollie", wollieZone);

        data.AddField("Shelters", shelterData);

        return data;
    }


    public void Load(JObject data)  //!!! !Do not remove needed for Interface
    {

    }
    #endregion
    #region Prefab Loading

    public float LoadWorld_Async(JObject rootData, JObject data)
    {
        return Timing.WaitUntilDone(LoadWorld(rootData, data));
    }

    CoroutineHandle LoadWorld(JObject rootData, JObject data)
    {
        return Timing.RunCoroutine(LoadWorld_Sequence(rootData, data));
    }

    /// <summary>
    /// Mirrors the creation sequence but restores a save. The shelter count comes from the file,
    /// and the zones that held players are loaded instead of the zone nearest the origin.
    /// </summary>
    public IEnumerator<float> LoadWorld_Sequence(JObject rootData, JObject data)
    {
        if (!Game.Mode.IsMultiplayer())
        {
            EventManager.RaiseEvent(new LoadingProgressChangedEvent("LOADING_PROGRESS_TEXT_LOADING_WORLD"));

            yield return 0;

            LoadWorld();
        }

        EventManager.RaiseEvent(new LoadingProgressChangedEvent("LOADING_PROGRESS_TEXT_LOADING_OBJECTS"));

        yield return 0;

        LoadObjects(rootData);

        EventManager.RaiseEvent(new LoadingProgressChangedEvent("LOADING_PROGRESS_TEXT_LOADING_CURRENT_ZONE"));

        yield return 0;

        InitializeZones();

        // If we're loading, we're gonna set the shelterCount to actual count instead of recalculating (which can change).
        var shelterCountField = data.GetField("ShelterCount");
        if (shelterCountField != null)
        {
            ShelterCount = shelterCountField.GetValue<int>();
        }

        JObject playersData = data.GetField("PlayersData");
        if (playersData != null && !playersData.IsNull())
        {
            for (int i = 0; i < playersData.Children.Count; i++)
            {
                var positionField = playersData.Children[i].GetField("Position");
                if (positionField != null)
                {
                    var position = JSerializer.Deserialize<Vector3>(positionField);

                    // Each saved player position loads its zone, falling back to the extra zone
                    // for positions outside the grid. Zones already loaded return immediately.
                    yield return LoadStartingZone(position, true);
                }
            }
        }
        else
        {
            // Saves without a player list carry one legacy player position, which is read through
            // the legacy helper.
            Vector3 posOfOldPlayerInTrueOldSave_NeedsRenamingWhenLookingForNmlsCoop;
            if (LegacyUtilities.LoadStrandedWorldPlayerPosition_PreCoop(data, out posOfOldPlayerInTrueOldSave_NeedsRenamingWhenLookingForNmlsCoop))
            {
                yield return LoadStartingZone(posOfOldPlayerInTrueOldSave_NeedsRenamingWhenLookingForNmlsCoop);
            }
        }

        // The extra zone is loaded when it has saved data and no player position already loaded
        // it.
        if (!_nmlZone.Loaded && GetZoneData(_nmlZone).IsValid()) {
            yield return LoadStartingZone(_nmlZone);
        }

        OnWorldGenerated();
        SubscribeToZoneLoaderEvents();
        // Unlike creation, the first poll is delayed by one interval.
        InvokeRepeating("PollZones", 0.3f, 0.3f);
        Debug.Log("StrandedWorld::LoadWorld_Sequence:: Loaded world.");
    }

    float LoadStartingZone(Vector3 position, bool fallbackToNml = false)
    {
        Zone zone = GetZone(position, fallbackToNml);
        return LoadStartingZone(zone);
    }

    /// <summary>
    /// Returns a wait value that blocks the calling coroutine until the zone's load coroutine ends.
    /// Returns 0 for a missing or already loaded zone, so the caller simply continues.
    /// </summary>
    float LoadStartingZone(Zone zone)
    {
        if (zone != null)
        {
            if (!zone.Loaded)
            {
                return Timing.WaitUntilDone(Timing.RunCoroutine(LoadStartingZone_Sequence(zone)));
            }
        }
        else
        {
            Debug.LogError($"StrandedWorld::LoadStartingZone:: Something went wrong. No zone was found.");
        }

        return 0;
    }

    /// <summary>
    /// Only zones with saved objects are loaded here. A zone whose data has no objects is entered
    /// but not populated, and ZoneEntered is not raised for it.
    /// </summary>
    IEnumerator<float> LoadStartingZone_Sequence(Zone zone)
    {
        var zoneData = GetZoneData(zone);

        if (zoneData != null)
        {
            zone.Enter();

            JObject objectData = zoneData.GetField("Objects");
            if (objectData != null && !objectData.IsNull())
            {
                var savedObjectProcessingMode = _zoneLoader.ObjectProcessingMode;
                _zoneLoader.ObjectProcessingMode = ZoneLoader.EObjectProcessingMode.Faster;

                zone.LoadImpostors(objectData);
                yield return _zoneLoader.LoadZone_Async(zone, zoneData);

                OnZoneEntered(zone);

                _zoneLoader.ObjectProcessingMode = savedObjectProcessingMode;
            }
            else
            {
                Debug.LogError($"StrandedWorld::LoadStartingZone_Sequence:: Zone [{zone.ZoneName}] [Objects] field is null or empty.");
            }
        }
        else
        {
            Debug.LogError($"StrandedWorld::LoadStartingZone_Sequence:: Something went wrong. Zone [{zone.ZoneName}] data is null or empty.");
        }
    }

    /// <summary>
    /// Game bounds are vertical only: above 300 or below -25 is out. y = -30 is out and y = 0 is
    /// in.
    /// </summary>
    bool IsOutOfGameBounds(Vector3 position) => position.y > 300 || position.y < -25;

    bool HandleOutOfGameBounds(SaveablePrefab saveable)
    {
        if (IsOutOfGameBounds(saveable.transform.position))
        {
            MultiplayerMng.Destroy(saveable, DestroyDelay.LATE);
            return true;
        }

        return false;
    }
    /// <summary>
    /// Tolerates a null array and skips null, destroyed or inactive entries. The rest are destroyed
    /// late if they are out of bounds.
    /// </summary>
    void HandleOutOfGameBounds(SaveablePrefab[] objs)
    {
        if (objs.IsNullOrDestroyed())
            return;
        for (int i = 0; i < objs.Length; i++)
        {
            SaveablePrefab sp = objs[i];
            if (sp.IsNullOrDestroyed() || !sp.gameObject.activeInHierarchy)
                continue;
            HandleOutOfGameBounds(objs[i]);
        }
    }
    public void HandleOutOfGameBounds_SaveDynamicContainer()
    {
        try
        {
            var saveablePrefabsInSaveDynamicContainer = SaveDynamicContainer.GetComponentsInChildren<SaveablePrefab>();
            HandleOutOfGameBounds(saveablePrefabsInSaveDynamicContainer);
        }
        catch (Exception e)
        {
            Debug.LogError($"Error in HandleOutOfGameBounds_SaveDynamicContainer: {e.Message}\n{e.StackTrace}");
        }
    }
    /// <summary>
    /// Checks only zones that are currently loaded. The holding container is checked as well when
    /// requested, even if the zone is missing or unloaded.
    /// </summary>
    public void HandleOutOfGameBounds(Zone zone, bool handleSaveDynamicContainer = false)
    {
        if (!zone.IsNullOrDestroyed() && zone.Loaded)
        {
            try
            {
                var saveablePrefabsInZone = zone.SaveContainer.GetComponentsInChildren<SaveablePrefab>();
                HandleOutOfGameBounds(saveablePrefabsInZone);
            }
            catch (Exception e)
            {
                Debug.LogError($"Error in HandleOutOfGameBounds: {e.Message}\n{e.StackTrace}");
            }
        }

        if (handleSaveDynamicContainer)
        {
            HandleOutOfGameBounds_SaveDynamicContainer();
        }
    }
    #endregion
}
