// The game's zone: one island tile of the world with its terrain, biome, saved objects, generation grid and distant impostors.
using System;
using System.Collections.Generic;
using Ceto;
using Prinelix;
using Prinelix.Rendering;
using Prinelix.Serialization;
using Prinelix.Serialization.Json;
using Prinelix.Terrain;
using Prinelix.Utilities;
using UnityEngine;

/// <summary>
/// A tile of the world, centred on its transform. It covers a disc of ZONE_SIZE across on the
/// sea; its terrain (ZONE_TERRAIN_SIZE square, from TERRAIN_Y_POSITION up) sits in the middle. Objects
/// that belong to the zone are kept under SaveContainer. While no player is near, the zone shows
/// impostors of its objects instead (Billboarding).
/// </summary>
public class Zone : MonoBehaviour
{
    /// <summary>
    /// What a zone is made of. RANDOM asks generation to choose; NONE, in generation settings,
    /// means every biome.
    /// </summary>
    public enum BiomeType
    {
        NONE,
        RANDOM,
        ISLAND,
        ISLAND_SMALL,
        ISLAND_ROCK,
        DEEP_SEA,
        CARRIER,
        MISSION
    }

    /// <summary>
    /// What happened in the zone, saved with it: the campfires placed and the crops planted of
    /// each plant type.
    /// </summary>
    public class ZoneAttributes : ISaveable
    {
        public int CampFires;
        public Dictionary<PlantType, int> Crops = new Dictionary<PlantType, int>();

        public ZoneAttributes()
        {
            foreach (PlantType plantType in Enum.GetValues(typeof(PlantType)))
            {
                if (plantType != PlantType.NONE)
                    Crops.Add(plantType, 0);
            }
        }

        public JObject Save()
        {
            JObject data = new JObject();
            data.AddField("CampFires", CampFires);
            JObject crops = new JObject();
            foreach (KeyValuePair<PlantType, int> crop in Crops)
            {
                crops.AddField(crop.Key.ToString(), crop.Value);
            }
            data.AddField("Crops", crops);
            return data;
        }

        public void Load(JObject data)
        {
            if (data.HasField("CampFires"))
                CampFires = data.GetField("CampFires").GetValue<int>();

            JObject crops = data.GetField("Crops");
            if (crops == null || crops.IsNull())
                return;

            List<PlantType> plantTypes = new List<PlantType>(Crops.Keys);
            foreach (PlantType plantType in plantTypes)
            {
                string key = plantType.ToString();
                if (crops.HasField(key))
                    Crops[plantType] = crops.GetField(key).GetValue<int>();
            }
        }
    }

    [SerializeField]
    private Terrain _terrain;

    [SerializeField]
    private Transform _saveContainer;

    private readonly ZoneAttributes _attributes = new ZoneAttributes();
    private readonly List<GeneratedObject> _generatedObjects = new List<GeneratedObject>();
    private readonly List<ImpostorBase> _impostors = new List<ImpostorBase>();
    private readonly Dictionary<int, ImpostorBase> _adoptableImpostors = new Dictionary<int, ImpostorBase>();

    public string ZoneName;
    public string Id;
    public int Version;
    public BiomeType Biome;
    public int Seed;
    public bool IsMapEditor;
    public bool IsUserMap;
    public bool IsStartingIsland;
    public bool HasShelter;
    public int ShelterType;
    public bool HasWollie;
    public bool HasVisited;
    public bool HasObjectsForBillboard;
    public bool Loading;
    public bool Loaded;
    public AddWaveOverlay WaveOverlay;
    public GenerationPoints[,] GenerationPoints;

    public ZoneAttributes Attributes => _attributes;
    public List<GeneratedObject> GeneratedObjects => _generatedObjects;

    /// <summary>
    /// True while the zone shows impostors of its objects.
    /// </summary>
    public bool Billboarding { get; private set; }

