/*
 * Fills a zone with objects in two ways: it restores saved objects from JSON, and it places
 * objects procedurally from the world's procedural object tables. Loading runs as a MEC coroutine
 * on layer 100. It parks each saved object, queues that object's deserialization, then drains the
 * internal, deferred, post and physical action lists in that order before marking the zone loaded.
 * GenerateZone places objects synchronously from a random stream seeded by the world and zone
 * seeds and hands each placement to the zone; CreateZoneObjects then instantiates the zone's
 * generated-object list over several frames. Both paths spread work across frames through
 * ProcessCollection, whose batch size grows as the nearest player comes closer, and on clients
 * both hand multiplayer entities to MultiplayerZoneSync instead of instantiating them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Prinelix.Rendering;
using Prinelix.Serialization;
using Prinelix.Serialization.Json;
using Prinelix.Terrain;
using Prinelix.Utilities;
using Renmelia;
using MEC;
using SharpNeatLib.Maths;
using Sirenix.Utilities;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Object = UnityEngine.Object;

namespace Prinelix.Terrain
{
  public class ZoneLoader : ILoader
  {
    /// <summary>
    /// Sets the minimum number of items ProcessCollection handles per frame: 4 for Stepped and 200
    /// for Faster. The distance-based count in GetProcessingSteps can raise this but never lower
    /// it.
    /// </summary>
    public enum EObjectProcessingMode
    {
      Stepped,
      Faster
    }

    private const int MIN_PROCESSING_STEPS_PER_FRAME = 4;
    private const int MAX_PROCESSING_STEPS_PER_FRAME = 200;
    /// <summary>
    /// Side length of the generation grid that the procedural pass samples; each axis stops before
    /// INDEX_SIZE minus the entry's detailAmountFactor.
    /// </summary>
    private const int INDEX_SIZE = 256;

    /// <summary>
    /// Receives each chosen object with its final position and rotation. GenerateZone passes
    /// GenerateObject, which records the placement rather than instantiating it.
    /// </summary>
    public delegate void GenerationCallback(
      IGenerationObject obj,
      Vector3 position,
      Quaternion rotation,
      Zone zone);

    /// <summary>
    /// Called once per collection item by ProcessCollection_Sequence, with the zone being
    /// processed.
    /// </summary>
    public delegate void ProcessCollectionCallback<in T>(T obj, Zone zone);

    /// <summary>
    /// Filled by Load with one deserialization action per restored object. It is drained only after
    /// every saved object has been created, so the objects exist before any of them deserializes.
    /// </summary>
    private List<Action> _internalDeferredLoading = new List<Action>();
    /// <summary>
    /// These three lists are exposed for outside code to enqueue actions. They run after the
    /// internal list in this order: deferred, post, then physical, with physical running only once
    /// asset bundles finish loading.
    /// </summary>
    private List<Action> _deferredLoading = new List<Action>();
    private List<Action> _postLoading = new List<Action>();
    private List<Action> _physicalLoading = new List<Action>();
    /// <summary>
    /// While true, CreateZone and GenerateZone refuse to start, and CleanUp skips its reset of the
    /// shared lists and of LevelLoader.
    /// </summary>
    private bool _isGenerating;
    private FastRandom _random = new FastRandom();
    private Stopwatch _timer = new Stopwatch();
    /// <summary>
    /// Staging position for restored objects; CreateLoadedPrefab moves it 50 units along z per
    /// object, so parked objects do not overlap.
    /// </summary>
    private Vector3 _position;
    /// <summary>
    /// Divides the player distance in GetProcessingSteps: 4 while loading and 1 while instantiating
    /// generated objects, so loading takes larger batches at the same distance.
    /// </summary>
    private int _processes;
    /// <summary>
    /// Loader that was current before LoadZone replaced it; CleanUp puts it back.
    /// </summary>
    private ILoader _previousLoader;
    private Zone _currentZone;
    private bool _aborted;

    public IList<Action> DeferredLoading { get => _deferredLoading; }
    public IList<Action> PostLoading { get => _postLoading; }
    public IList<Action> PhysicalLoading { get => _physicalLoading; }
    public event Action<Zone> CreatedZone;
    public event Action<Zone> LoadedZone;
    public bool IsGenerating { get => _isGenerating; }
    public bool IsLoading { get; set; }
    public FastRandom Random { get => _random; }
    public EObjectProcessingMode ObjectProcessingMode { get; set; } = EObjectProcessingMode.Stepped;

    /// <summary>
    /// Drops every subscriber of both zone events.
    /// </summary>
    void OnDestroy()
    {
      CreatedZone = null;
      LoadedZone = null;
    }

    /// <summary>
    /// Returns a value that another MEC coroutine can yield to wait until the load finishes.
    /// </summary>
    public float LoadZone_Async(Zone zone, JObject data) => Timing.WaitUntilDone(LoadZone(zone, data));

    /// <summary>
    /// Runs on layer 100, which lets AbortLoadingZone stop this coroutine together with its nested
    /// ProcessCollection coroutines.
    /// </summary>
    public CoroutineHandle LoadZone(Zone zone, JObject data) => Timing.RunCoroutine(LoadZone_Sequence(zone, data), Segment.Update, 100);

    private IEnumerator<float> LoadZone_Sequence(Zone zone, JObject data)
    {
      _timer.Restart();
      _currentZone = zone;
      // The previous loader is saved before this loader is installed, so CleanUp can restore it
      // once loading ends.
      _previousLoader = LevelLoader.CurrentLoader;
      LevelLoader.Instance.LoadingZones.Add(zone);
      // Cleared so HashCodes holds only the objects registered by Load during this zone's load.
      LevelLoader.Instance.HashCodes.Clear();
      LevelLoader.CurrentLoader = this;
      LevelLoader.CurrentLoader.IsLoading = true;
      ResetTemporaryLoadingPosition();
      zone.Loading = true;
      zone.Enter();
      UpdateSessionToken(zone);

      // Keeps the peer's current timeout so it can be restored at the end, after the longer
      // session timeout has covered the load.
      float timeout = Peer.GetDefaultTimeout();
      if (Game.Mode.IsMultiplayer())
      {
        timeout = PlayerRegistry.LocalPeer.Timeout;
        yield return PlayerRegistry.LocalPeer.SetTimeout_Async(Peer.GetSessionTimeout());
      }

      // Load zone attributes
      JObject attributes = data.GetField("Attributes");
      if (attributes != null)
      {
        SavingUtilities.Load(zone.Attributes, attributes);
      }

      // Loading uses a divisor of 4. For example, a player 625 units away gives (625 - 125) / 4 =
      // 125 for the step calculation.
      _processes = 4;

      // Load serialized objects
      JObject objects = data.GetField("Objects");
      if (objects != null && objects.IsNull() == false)
      {
        // Each child entry goes through CreateLoadedPrefab. Clients then wait until
        // MultiplayerZoneSync reports linked or its link time runs out.
        yield return ProcessCollection_Async(objects.Children, CreateLoadedPrefab, zone);
        if (Game.Mode.IsClient())
        {
          yield return Timing.WaitUntilDone(Timing.RunCoroutine(ClientLinking()));
        }
      }
      else
      {
        Debug.LogError("ZoneLoader::LoadZoneAsync:: Zone [" + zone.ZoneName + "] [Objects] field is null or empty.");
      }

      // Two frames pass before the ProcessLoading fence, and the fence sync completes before any
      // queued deserialization runs.
      yield return 0f;
      yield return 0f;
      yield return MEC.Timing.WaitUntilDone(MultiplayerFence.Sync(Fence.ProcessLoading));

      // Internal actions go first, so every restored object holds its saved state before
      // externally queued deferred and post actions run.
      yield return ProcessCollection_Async(_internalDeferredLoading, InvokeCallback, zone);
      yield return ProcessCollection_Async(_deferredLoading, InvokeCallback, zone);
      yield return ProcessCollection_Async(_postLoading, InvokeCallback, zone);

      if (AssetBundleManager.IsLoading)
      {
        Debug.Log($"ZoneLoader::LoadZoneAsync:: [{zone.ZoneName}] waiting for bundles to load...");
      }

      // Physical loading does not start until AssetBundleManager stops reporting that it is
      // loading; the loop checks once per frame.
      while (AssetBundleManager.IsLoading)
      {
        yield return 0f;
      }

      yield return 0f;

      // Unlike the earlier lists, physical actions all run in a single frame with no batching.
      for (int i = 0; i < _physicalLoading.Count; i++)
      {
        LoadingActionUtilities.ExecuteDeferredAction(_physicalLoading[i]);
      }

      zone.Loading = false;
      zone.Loaded = true;
      zone.HasVisited = true;
      // LoadedZone handlers run before CleanUp, so LevelLoader.CurrentLoader is still this loader
      // and the action lists are still populated when the handlers run.
      LoadedZone?.Invoke(zone);
      CleanUp();

      // Only the master peer handles objects outside the game bounds once the zone is loaded.
      if (Game.Mode.IsMaster())
      {
        StrandedWorld.Instance.HandleOutOfGameBounds(zone);
      }

      if (Game.Mode.IsMultiplayer())
      {
        PlayerRegistry.LocalPeer.SetTimeout(timeout);
      }
    }

    /// <summary>
    /// Stops an in-progress load and removes everything it created so far, then leaves the zone
    /// unloaded.
    /// </summary>
    public void AbortLoadingZone(Zone zone)
    {
      _aborted = true;
      // Kills every MEC coroutine on layer 100, which includes the load sequence, its nested
      // collection coroutines and any generation coroutine started here.
      Timing.KillCoroutines(100);
      PrinelixTeam.DestroyAllChildrenImmediate(zone.SaveContainer);

      // The loop walks backwards because each DestroyImmediate removes a child and shifts the
      // indices after it; only children whose position is in bounds are destroyed.
      Transform parent = StrandedWorld.Instance.GetParent();
      for (int i = parent.childCount - 1; i >= 0; i--)
      {
        Transform child = parent.GetChild(i);
        if (StrandedWorld.Instance.InBounds(child.position))
        {
          PrinelixTeam.DestroyImmediate(child.gameObject);
        }
      }

      zone.Exit();
      zone.Loading = false;
      zone.Loaded = false;
      CleanUp();
    }

    /// <summary>
    /// Resets per-load state. The shared lists and the LevelLoader state are reset only when no
    /// generation is running.
    /// </summary>
    void CleanUp()
    {
      if (_isGenerating == false)
      {
        _internalDeferredLoading.Clear();
        _deferredLoading.Clear();
        _postLoading.Clear();
        _physicalLoading.Clear();

        LevelLoader.CurrentLoader.IsLoading = false;
        LevelLoader.CurrentLoader = _previousLoader;
        LevelLoader.Instance.HashCodes.Clear();
        LevelLoader.Instance.LoadingZones.Remove(_currentZone);
      }

      _currentZone = null;
      _previousLoader = null;
      _aborted = false;
      _isGenerating = false;
      _timer.Stop();
    }

    /// <summary>
    /// Returns false without doing anything while a generation is running. Otherwise it starts the
    /// instantiation coroutine and returns at once, without waiting for it to finish.
    /// </summary>
    public bool CreateZone(Zone zone)
    {
      if (_isGenerating)
      {
        return false;
      }

      CreateZoneObjects(zone);
      return true;
    }

    public float CreateZoneObjects_Async(Zone zone, int seed) => Timing.WaitUntilDone(CreateZoneObjects(zone));

    private CoroutineHandle CreateZoneObjects(Zone zone) => Timing.RunCoroutine(CreateZoneObjects_Sequence(zone), Segment.Update, 100);

    /// <summary>
    /// Instantiates the zone's stored generated objects over several frames. Unlike loading, it
    /// never replaces LevelLoader.CurrentLoader.
    /// </summary>
    private IEnumerator<float> CreateZoneObjects_Sequence(Zone zone)
    {
      _timer.Restart();
      _currentZone = zone;
      // Setting this before CleanUp runs makes CleanUp skip the LevelLoader restore, which this
      // path never changed; CleanUp then clears the flag.
      _isGenerating = true;
      zone.Loading = true;
      zone.Enter();
      UpdateSessionToken(zone);
      // A divisor of 1 keeps instantiation batches smaller than loading batches at the same player
      // distance.
      _processes = 1;
      float timeout = Peer.GetDefaultTimeout();
      if (Game.Mode.IsMultiplayer())
      {
        timeout = PlayerRegistry.LocalPeer.Timeout;
        yield return PlayerRegistry.LocalPeer.SetTimeout_Async(Peer.GetSessionTimeout());
      }

      // The list was sorted furthest-first by GenerateObjects, so batches instantiate distant
      // objects before near ones.
      yield return ProcessCollection_Async(zone.GeneratedObjects, CreateGeneratedPrefab, zone);

      if (Game.Mode.IsClient())
      {
        yield return Timing.WaitUntilDone(Timing.RunCoroutine(ClientLinking()));
      }
      zone.Loading = false;
      zone.Loaded = true;
      zone.HasVisited = true;
      CreatedZone?.Invoke(zone);
      CleanUp();
      _isGenerating = false;

      if (Game.Mode.IsMultiplayer())
      {
        PlayerRegistry.LocalPeer.SetTimeout(timeout);
      }
    }

    /// <summary>
    /// Runs the whole placement pass synchronously in one call. The flag blocks CreateZone and
    /// nested GenerateZone calls until it finishes.
    /// </summary>
    public bool GenerateZone(Zone zone)
    {
      if (_isGenerating)
      {
        return false;
      }

      _isGenerating = true;
      GenerateObjects(zone, GenerateObject);
      _isGenerating = false;
      return true;
    }

    /// <summary>
    /// Placement is deterministic per zone: the same world seed and zone seed always give the same
    /// random stream and the same grid data.
    /// </summary>
    private void GenerateObjects(Zone zone, GenerationCallback generationCallback)
    {
      _random.Reinitialise(StrandedWorld.WORLD_SEED - zone.Seed);

      zone.GenerateGridData();

      // Remove any previous generation
      zone.GeneratedObjects.Clear();

      //generate Shelters first to ensure proper placement in biomes
      ZoneObjects sheltersObj = StrandedWorld.Instance.ProceduralObjectsManager.SheltersGeneration;

      // Shelters run first because a placed shelter marks a square of grid points as occupied, and
      // later entries that use occupyPoint then avoid that square.
      if (zone.HasShelter)
      {
        GenerateShelter(sheltersObj, zone, generationCallback);
      }

      // Do biome generation
      for (int i = 0; i < StrandedWorld.Instance.ProceduralObjectsManager.BiomeGeneration.Count; i++)
      {
        BiomeCategory category = StrandedWorld.Instance.ProceduralObjectsManager.BiomeGeneration[i];
        // Categories whose biome is NONE apply to every zone in addition to the zone's own biome.
        if (category.Biome == zone.Biome || category.Biome == Zone.BiomeType.NONE)
        {
          for (int j = 0; j < category.ProceduralObjects.Count; j++)
          {
            ZoneObjects zoneObj = category.ProceduralObjects[j];
            ZoneGenerationType generationType = zoneObj.generationType;
            // Entries whose generation type is neither Procedural nor Position are ignored.
            if (generationType != ZoneGenerationType.Procedural)
            {
              if (generationType == ZoneGenerationType.Position)
              {
                GenerateProceduralObjectsPosition(zoneObj, zone, generationCallback);
              }
            }
            else
            {
              GenerateProceduralObjectsProcedural(zoneObj, zone, generationCallback);
            }
          }
        }
      }

      // Do islands generation
      if (zone.Biome == Zone.BiomeType.ISLAND_SMALL || zone.Biome == Zone.BiomeType.ISLAND)
      {
        for (int i = 0; i < StrandedWorld.Instance.ProceduralObjectsManager.ObjectGeneration.Count; i++)
        {
          ObjectCategory category = StrandedWorld.Instance.ProceduralObjectsManager.ObjectGeneration[i];
          for (int j = 0; j < category.ProceduralObjects.Count; j++)
          {
            ZoneObjects zoneObj = category.ProceduralObjects[j];
            ZoneGenerationType generationType = zoneObj.generationType;
            if (generationType != ZoneGenerationType.Procedural)
            {
              if (generationType == ZoneGenerationType.Position)
              {
                GenerateProceduralObjectsPosition(zoneObj, zone, generationCallback);
              }
            }
            else
            {
              GenerateProceduralObjectsProcedural(zoneObj, zone, generationCallback);
            }
          }
        }
      }

      // Sort generated objects. Objects further away will be spawned first, so objects in front will be
      // more likely to be spawned over.
      zone.GeneratedObjects.Sort((GeneratedObject a, GeneratedObject b) =>
        Comparisons.FurthestFromPoint(zone.transform.position, a.Position, b.Position));
    }

    /// <summary>
    /// Places up to maxObjectCount copies at one fixed offset from the zone origin, with no
    /// rotation.
    /// </summary>
    private void GenerateProceduralObjectsPosition(ZoneObjects zoneObjects, Zone zone, GenerationCallback generationCallback)
    {
      if (zoneObjects.Objects == null || zoneObjects.Objects.Length == 0)
      {
        Debug.LogError("ZoneObjectGenerator::GenerateProceduralObjectsPosition:: Objects to generate was null or empty.");
        return;
      }
      // Each entry reseeds the stream, so its results do not depend on how many random values
      // earlier entries consumed.
      _random.Reinitialise(StrandedWorld.WORLD_SEED - zone.Seed);

      // totalRarity is the total rarity weight used for the weighted pick below.
      float totalRarity = 0f;
      if (zoneObjects.Objects.Length != 0)
      {
        for (int i = 0; i < zoneObjects.Objects.Length; ++i)
        {
          ZoneObject zoneObject = zoneObjects.Objects[i];
          totalRarity += zoneObject.Rarity;
        }
      }

      // The check comes after the rarity sum, so an entry excluded from the starting island still
      // needs a non-empty Objects array to pass the first guard.
      if (zone.IsStartingIsland && !zoneObjects.spawnOnStartingIsland)
      {
        return;
      }

      // Each attempt draws once for the spawn chance and draws a second value only when it
      // succeeds. A spawnChance of 25 passes on roughly one attempt in four.
      for (int attempt = 0; attempt < zoneObjects.maxObjectCount; ++attempt)
      {
        if (_random.NextDouble() < zoneObjects.spawnChance / 100f)
        {
          int chosenIndex = 0;
          if (zoneObjects.Objects.Length != 0)
          {
            // Weighted pick: with rarities 1 and 3 the total is 4. A draw of 2.5 fails 2.5 < 1,
            // drops to 1.5, and passes 1.5 < 3, so index 1 is chosen. If no weight matches, index
            // 0 is kept.
            double draw = _random.NextDouble() * totalRarity;
            for (int i = 0; i < zoneObjects.Objects.Length; ++i)
            {
              if (draw < zoneObjects.Objects[i].Rarity)
              {
                chosenIndex = i;
                break;
              }
              draw -= zoneObjects.Objects[i].Rarity;
            }
          }

          Vector3 pos = zone.transform.position + zoneObjects.manualPosition;
          Quaternion rot = Quaternion.identity;
          IGenerationObject obj = zoneObjects.Objects[chosenIndex].Obj;

          generationCallback(obj, pos, rot, zone);
        }
      }
    }

    /// <summary>
    /// Samples the zone's generation grid at a fixed stride and places an object at each point that
    /// passes the chance, occupancy, height, soil and steepness filters.
    /// </summary>
    private void GenerateProceduralObjectsProcedural(ZoneObjects zoneObjects, Zone zone, GenerationCallback generationCallback)
    {
      if (zoneObjects.Objects == null || zoneObjects.Objects.Length == 0)
      {
        Debug.LogError("ZoneLoader::GenerateProceduralObjectsProcedural:: Objects to generate was null or empty.");
        return;
      }
      _random.Reinitialise(StrandedWorld.WORLD_SEED - zone.Seed);


      float totalRarity = 0f;
      if (zoneObjects.Objects.Length != 0)
      {
        for (int i = 0; i < zoneObjects.Objects.Length; ++i)
        {
          ZoneObject zoneObject = zoneObjects.Objects[i];
          totalRarity += zoneObject.Rarity;
        }
      }

      if (zone.IsStartingIsland && !zoneObjects.spawnOnStartingIsland)
      {
        return;
      }

      int amountFactor = zoneObjects.detailAmountFactor;
      int objectCountGenerated = 0;

      // With detailAmountFactor 4, x and z take the values 0, 4, and so on up to 248, which is 63
      // per axis and 3969 points in total.
      for (int x = 0; x < INDEX_SIZE - amountFactor; x += amountFactor)
      {
        for (int z = 0; z < INDEX_SIZE - amountFactor; z += amountFactor)
        {
          // The cap is checked per sampled point. A maxObjectCount of 0 means no cap, and the
          // counter only grows when maxObjectCount is non-zero.
          if (zoneObjects.maxObjectCount != 0 && objectCountGenerated >= zoneObjects.maxObjectCount) return;
          GenerationPoints generationPoint = zone.GenerationPoints[x, z];

          // A random value is drawn at every sampled point before the filters run, so the stream
          // advances even where nothing is placed.
          if (_random.NextDouble() < zoneObjects.spawnChance / 100f)
          {
            if ((zoneObjects.occupyPoint && !generationPoint.Occupied) || (!zoneObjects.occupyPoint))
            {
              // Height and soil ranges include the minimum and exclude the maximum; the steepness
              // range excludes both ends.
              if (generationPoint.Position.y >= zoneObjects.minHeight && generationPoint.Position.y < zoneObjects.maxHeight)
              {
                if (generationPoint.Soilmap >= zoneObjects.minStrength && generationPoint.Soilmap < zoneObjects.maxStrength)
                {
                  if (generationPoint.steepNess < zoneObjects.maxSteepness && generationPoint.steepNess > zoneObjects.minSteepness)
                  {
                    int chosenIndex = 0;
                    if (zoneObjects.Objects.Length != 0)
                    {
                      double draw = _random.NextDouble() * totalRarity;
                      for (int i = 0; i < zoneObjects.Objects.Length; ++i)
                      {
                        if (draw < zoneObjects.Objects[i].Rarity)
                        {
                          chosenIndex = i;
                          break;
                        }

                        draw -= zoneObjects.Objects[i].Rarity;
                      }
                    }

                    // Each offset axis is a whole number of hundredths. For example, a minimum of
                    // -1.5 and a maximum of 1.5 call Next(-150, 150) and divide the result by 100.
                    Vector3 position = new Vector3(_random.Next((int)(zoneObjects.minPositionOffset.x * 100), (int)(zoneObjects.maxPositionOffset.x * 100)) / 100f, _random.Next((int)(zoneObjects.minPositionOffset.y * 100), (int)(zoneObjects.maxPositionOffset.y * 100)) / 100f, _random.Next((int)(zoneObjects.minPositionOffset.z * 100), (int)(zoneObjects.maxPositionOffset.z * 100)) / 100f);
                    Vector3 pos = generationPoint.Position + zoneObjects.offsetPosition + position;

                    Quaternion rot = Quaternion.identity;

                    if (zoneObjects.terrainSnap)
                    {
                      // A TerrainSnapBias of 0 keeps the object upright and a bias of 1 matches
                      // the slope rotation stored at the point.
                      rot = Quaternion.Lerp(Quaternion.identity, generationPoint.Rotation, zoneObjects.TerrainSnapBias);
                    }

                    // The yaw is drawn even when neither rotation flag is set, so the number of
                    // random values used per placement stays the same.
                    int rotation = _random.Next(0, 360);
                    if (zoneObjects.randomRotation)
                    {
                      rot = zoneObjects.terrainSnap ? rot * Quaternion.Euler(Vector3.up * rotation) : Quaternion.Euler(Vector3.up * rotation);
                    }
                    else if (zoneObjects.randomFullRotation)
                    {
                      int rotation1 = _random.Next(0, 360);
                      int rotation2 = _random.Next(0, 360);
                      rot = zoneObjects.terrainSnap ? rot * Quaternion.Euler(new Vector3(rotation1, rotation, rotation2)) : Quaternion.Euler(new Vector3(rotation1, rotation, rotation2));
                    }

                    // Marking the point occupied makes later entries that use occupyPoint skip it.
                    if (zoneObjects.occupyPoint)
                      generationPoint.Occupied = true;

                    IGenerationObject obj = zoneObjects.Objects[chosenIndex].Obj;

                    generationCallback(obj, pos, rot, zone);
                    if (zoneObjects.maxObjectCount != 0)
                    {
                      objectCountGenerated += 1;
                    }
                  }
                }
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Places at most one shelter, of the zone's ShelterType, at the first grid point in a strided
    /// scan that passes every filter and has no occupied point nearby.
    /// </summary>
    private void GenerateShelter(ZoneObjects zoneObjects, Zone zone, GenerationCallback generationCallback)
    {
      if (zone.HasShelter)
      {
        int shelterType = zone.ShelterType;
        Debug.Log(">>Generating shelter type : " + zoneObjects.Objects[shelterType].Obj.gameObject.name + ", on Zone :" + zone.ZoneName);
        int amountFactor = zoneObjects.detailAmountFactor;
        int objectCountGenerated = 0;

        // Type 7 reserves a radius of 8. Other types use the square root of detailAmountFactor cut
        // to an int, so a factor of 16 gives a radius of 4, which is a 9 by 9 square.
        int shelterRadiusOccupy = shelterType == 7 ? 8 : (int)Mathf.Sqrt(zoneObjects.detailAmountFactor);
        int mapSize = 257;

        int numberToChange = 100;   //we take 1 on 100 point off our generation grid
        // 257 * 257 is 66049, so this remainder is 49 and the large stride below is 66049 / 100 =
        // 660.
        int numberPlacedWithOffsetTimes = mapSize * mapSize % numberToChange;

        int i = 0;

        int _p = 0;

        // The scan stops after the first placement or after 66049 iterations, whichever comes
        // first.
        while (i < (mapSize * mapSize) && objectCountGenerated < 1)
        {

          _p = 0;

          // Iteration i starts at grid index i / 100, then adds one stride for each step up to i %
          // 100. For example, i = 1 gives 661, which is x 2, z 147, and i = 101 gives 662, so
          // successive iterations spread across the grid instead of running row by row.
          int divisor = i % numberToChange;
          int i_div = i / numberToChange;
          i++;

          for (int l = 0; l < divisor; l++)
          {  
            if (l < numberPlacedWithOffsetTimes)
            {
              _p += (mapSize * mapSize / numberToChange) + 1;
            }
            else
            {
              // Past the first 49 strides, the step uses the entry's detailAmountFactor as its
              // divisor instead of 100.
              _p += mapSize * mapSize / amountFactor;
            }
          }

          _p += i_div;

          if (_p < (mapSize * mapSize))
          {
            int x = _p / mapSize;
            int z = _p % mapSize;

            // Points on the last row or column are excluded. The chance roll happens only for
            // points inside the grid, so indices out of range use no random values.
            if (x < mapSize - 1 && z < mapSize - 1 && _random.NextDouble() < zoneObjects.spawnChance / 100f)
            {
              GenerationPoints generationPoint = zone.GenerationPoints[x, z];
              bool localOccupyChecker = false;
              // Rejects the point if any grid point in the square of shelterRadiusOccupy around it
              // is already occupied.
              for (int zoneX = x - shelterRadiusOccupy; zoneX <= x + shelterRadiusOccupy; zoneX++)
              {
                if (zoneX >= 0 && zoneX < mapSize - 1)
                {
                  for (int zoneY = z - shelterRadiusOccupy; zoneY <= z + shelterRadiusOccupy; zoneY++)
                  {
                    if (zoneY >= 0 && zoneY < mapSize - 1)
                    {
                      if (zone.GenerationPoints[zoneX, zoneY].Occupied)
                        localOccupyChecker = true;
                    }
                  }
                }

              }

              if (!localOccupyChecker)
              {
                if ((zoneObjects.occupyPoint && !generationPoint.Occupied) || (!zoneObjects.occupyPoint))
                {
                  if (generationPoint.Position.y >= zoneObjects.minHeight && generationPoint.Position.y < zoneObjects.maxHeight)
                  {
                    if (generationPoint.Soilmap >= zoneObjects.minStrength && generationPoint.Soilmap < zoneObjects.maxStrength)
                    {
                      if (generationPoint.steepNess < zoneObjects.maxSteepness && generationPoint.steepNess > zoneObjects.minSteepness)
                      {

                        Vector3 position = new Vector3(_random.Next((int)(zoneObjects.minPositionOffset.x * 100), (int)(zoneObjects.maxPositionOffset.x * 100)) / 100f, _random.Next((int)(zoneObjects.minPositionOffset.y * 100), (int)(zoneObjects.maxPositionOffset.y * 100)) / 100f, _random.Next((int)(zoneObjects.minPositionOffset.z * 100), (int)(zoneObjects.maxPositionOffset.z * 100)) / 100f);
                        Vector3 pos = generationPoint.Position + zoneObjects.offsetPosition + position;
                        Quaternion rot = Quaternion.identity;

                        if (zoneObjects.terrainSnap)
                        {
                          rot = Quaternion.Lerp(Quaternion.identity, generationPoint.Rotation, zoneObjects.TerrainSnapBias);
                        }

                        int rotation = _random.Next(0, 360);

                        if (zoneObjects.randomRotation)
                        {
                          rot = zoneObjects.terrainSnap ? rot * Quaternion.Euler(Vector3.up * rotation) : Quaternion.Euler(Vector3.up * rotation);
                        }
                        else if (zoneObjects.randomFullRotation)
                        {

                          int rotation1 = _random.Next(0, 360);
                          int rotation2 = _random.Next(0, 360);

                          rot = zoneObjects.terrainSnap ? rot * Quaternion.Euler(new Vector3(rotation1, rotation, rotation2)) : Quaternion.Euler(new Vector3(rotation1, rotation, rotation2));
                        }

                        if (zoneObjects.occupyPoint)
                        {
                          generationPoint.Occupied = true;

                          // Occupies the whole square around the shelter, which keeps the biome
                          // pass from placing occupyPoint objects inside it.
                          for (int zoneX = x - shelterRadiusOccupy; zoneX <= x + shelterRadiusOccupy; zoneX++)
                          {
                            if (zoneX >= 0 && zoneX < mapSize - 1)
                            {
                              for (int zoneY = z - shelterRadiusOccupy; zoneY <= z + shelterRadiusOccupy; zoneY++)
                              {
                                if (zoneY >= 0 && zoneY < mapSize - 1)
                                {
                                  zone.GenerationPoints[zoneX, zoneY].Occupied = true;
                                }
                              }
                            }

                          }
                        }

                        // The shelter object comes from ShelterType directly rather than from the
                        // weighted pick used by the other passes.
                        IGenerationObject obj = zoneObjects.Objects[shelterType].Obj;

                        generationCallback(obj, pos, rot, zone);

                        objectCountGenerated++;
                      }
                    }
                  }
                }
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Records the placement as a GeneratedObject and passes it to the zone; nothing is
    /// instantiated here.
    /// </summary>
    private void GenerateObject(IGenerationObject generationObject, Vector3 position, Quaternion rotation, Zone zone)
    {
      GeneratedObject generatedObject = new GeneratedObject();
      generatedObject.Prefab = generationObject.gameObject;
      generatedObject.Position = position;
      generatedObject.Rotation = rotation;
      generatedObject.ImpostorParentPrefab = generationObject.gameObject.GetInterface<IImpostorParent>();
      
      zone.OnObjectGenerated(generatedObject);
    }

    /// <summary>
    /// Instantiates one stored placement. On clients, multiplayer entities are linked to the
    /// server's instance instead of being created locally.
    /// </summary>
    private void CreateGeneratedPrefab(GeneratedObject objectData, Zone zone)
    {
      GameObject instance;
      SaveablePrefab prefab = objectData.Prefab.GetComponent<SaveablePrefab>();

      if (prefab != null)
      {
        uint prefabId = prefab.PrefabId;
        // The reference is built from the position, the prefab id and a fixed constant, so peers
        // that run the same deterministic generation derive the same id.
        MiniGuid reference = MiniGuid.NewFrom(objectData.Position, prefabId, 0xBEEF);
        // Returns before any local instance exists. When the link resolves, ClientSetParent only
        // reparents the linked instance.
        if (Game.Mode.IsClient() && prefab.IsMultiplayerEntity)
        {
          // Link the instantiation
          MultiplayerZoneSync.Instance.LinkData(MultiplayerZoneSync.Usage.ZoneGeneration, reference,
          ClientSetParent, null, zone);
          return;
        }

        // Instantiate prefab for server
        instance = MultiplayerMng.Instantiate<SaveablePrefab>(prefabId, objectData.Position, objectData.Rotation, reference).gameObject;
      }
      else
      {
        // Instantiate object locally
        instance = Object.Instantiate(objectData.Prefab, objectData.Position, objectData.Rotation);
      }

      // Parenting with worldPositionStays false keeps the local values, so the world position and
      // rotation are assigned again afterwards.
      instance.transform.SetParent(zone.SaveContainer, false);
      instance.transform.position = objectData.Position;
      instance.transform.rotation = objectData.Rotation;
      zone.OnObjectCreated(instance);
    }

    /// <summary>
    /// Creates one saved object from its JSON entry and queues its deserialization. The staging
    /// position advances for every entry that has a valid prefab id, whichever branch it takes.
    /// </summary>
    private void CreateLoadedPrefab(JObject data, Zone zone)
    {
      JObject prefabField = data.GetField("prefab");
      if (prefabField == null)
      {
        Debug.LogError("ZoneLoader::LoadZoneAsync:: Error loading. No prefab id field found for object data.");
        return;
      }

      // Legacy ids are converted first; a converted id of 0 counts as missing.
      uint prefabId = Prefabs.ConvertLegacyPrefabId(prefabField);
      if (prefabId == 0)
      {
        Debug.LogError("ZoneLoader::LoadZoneAsync:: Error loading instantiated object with empty prefab id.");
        return;
      }

      string name;
      bool multiplayerPrefab = Prefabs.TryGetMultiplayerPrefabName(prefabId, out name);

      // Clients link multiplayer prefabs by their saved reference id and load them through
      // ClientLoad; everyone else instantiates them with that reference and loads at the staging
      // position.
      if (Game.Mode.IsClient() & multiplayerPrefab)
      {
        MultiplayerZoneSync.Instance.LinkData(MultiplayerZoneSync.Usage.ZoneLoading, Prefabs.GetReferenceId(data),
        ClientLoad, data, zone);
      }
      else
      {
        SaveablePrefab instance = MultiplayerMng.Instantiate<SaveablePrefab>(prefabId, Prefabs.GetReferenceId(data));
        Load(data, _position, zone, instance);
      }

      // For example, the third valid entry after a reset is staged at (0, 5000, 100).
      _position += new Vector3(0f, 0f, 50f);
    }

    /// <summary>
    /// Parents and places the instance now and defers its deserialization to the internal list,
    /// which runs after every object has been created.
    /// </summary>
    private void Load(JObject data, Vector3 position, Zone zone, SaveablePrefab instance)
    {
      // Records the object's hash code in LevelLoader for the duration of this load; LoadZone
      // clears the set at the start and CleanUp clears it again.
      LevelLoader.Instance.HashCodes.Add(instance.gameObject.GetHashCode());
      instance.transform.SetParent(zone.SaveContainer, false);
      instance.transform.position = position;
      // The name is read now so the error message can still name the prefab if its GameObject is
      // gone when the action runs.
      string prefabName = instance.name;

      _internalDeferredLoading.Add(delegate
      {
        if (instance.gameObject == null)
        {
          Debug.LogError("ZoneLoader::LoadZoneAsync:: Error loading prefab [" + prefabName + "]->Object was modified before loading began.\nCheck the object's Awake, Start, Update and FixedUpdate methods for missing [LevelLoader.IsLoading] checks.");
          return;
        }

        // On a visit to a map-editor zone that has not been visited before, only the transform is
        // deserialized before the custom-map callbacks run; a thrown exception destroys the object
        // late.
        if (zone.IsMapEditor && !zone.HasVisited)
        {
          try
          {
            JSerializer.DeserializeInto(data.GetField("Transform"), instance.gameObject.transform);
            instance.CompleteTransformSerialization();
            instance.OnCustomMapLoaded();
          }
          catch (Exception e)
          {
            Debug.LogError("ZoneLoader::LoadZoneAsync:: Error loading editor object [" + instance.name + "] Object has now been destroyed.\n\n" + e);
            MultiplayerMng.Destroy(instance, DestroyDelay.LATE);
          }
        }
        else if (SavingUtilities.Load(instance, data) == false)
        {
          Debug.LogError(string.Format("ZoneLoader::LoadZoneAsync:: Error loading [{0}] [{1}]->Object has now been destroyed.", instance.name, instance.ReferenceId));
          MultiplayerMng.Destroy(instance, DestroyDelay.LATE);
        }

        // The zone is notified only if the object survived, so objects destroyed above are
        // skipped.
        if (instance.gameObject != null)
        {
          zone.OnObjectLoaded(instance.gameObject);
        }
      });
    }

    /// <summary>
    /// Loads a linked client instance at the world origin instead of the staging position.
    /// </summary>
    private void ClientLoad(MultiplayerZoneSync.Command command)
    {
      Load(command.Data, Vector3.zero, command.Zone, command.Instance);
    }

    /// <summary>
    /// Uses the default SetParent, which keeps the linked instance's current world position.
    /// </summary>
    private void ClientSetParent(MultiplayerZoneSync.Command command)
    {
      command.Instance.transform.SetParent(command.Zone.SaveContainer);
    }

    /// <summary>
    /// Adapts a queued Action to the collection callback shape; the zone argument is ignored.
    /// </summary>
    private void InvokeCallback(Action action, Zone zone)
    {
      LoadingActionUtilities.ExecuteDeferredAction(action);
    }

    /// <summary>
    /// Starting point for staging restored objects, 5000 units above the origin.
    /// </summary>
    private void ResetTemporaryLoadingPosition()
    {
      _position = new Vector3(0f, 5000f, 0f);
    }

    private float ProcessCollection_Async<T>(ICollection<T> collection, ProcessCollectionCallback<T> callback, Zone zone)
      => Timing.WaitUntilDone(ProcessCollection(collection, callback, zone));

    private CoroutineHandle ProcessCollection<T>(ICollection<T> collection, ProcessCollectionCallback<T> callback, Zone zone)
      => Timing.RunCoroutine(ProcessCollection_Sequence(collection, callback, zone), Segment.Update, 100);

    /// <summary>
    /// Processes the collection in batches and yields one frame after each batch, including the
    /// batch in which the enumerator ends.
    /// </summary>
    private IEnumerator<float> ProcessCollection_Sequence<T>(ICollection<T> collection, ProcessCollectionCallback<T> callback, Zone zone)
    {
      IEnumerator<T> enumerator = collection.GetEnumerator();
      int index = 0;

      bool stop = false;
      while (stop == false)
      {
        // The batch size is recomputed every frame from the collection's total count, so it
        // follows the player as the player moves.
        int step = GetProcessingSteps(collection.Count, zone.transform.position);

        for (int i = 0; i < step; i++)
        {
          if (enumerator.MoveNext() == false)
          {
            stop = true;
            break;
          }

          callback?.Invoke(enumerator.Current, zone);
          index++;
        }
        yield return 0f;
      }

      enumerator.Dispose();
    }

    /// <summary>
    /// Example in Stepped mode: 1000 items with the player 625 units away and _processes 4 give
    /// (625 - 125) / 4 = 125, and ceil(1000 / 125) = 8, which is above the minimum of 4, so 8 items
    /// run per frame.
    /// </summary>
    private int GetProcessingSteps(int quantity, Vector3 position)
    {
      int quantityPerFrame = ObjectProcessingMode == EObjectProcessingMode.Faster ? MAX_PROCESSING_STEPS_PER_FRAME : MIN_PROCESSING_STEPS_PER_FRAME;

      Transform player = GetClosestPlayer(position);
      // With no player transform, one item runs per frame.
      if (player.IsNullOrDestroyed())
      {
        return 1;
      }

      const float spawnDistance = 125;
      float distance = (position - player.position).magnitude;
      distance -= spawnDistance;
      distance /= _processes;

      // The distance is floored at 1, so a player within about 126 units, after the division,
      // requests the whole collection in a single frame.
      int requestedQuantity = Mathf.CeilToInt(quantity / Mathf.Max(1, distance));

      return Mathf.Max(requestedQuantity, quantityPerFrame);
    }

    /// <summary>
    /// Returns null when the player list is missing or empty. Otherwise it returns the player
    /// closest to the given position, or the first player when the game reports a single player.
    /// </summary>
    private Transform GetClosestPlayer(Vector3 position)
    {
      if (PlayerRegistry.AllPlayers.IsNullOrDestroyed() || PlayerRegistry.AllPlayers.Count == 0)
      {
        return null;
      }

      IPlayer nearestPlayer = PlayerRegistry.AllPlayers[0];
      if(Game.Mode.GetPlayersCount() == 1)
      {
        return nearestPlayer.transform;
      }

      float distance = (position - nearestPlayer.transform.position).magnitude;

      for (int i = 1; i < PlayerRegistry.AllPlayers.Count; i++)
      {
        IPlayer player = PlayerRegistry.AllPlayers[i];
        float playerDistance = (position - player.transform.position).magnitude;
        if (playerDistance < distance)
        {
          distance = playerDistance;
          nearestPlayer = player;
        }
      }

      return nearestPlayer.transform;
    }

    /// <summary>
    /// Server only. The session token is marked busy while the end-game zone loads and cleared when
    /// any other zone loads with the token still busy.
    /// </summary>
    private void UpdateSessionToken(Zone zone)
    {
      if (Game.Mode.IsServer() == false)
      {
        return;
      }

      if (zone.Equals(StrandedWorld.Instance.FindEndGameZone()))
      {
        MultiplayerMng.UpdateSessionToken_IsBusy(true);
      }
      else if (MultiplayerMng.GetSessionToken().IsBusy)
      {
        MultiplayerMng.UpdateSessionToken_IsBusy(false);
      }
    }

    /// <summary>
    /// Yields frame by frame until MultiplayerZoneSync reports linked or CLIENT_LINK_TIME unscaled
    /// seconds have passed; linking is first checked after one frame.
    /// </summary>
    private IEnumerator<float> ClientLinking()
    {
      float startTime = Time.unscaledTime;
      bool shutdown = false;
      do
      {
        if ((Time.unscaledTime - startTime > MultiplayerZoneSync.CLIENT_LINK_TIME) && !shutdown)
        {
          break;
        }

        yield return 0f;
      }
      while (!MultiplayerZoneSync.Instance.IsLinked());
    }
  }
}