    public Terrain Terrain
    {
        get
        {
            if (!_terrain)
                _terrain = GetComponentInChildren<Terrain>(true) ?? CreateTerrain();
            return _terrain;
        }
    }

    public Transform SaveContainer
    {
        get
        {
            if (!_saveContainer)
            {
                _saveContainer = new GameObject("SaveContainer").transform;
                _saveContainer.SetParent(transform, false);
            }
            return _saveContainer;
        }
    }

    private Terrain CreateTerrain()
    {
        GameObject terrainObject = new GameObject("Terrain");
        terrainObject.transform.SetParent(transform, false);
        terrainObject.transform.localPosition = new Vector3(-StrandedWorld.ZONE_TERRAIN_SIZE_HALF, StrandedWorld.TERRAIN_Y_POSITION, -StrandedWorld.ZONE_TERRAIN_SIZE_HALF);

        TerrainData terrainData = new TerrainData();
        terrainData.heightmapResolution = StrandedWorld.ZONE_HEIGHTMAP_SIZE;
        terrainData.size = new Vector3(StrandedWorld.ZONE_TERRAIN_SIZE, StrandedWorld.ZONE_HEIGHTMAP_HEIGHT, StrandedWorld.ZONE_TERRAIN_SIZE);

        Terrain terrain = terrainObject.AddComponent<Terrain>();
        terrain.terrainData = terrainData;
        // The ground that players and objects stand on (MPExtensions finds it under the zone).
        terrainObject.layer = Layers.TERRAIN;
        terrainObject.AddComponent<TerrainCollider>().terrainData = terrainData;
        return terrain;
    }

    #region Bounds

    /// <summary>
    /// Within ZONE_SIZE_HALF of the zone's centre on the x and z axes; any height counts. Zone
    /// centres lie at least ZONE_SIZE apart, so no two zones share a point; the sea between them
    /// belongs to none.
    /// </summary>
    public bool InBounds(Vector3 worldPosition)
    {
        return SqrDistanceXZ(worldPosition) <= StrandedWorld.ZONE_SIZE_HALF * StrandedWorld.ZONE_SIZE_HALF;
    }

    /// <summary>
    /// Where the zone saves objects: inside its bounds, the rim left out.
    /// </summary>
    public bool InSaveBounds(Vector3 worldPosition)
    {
        return SqrDistanceXZ(worldPosition) < StrandedWorld.ZONE_SIZE_HALF * StrandedWorld.ZONE_SIZE_HALF;
    }

    private float SqrDistanceXZ(Vector3 worldPosition)
    {
        Vector3 local = worldPosition - transform.position;
        return local.x * local.x + local.z * local.z;
    }

    #endregion

    #region Enter & Exit

    /// <summary>
    /// The zone's objects become live: the save container and the terrain are shown.
    /// </summary>
    public void Enter()
    {
        SaveContainer.gameObject.SetActive(true);
        if (Terrain)
            Terrain.gameObject.SetActive(true);
    }

    /// <summary>
    /// The zone's objects are gone (saved or dropped); what is left in the save container is
    /// hidden until the zone is entered again.
    /// </summary>
    public void Exit()
    {
        SaveContainer.gameObject.SetActive(false);
    }

    #endregion

    #region Generation

    /// <summary>
    /// Rebuilds the placement grid of the zone from its terrain and seed.
    /// </summary>
    public void GenerateGridData()
    {
        GenerationPoints = ZoneObjectGenerator.GenerateGridData(this, Seed);
    }

    public void OnObjectGenerated(GeneratedObject generatedObject)
    {
        _generatedObjects.Add(generatedObject);
    }

    /// <summary>
    /// A generated object now exists: an impostor standing at its place is kept for it.
    /// </summary>
    public void OnObjectCreated(GameObject instance)
    {
        ReserveImpostorFor(instance);
    }

    /// <summary>
    /// A saved object has been loaded: an impostor standing at its place is kept for it.
    /// </summary>
    public void OnObjectLoaded(GameObject instance)
    {
        ReserveImpostorFor(instance);
    }

    #endregion

    #region Impostors

    /// <summary>
    /// Shows impostors for the generated objects that have an impostor parent.
    /// </summary>
    public void CreateImpostors()
    {
        ReleaseImpostors();
        foreach (GeneratedObject generatedObject in _generatedObjects)
        {
            IImpostorParent parent = generatedObject.ImpostorParentPrefab;
            if (parent == null || !parent.Scope.HasFlag(ImposterScope.Terrain))
                continue;

            CreateImpostor(parent.Id, generatedObject.Position, generatedObject.Rotation);
        }
        Billboarding = true;
    }

    /// <summary>
    /// Shows impostors for the saved objects of the zone whose prefab has an impostor parent.
    /// </summary>
    public void LoadImpostors(JObject objectData)
    {
        ReleaseImpostors();
        if (objectData != null && !objectData.IsNull())
        {
            foreach (JObject data in objectData.Children)
            {
                JObject prefabField = data.GetField("prefab");
                if (prefabField == null)
                    continue;

                SaveablePrefab prefab = Prefabs.GetPrefab(prefabField);
                if (prefab == null)
                    continue;

                IImpostorParent parent = BravaNia.GetInterface<IImpostorParent>(prefab.gameObject);
                if (parent == null || !parent.Scope.HasFlag(ImposterScope.Terrain))
                    continue;

                JObject transformData = data.GetField("Transform");
                if (transformData == null)
                    continue;

                Vector3 position = Prefabs.GetPositionFromTransformData(transformData);
                JObject rotationData = transformData.GetField("localRotation");
                Quaternion rotation = rotationData != null ? JSerializer.Deserialize<Quaternion>(rotationData) : Quaternion.identity;
                CreateImpostor(parent.Id, position, rotation);
            }
        }
        Billboarding = true;
    }

    /// <summary>
    /// Returns every impostor of the zone to the pool.
    /// </summary>
    public void ReleaseImpostors()
    {
        foreach (ImpostorBase impostor in _impostors)
        {
            if (impostor != null)
                ImpostorManager.Release(impostor);
        }
        _impostors.Clear();
        _adoptableImpostors.Clear();
        Billboarding = false;
    }

    /// <summary>
    /// A new impostor of the prefab with that id, placed in the zone, or null when there is no
    /// impostor for that id.
    /// </summary>
    public ImpostorBase CreateImpostor(int id, Vector3 position, Quaternion rotation)
    {
        ImpostorBase impostor = ImpostorManager.Create(id);
        if (impostor == null)
            return null;

        impostor.transform.position = position;
        impostor.transform.rotation = rotation;
        impostor.ParentPrefabId = id;
        _impostors.Add(impostor);
        return impostor;
    }

    /// <summary>
    /// The impostor kept for this object when it was created or loaded, or null.
    /// </summary>
    public ImpostorBase FindImpostor(GameObject instance)
    {
        if (instance == null)
            return null;

        if (_adoptableImpostors.TryGetValue(instance.GetInstanceID(), out ImpostorBase impostor))
        {
            _adoptableImpostors.Remove(instance.GetInstanceID());
            return impostor;
        }
        return null;
    }

    private void ReserveImpostorFor(GameObject instance)
    {
        if (instance == null || _impostors.Count == 0)
            return;

        IImpostorParent parent = BravaNia.GetInterface<IImpostorParent>(instance);
        if (parent == null)
            return;

        Vector3 position = instance.transform.position;
        foreach (ImpostorBase impostor in _impostors)
        {
            if (impostor == null || impostor.ParentInstanceId != 0 || impostor.ParentPrefabId != parent.Id)
                continue;

            if ((impostor.transform.position - position).sqrMagnitude > 0.01f)
                continue;

            impostor.ParentInstanceId = instance.GetInstanceID();
            _adoptableImpostors[instance.GetInstanceID()] = impostor;
            return;
        }
    }

    #endregion
}
