/*
 * Keeps the game world as a 7×7 grid of maps, 5×5 in legacy saves, along with zone positions, and
 * moves it between memory and disk. All static accessors read and write through
 * _worlds[_currentWorld], so PushWorld swaps in a second bundle and PopWorld returns to the first.
 * CreateWorld builds the grid from StrandedWorld.WORLD_SEED, zone points first and then maps.
 * SaveWorld writes a seed file plus one folder per tile, and LoadWorld validates that layout,
 * restores the seed, regenerates the zone points from it and reads the maps back. Bundle.Save and
 * Load instead pack a whole bundle into one gzip stream.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using SharpNeatLib.Maths;
using System;
using System.IO;
using System.IO.Compression;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Random = UnityEngine.Random;
using Prinelix;
using Prinelix.Utilities;
using Prinelix.Serialization.Json;
using Renmelia;

namespace Prinelix.Terrain
{
    public static class World
    {
        /// <summary>
        /// Value type holding one world; copies share the same arrays, so editing an array element
        /// through a copy affects the original, while reassigning a field of a copy does not.
        /// </summary>
        public struct Bundle
        {
            public Map[] Maps;
            public Vector2[] GenerationZonePositons;
            public Vector2[] GeneratedZonePoints; // these are all the generated points
            /// <summary>
            /// Resets this instance to 49 empty map slots and null position arrays, then returns a
            /// copy of the result; called on an array element, as PopWorld does, it resets that
            /// element in place.
            /// </summary>
            public Bundle Clear()
            {
                Maps = new Map[49];
                this.GenerationZonePositons = this.GeneratedZonePoints = null;
                return this;
            }

            /// <summary>
            /// Starting from default and clearing means Maps is never null, though every one of its
            /// slots is.
            /// </summary>
            public static Bundle New()
            {
                Bundle world = default;
                return world.Clear();
            }

            /// <summary>
            /// Writes the optional header, then for each of the 49 maps three Int32 lengths
            /// followed by the three buffers Maps.Save produced, then 49 zone positions, then a
            /// ushort count and the generated points, all through one gzip stream. Load reads these
            /// in exactly this order, so any change here must be mirrored there.
            /// GenerationZonePositons needs at least 49 entries and GeneratedZonePoints must be
            /// non-null.
            /// </summary>
            public void Save(Stream stream, byte[] header = null)
            {
                using (GZipStream gzip = new GZipStream(stream, CompressionMode.Compress, true)) // true to leave main stream open at end of using statment.
                {
                    if (header != null && header.Length != 0)
                    {
                        gzip.Write(header, 0, header.Length);
                    }

                    // The writer's using block ends before the gzip one, so all written data
                    // reaches gzip before it finishes compressing into the caller's stream.
                    using (BinaryWriter writer = new BinaryWriter(gzip))
                    {
                        for (int i = 0; i < 49; ++i)
                        {
                            var map = Maps[i];
                            // Each map is serialized into three separate in-memory buffers so
                            // their lengths are known and can be written ahead of the bytes.
                            using (MemoryStream dataStream = new MemoryStream())
                            using (MemoryStream heightmapStream = new MemoryStream())
                            using (MemoryStream impostorStream = new MemoryStream())
                            {
                                Prinelix.Terrain.Maps.Save(map, dataStream, heightmapStream, impostorStream);
                                byte[] dataBuffer = dataStream.ToArray();
                                byte[] heightmapBuffer = heightmapStream.ToArray();
                                byte[] impostorBuffer = impostorStream.ToArray();
                                // The lengths come first so Load can size its reads; for example
                                // lengths 1200, 132098 and 0 mean 12 bytes of lengths followed by
                                // 133298 bytes of content for this map.
                                writer.Write(dataBuffer.Length);
                                writer.Write(heightmapBuffer.Length);
                                writer.Write(impostorBuffer.Length);
                                writer.Write(dataBuffer);
                                writer.Write(heightmapBuffer);
                                writer.Write(impostorBuffer);
                            }
                        }
                        for (int i = 0; i < 49; ++i)
                        {
                            writer.Write(GenerationZonePositons[i]);
                        }

                        // The count is stored in 16 bits, matching the ReadUInt16 in Load.
                        writer.Write((ushort)GeneratedZonePoints.Length);
                        for (int i = 0; i < GeneratedZonePoints.Length; ++i)
                        {
                            writer.Write(GeneratedZonePoints[i]);
                        }
                    }
                }
            }

            /// <summary>
            /// Mirrors Save: header bytes are read into the caller's buffer, whose length says how
            /// many to consume, then 49 maps, 49 zone positions and the counted generated points
            /// replace this bundle's arrays. Because Bundle is a struct, the call changes the
            /// variable or array element it is made on.
            /// </summary>
            public void Load(Stream stream, bool createTextures, byte[] header = null)
            {
                using (GZipStream gzip = new GZipStream(stream, CompressionMode.Decompress, true)) // true to leave main stream open at end of using statment.
                {
                    if (header != null && header.Length != 0)
                    {
                        // The header is read from the decompressed stream because Save wrote it
                        // there, ahead of the map records.
                        gzip.Read(header, 0, header.Length);
                    }

                    using (BinaryReader reader = new BinaryReader(gzip))
                    {
                        this.Maps = new Map[49];
                        for (int i = 0; i < 49; ++i)
                        {
                            var map = new Map();
                            int dataLength = reader.ReadInt32();
                            int heightmapLength = reader.ReadInt32();
                            int impostorLength = reader.ReadInt32();
                            var dataBuffer = reader.ReadBytes(dataLength);
                            var heightmapBuffer = reader.ReadBytes(heightmapLength);
                            var impostorBuffer = reader.ReadBytes(impostorLength);

                            // Each buffer gets its own stream so Maps.Load sees exactly one map's
                            // bytes for each of the three parts.
                            using (MemoryStream dataStream = new MemoryStream(dataBuffer, 0, dataLength))
                            using (MemoryStream heightmapStream = new MemoryStream(heightmapBuffer, 0, heightmapLength))
                            using (MemoryStream impostorStream = new MemoryStream(impostorBuffer, 0, impostorLength))
                            {
                                Prinelix.Terrain.Maps.Load(map, dataStream, heightmapStream, impostorStream, false, createTextures);
                            }

                            this.Maps[i] = map;
                        }

                        GenerationZonePositons = new Vector2[49];
                        for (int i = 0; i < 49; ++i)
                        {
                            GenerationZonePositons[i] = reader.ReadVector2();
                        }

                        ushort length = reader.ReadUInt16();
                        GeneratedZonePoints = new Vector2[length];
                        for (int i = 0; i < length; ++i)
                        {
                            GeneratedZonePoints[i] = reader.ReadVector2();
                        }
                    }
                }
            }
            
            /// <summary>
            /// Appends a summary to the type name: the map count and a side length found by
            /// averaging sample counts over all maps and taking the square root. For example 49
            /// maps of 257×257 give 66049 samples each, an average of 66049 and a root of 257, so
            /// the line reads Maps[49] 257x257.
            /// </summary>
            public override string ToString()
            {
                string result = base.ToString();

                if (BravaNia.IsValid(Maps) && Maps.Length > 0)
                {
                    int sampleCount = 0;
                    foreach (var map in Maps)
                    {
                        sampleCount += map.HeightmapData.GetLength(0) * map.HeightmapData.GetLength(1);
                    }

                    sampleCount /= Maps.Length;
                    int size = (int)Mathf.Sqrt(sampleCount);
                    result += $"\nMaps[{Maps.Length}] {size}x{size}";
                }

                if (BravaNia.IsValid(GenerationZonePositons))
                {
                    result += $"\nGenerationZonePositons[{GenerationZonePositons.Length}]";
                }

                if (BravaNia.IsValid(GeneratedZonePoints))
                {
                    result += $"\nGeneratedZonePoints[{GeneratedZonePoints.Length}]";
                }

                return result;
            }
        }

        /// <summary>
        /// Limits the BinaryFormatter in LoadWorldSeed to resolving System.Int32; any other type
        /// name in the seed file throws SerializationException, which LoadWorldSeed turns into a
        /// failed result.
        /// </summary>
        private sealed class SeedBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                if (typeName == typeof(int).FullName)
                    return typeof(int);

                throw new SerializationException("Unexpected type in world seed file: " + typeName);
            }
        }

        /// <summary>
        /// Two slots: index 0 is the main world and index 1 holds a world stored by PushWorld;
        /// _currentWorld selects which one every accessor below uses.
        /// </summary>
        private static Bundle[] _worlds = new Bundle[] { Bundle.New(), Bundle.New() };
        private static int _currentWorld = 0;
        /// <summary>
        /// Returns a copy of the current bundle, but its arrays are still the live ones.
        /// </summary>
        public static Bundle CurrentWorld => _worlds[_currentWorld];

        
        /// <summary>
        /// The setter assigns through the array element, so it changes the stored bundle rather
        /// than a copy.
        /// </summary>
        private static Map[] _mapList { get => _worlds[_currentWorld].Maps; set => _worlds[_currentWorld].Maps = value; }
        public static Map[] MapList => _mapList;

        private static Vector2[] _generationZonePositons { get => _worlds[_currentWorld].GenerationZonePositons; set => _worlds[_currentWorld].GenerationZonePositons = value; }
        public static Vector2[] GenerationZonePositons => _generationZonePositons;
        private static Vector2[] _generatedZonePoints { get => _worlds[_currentWorld].GeneratedZonePoints; set => _worlds[_currentWorld].GeneratedZonePoints = value; }
        public static Vector2[] GeneratedZonePoints => _generatedZonePoints;
        public const string WORLD_SEED_FILENAME = "Seed.sdd";
        /// <summary>
        /// Number of tiles CreateWorld fills with default mission maps, as long as that many
        /// default maps exist.
        /// </summary>
        private const int NUM_MISSIONS = 4;

        public delegate void WorldSavedCallback(LoadingResult result);

        /// <summary>
        /// Stores world in slot 1 and makes it current, so MapList and the zone arrays refer to it
        /// until PopWorld.
        /// </summary>
        public static void PushWorld(Bundle world)
        {
            if (_currentWorld == 1)
			    Debug.LogError("World is already back-up. This is client map flow issue.");

            _worlds[++_currentWorld] = world;
        }

        /// <summary>
        /// Clears the pushed bundle in place and returns to slot 0; does nothing when slot 0 is
        /// already current, so the main world is never cleared here.
        /// </summary>
        public static void PopWorld()
        {
            if (_currentWorld == 0)
                return;

            _worlds[_currentWorld].Clear();
            _currentWorld--;
        }

        /// <summary>
        /// Makes sure FilePath.WORLD_FOLDER exists; an exception becomes a failed result carrying
        /// its message instead of propagating.
        /// </summary>
        private static LoadingResult CreateWorldFolders()
        {
            try
            {
                if (!Directory.Exists(FilePath.WORLD_FOLDER))
                {
                    Directory.CreateDirectory(FilePath.WORLD_FOLDER);
                }
            }
            catch (Exception e)
            {
                LoadingResult result = new LoadingResult();

                result.Message = "WORLD_MSG_WORLD_DIR_NOT_FOUND " + e.Message;
                result.Succeeded = false;

                return result;
            }
            return new LoadingResult
            {
                Succeeded = true
            };
        }

        /// <summary>
        /// Converts a 5×5 save into the 7×7 layout: loads the legacy folders, keeps references to
        /// those 25 maps, builds a fresh procedural 7×7 world (which also creates zone points),
        /// drops the legacy maps into its centre and saves. The copy must happen before
        /// CreateWorld, because CreateWorld replaces _mapList with a new array. If loading fails,
        /// SaveWorld is not called and result carries the load failure.
        /// </summary>
        public static void UpgradeLegacyWorld(out LoadingResult result)
        {
            Map[] mergedMaps = new Map[5 * 5];
            result = LoadWorld_(true);

            if (result.Succeeded)
            {
                CopyLegacyMapsRefs(mergedMaps);
                CreateWorld(true);
                MergeLegacyMaps(mergedMaps);
                // With a null callback the outcome of this save is not passed back, so result
                // reflects only the load.
                SaveWorld(null);
            }
        }

        // NOTE: Using map reference pointers to maintain shared maps between references.
        static void CopyLegacyMapsRefs(Map[] maps)
        {
            // Copies the 25 loaded entries row by row, using the same y * 5 + x index for source
            // and target.
            for (int x = 0; x < 5; x++)
            {
                for (int y = 0; y < 5; y++)
                {
                    int index = y * 5 + x;
                    maps[index] = _mapList[index];
                }
            }
        }

        /// <summary>
        /// Centres the 5×5 grid inside the 7×7 one with an offset of (7 - 5) / 2 = 1 on each axis.
        /// For example legacy (0,0) lands at (1,1), index 8, and legacy (4,4) at (5,5), index 40;
        /// the outer ring of 24 tiles keeps its procedural maps. Requires _mapList to already hold
        /// 49 entries.
        /// </summary>
        static void MergeLegacyMaps(Map[] legacyMaps)
        {
            int newWorldOffsetX = (7 - 5) / 2;
            int newWorldOffsetY = (7 - 5) / 2;
            for (int x = 0; x < 5; x++)
            {
                for (int y = 0; y < 5; y++)
                {
                    Map legacyMap = legacyMaps[y * 5 + x];
                    int newX = x + newWorldOffsetX;
                    int newY = y + newWorldOffsetY;
                    int index = newY * 7 + newX;
                    _mapList[index] = legacyMap;
                }
            }
        }

        /// <summary>
        /// Checks the on-disk layout before loading, stopping at the first problem: the seed file
        /// must exist, the world folder must have at least one subfolder, every tile folder named
        /// by GetWorldMapFolderName must exist, and each map folder inside must pass
        /// Maps.ValidateMapFolder. IO exceptions become failed results carrying their message.
        /// </summary>
        static LoadingResult ValidateWorldFolders(bool legacy = false)
        {
            if (!File.Exists(PathTools.Combine(FilePath.WORLD_FOLDER, WORLD_SEED_FILENAME)))
            {
                LoadingResult result = new LoadingResult();

                result.Message = "WORLD_MSG_SEED_FILE_MISSING";
                result.Succeeded = false;

                return result;
            }

            try
            {
                if (Directory.GetDirectories(FilePath.WORLD_FOLDER).Length == 0)
                {
                    return new LoadingResult
                    {
                        Message = "WORLD_MSG_EMPTY_WORLD_FOLDER",
                        Succeeded = false
                    };
                }
            }
            catch (Exception e)
            {
                return new LoadingResult
                {
                    Message = e.Message,
                    Succeeded = false
                };
            }

            try
            {
                // Legacy worlds use a 5×5 grid of folders named x_y, current ones a 7×7 grid named
                // by index.
                int numTiles = legacy ? 5 : 7;
                for (int i = 0; i < numTiles * numTiles; ++i)
                {
                    string worldFolderName = GetWorldMapFolderName(i, legacy);
                    string worldFolder = PathTools.Combine(FilePath.WORLD_FOLDER, worldFolderName);
                    if (Directory.Exists(worldFolder))
                    {
                        var maps = Directory.GetDirectories(worldFolder);
                        foreach (var mapPath in maps)
                        {
                            string mapFolderName = Path.GetFileName(mapPath);
                            if(!Maps.ValidateMapFolder(PathTools.Combine(worldFolder,mapFolderName), mapFolderName))
                            {
                                return new LoadingResult
                                {
                                    Message = "WORLD_MSG_MISSING_MAP_FOLDER " + mapFolderName,
                                    Succeeded = false
                                };
                            }
                        }
                    }
                    else
                    {
                        return new LoadingResult
                        {
                            Message = "WORLD_MSG_MISSING_WORLD_FOLDER",
                            Succeeded = false
                        };
                    }
                }
            }
            catch (Exception e)
            {
                return new LoadingResult
                {
                    Message = e.Message,
                    Succeeded = false
                };
            }

            return new LoadingResult
            {
                Succeeded = true
            };
        }

        /// <summary>
        /// Builds a map whose biome and heightmap are both generated from the same value,
        /// StrandedWorld.WORLD_SEED - seed. The name comes from seed and the Id from index, so
        /// index 3 gets INTERNAL_PROCEDURAL_3. Object data starts empty and the small preview image
        /// is drawn from the new heightmap.
        /// </summary>
        private static Map CreateProceduralMap(int index, int seed)
        {
            Map map = new Map();
            Zone.BiomeType biome = WorldTools.GenerateZoneBiome(Zone.BiomeType.RANDOM, StrandedWorld.WORLD_SEED - seed);
            // Tile 0 is the spawn tile, so it always gets a small island; the heightmap below is
            // generated after this override and follows the forced biome.
            if (index == 0)
            {
                biome = Zone.BiomeType.ISLAND_SMALL;
            }

            float[,] heightmap = WorldTools.GenerateZoneHeightmap(biome, StrandedWorld.WORLD_SEED - seed);
            map.EditorData = new MapEditorData()
            {
                Name = MapNameGenerator.GenerateRandomMapName(seed),
                Id = string.Format("{0}_{1}", "INTERNAL_PROCEDURAL", index),
                VersionNumber = 0,
                Biome = biome,
                Author = "Driftwood Studio",
                Description = "MAP_DESC_PROCEDURAL"
            };
            map.ObjectData = new Prinelix.Serialization.Json.JObject();
            map.HeightmapData = heightmap;
            map.EditorData.SmallPreviewImage = MapTools.CreateHeightmapTexture(map.HeightmapData);
            return map;
        }

        /// <summary>
        /// Finds replaceMap by reference among the 49 slots and swaps in a fresh procedural map.
        /// The seed counter rises with i, so it always equals the slot index, the same seed
        /// CreateWorld uses for that slot. Returns false with proceduralMap null when the map is
        /// not in the list.
        /// </summary>
        public static bool ReplaceMapWithProceduralMap(Map replaceMap, out Map proceduralMap)
        {
            proceduralMap = null;
            int seed = 0;
            for (int i = 0; i < 49; ++i)
            {
                if (_mapList[i] == replaceMap)
                {
                    Map procMap = CreateProceduralMap(i, seed);
                    _mapList[i] = procMap;
                    proceduralMap = procMap;
                    return true;
                }
                seed++;
            }

            return false;
        }

        /// <summary>
        /// Swaps only the first slot holding mapToReplace, compared by reference; nothing happens
        /// when it is absent.
        /// </summary>
        public static void ReplaceMap(Map mapToReplace, Map replacingMap)
        {
            for (int i = 0; i < 49; ++i)
            {
                if (_mapList[i] == mapToReplace)
                {
                    _mapList[i] = replacingMap;
                    break;
                }
            }
        }

        /// <summary>
        /// Picks NUM_MISSIONS distinct tile indices from a generator seeded with
        /// StrandedWorld.WORLD_SEED, so the same seed gives the same mission tiles. Duplicates are
        /// redrawn until an unused index comes up, and the lower bound of 1 keeps tile 0 out.
        /// </summary>
        static int[] CreateMissionTiles()
        {
            FastRandom rnd = new FastRandom(StrandedWorld.WORLD_SEED);

            int worldSize = 48;
            int[] tileIndexes = new int[NUM_MISSIONS];
            List<int> added = new List<int>();
            for (int i = 0; i < NUM_MISSIONS; ++i)
            {
                int tileIndex = rnd.Next(1, worldSize); // Tile 0 is reserved for the spawn island
                while (added.Contains(tileIndex))
                {
                    tileIndex = rnd.Next(1, worldSize);
                }
                added.Add(tileIndex);

                tileIndexes[i] = tileIndex;
            }

            return tileIndexes;
        }

		/// <summary>
		/// Builds a new world in the current bundle from StrandedWorld.WORLD_SEED. Zone points come
		/// first, then every slot gets a procedural map seeded by its index. Legacy mode stops
		/// there, leaving UpgradeLegacyWorld to overwrite the centre. Otherwise each of the 49
		/// tiles is filled again: mission tiles take default maps until the default list runs out,
		/// and the rest get procedural maps built with the same index seed.
		/// </summary>
		public static void CreateWorld(bool legacy = false)
        {
			CreateWorldZonePoints(StrandedWorld.WORLD_SEED);

            _mapList = new Map[49];
            // CreateWorldZonePoints has just set _generationZonePositons to 49 entries, so this
            // fills every slot.
            for (int i = 0; i < _generationZonePositons.Length; ++i)
            {
				int seed = i;
				Map map = CreateProceduralMap(i, seed);
                _mapList[i] = map;
            }

            if (legacy)
                return;

            int[] missionPositionInds = CreateMissionTiles();
            int missionIndex = 0;

            // Default maps are loaded on demand, so mission tiles can be filled even when nothing
            // else has loaded them yet.
            if(Maps.DefaultMapList.Count == 0)
            {
                Maps.LoadDefaultMaps(out _);
            }

            for(int w = 0; w < 49; w++)
            {
                bool isMissionTile = false;
                for (int i = 0; i < NUM_MISSIONS; ++i)
                {
                    if (w == missionPositionInds[i])
                    {
                        isMissionTile = true;
                        break;
                    }
                }

                // Mission maps are handed out by ascending tile index, not in the order
                // CreateMissionTiles returned; for example tiles 30, 5, 12, 41 receive default
                // maps 2, 0, 1, 3.
                if (isMissionTile && missionIndex < Maps.DefaultMapList.Count)
                {
                    Map map = Maps.DefaultMapList[missionIndex];
                    _mapList[w] = map;
                    // The preview is replaced on the DefaultMapList entry itself, since the slot
                    // holds that same object, so the default map carries the mission icon too.
                    map.EditorData.SmallPreviewImage = Resources.Load("Icons/WorldMap_Icon_Mission") as Texture2D;
                    missionIndex++;
                }
                else
                {
                    int seed = w;
                    Map map = CreateProceduralMap(w, seed);
                    _mapList[w] = map;
                }
            }
		}

		/// <summary>
		/// Generates candidate points over a square 500 * 1.25 * 7 = 4375 units wide, then picks 49
		/// distinct ones for the zones using a generator seeded with seed. Zone 0 always takes
		/// point 0; a random draw is still made for it, so later zones get the same sequence of
		/// draws, and point 0 is then excluded from later picks. At least 49 generated points are
		/// needed to find 49 distinct indices.
		/// </summary>
		public static void CreateWorldZonePoints(int seed)
		{
            int numZones = 49;
            float islandRadius = 250 * 2;
            float mapWidth = islandRadius * 1.25f * 7;
            int numSamplesAvg = 30;

            _generatedZonePoints = ZonePositionGenerator.GeneratePoints(seed, islandRadius, new Vector2(mapWidth, mapWidth), numSamplesAvg);

            _generationZonePositons = new Vector2[numZones];

            FastRandom random = new FastRandom(seed);
            List<int> added = new List<int>();
            int availablePositions = _generatedZonePoints.Length;
            for (int i = 0; i < numZones; ++i)
            {
                int randomInd = random.Next(0, availablePositions);
                while (added.Contains(randomInd))
                {
                    randomInd = random.Next(0, availablePositions);
                }

                if (i == 0)
                {
                    randomInd = 0;
                }

                added.Add(randomInd);

                _generationZonePositons[i] = _generatedZonePoints[randomInd];
            }

            if (_generationZonePositons.Length < numZones - 1)
            {
                Debug.LogError("Error: Not enough island positions");
            }
        }

        /// <summary>
        /// Runs folder creation, seed save and map save in order, stopping at the first failure. On
        /// failure the whole world folder is emptied, which also removes any earlier save there,
        /// before reporting. The callback runs synchronously and may be null.
        /// </summary>
        public static void SaveWorld(WorldSavedCallback callback)
        {
            var result = CreateWorldFolders();

            if (result.Succeeded)
            {
                result = SaveWorldSeed();
            }
            
            if (result.Succeeded)
            {
                result = SaveWorldMaps();
            }

            if (!result.Succeeded)
            {
                DeleteWorld(FilePath.WORLD_FOLDER);
                
                if (callback != null)
                    callback(result);
                
                return;
            }

            if (callback != null)
                callback(result);
        }

        /// <summary>
        /// Empties folderPath by deleting its files and its subfolders recursively, but keeps the
        /// folder itself. Blank or missing paths are ignored and errors are logged, not thrown, so
        /// the folder can end up partly emptied.
        /// </summary>
        private static void DeleteWorld(string folderPath)
        {
            if (string.IsNullOrWhiteSpace(folderPath))
                return;
            
            DirectoryInfo info;

            try
            {
                if (!Directory.Exists(folderPath))
                    return;
                    
                info = new DirectoryInfo(folderPath);

                foreach (FileInfo file in info.EnumerateFiles())
                {
                    file.Delete();
                }
                foreach (DirectoryInfo directory in info.EnumerateDirectories())
                {
                    directory.Delete(true);
                }
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogException(e);
            }
        }

        // SAVING

        private static LoadingResult SaveWorldSeed()
        {
            try
            {
                // Writes StrandedWorld.LOCAL_WORLD_SEED and overwrites any existing seed file;
                // LoadWorldSeed reads it back through SeedBinder, which accepts only an int, so
                // loading succeeds only if this value is an int.
                BinaryFormatter formatter = new BinaryFormatter();
                string seed_path = PathTools.Combine(FilePath.WORLD_FOLDER, WORLD_SEED_FILENAME);
                using (FileStream fs = new FileStream(seed_path, FileMode.Create, FileAccess.Write, FileShare.ReadWrite))
                {
                    formatter.Serialize(fs, StrandedWorld.LOCAL_WORLD_SEED);
                }

                LoadingResult result = new LoadingResult();
                result.Message = "WORLD_MSG_SUCCESS";
                result.Succeeded = true;

                return result;
            }
            catch (Exception e)
            {
                LoadingResult result = new LoadingResult();
                result.Message = "WORLD_MSG_ERROR_SAVING_WORLD_SEED " + e.Message;
                result.Succeeded = false;
                
				Debug.LogError("World::SaveWorldSeed:: " + e.Message);

                return result;
            }
        }

        /// <summary>
        /// Writes each of the 49 maps into a folder named by its index, the same names
        /// GetWorldMapFolderName gives for non-legacy worlds. Any existing tile folder is deleted
        /// and recreated first, so map folders from an earlier save do not survive. The first
        /// exception ends the loop, leaving earlier tiles written, and returns a failed result.
        /// </summary>
        private static LoadingResult SaveWorldMaps()
        {
            try
            {
                for (int i = 0; i < 49; ++i)
                {
                    string mapFolderPath = PathTools.Combine(FilePath.WORLD_FOLDER, i.ToString());

                    // Attempts to delete just in case the folder already existed
                    if (Directory.Exists(mapFolderPath))
                    {
                        Directory.Delete(mapFolderPath, true);
                    }

                    Directory.CreateDirectory(mapFolderPath);

                    // compatibility for older
                    Maps.DeleteMapFolder(Directory.GetDirectories(mapFolderPath));

                    Maps.SaveMap(_mapList[i], mapFolderPath);
                }

                LoadingResult result = new LoadingResult();
                result.Message = "WORLD_MSG_SUCCESS";
                result.Succeeded = true;

                return result;
            }
            catch (Exception e)
            {
                LoadingResult result = new LoadingResult();
                result.Message = "WORLD_MSG_ERROR_SAVING_WORLD " + e.Message;
                result.Succeeded = false;
                
				Debug.LogError("World::SaveWorldMaps:: " + e.Message);

                return result;
            }
        }
        
        // LOADING

        public static LoadingResult LoadWorld()
        {
            // Non-legacy load; the legacy path is reached only through UpgradeLegacyWorld.
            return LoadWorld_(false);
        }

        /// <summary>
        /// Validates the folder layout, restores the seed, then loads maps, returning the first
        /// failure. Zone points are not stored in these folders, so a current world regenerates
        /// them from the loaded seed; legacy loads skip this because CreateWorld rebuilds them
        /// during the upgrade. A validation failure is reported with the validation message
        /// appended to its own message.
        /// </summary>
        private static LoadingResult LoadWorld_(bool legacy = false)
        {
            LoadingResult result2 = ValidateWorldFolders(legacy);

            if (result2.Succeeded)
            {
                LoadingResult result6 = LoadWorldSeed();

                if (!result6.Succeeded)
                {
                    return result6;
                }

                // Must run after LoadWorldSeed so the points come from the saved seed rather than
                // the one set before loading.
                if (!legacy)
                {
                    CreateWorldZonePoints(StrandedWorld.WORLD_SEED);
                }

                LoadingResult result5 = LoadWorldMaps(legacy);

                if (!result5.Succeeded)
                {
                    return result5;
                }

                return new LoadingResult
                {
                    Succeeded = true
                };
            }
            else
            {
                LoadingResult result = new LoadingResult();

                result.Message = "WORLD_MSG_ERROR_VALIDATING_WORLD_STRUCTURE " + result2.Message;
                result.Succeeded = false;
                
				Debug.LogError("World::LoadWorld:: " + result2.Message);

                return result;
            }
        }

        public static bool CheckWorldSeedFileExists()
        {
            string seed_path = PathTools.Combine(FilePath.WORLD_FOLDER, WORLD_SEED_FILENAME);
            return File.Exists(seed_path);
        }

        /// <summary>
        /// Reads the int seed and hands it to StrandedWorld.SetWorldSeed as a string; a missing
        /// file, unreadable data or a type other than int becomes a failed result carrying the
        /// exception message.
        /// </summary>
        private static LoadingResult LoadWorldSeed()
        {
            try
            {
                BinaryFormatter formatter = new BinaryFormatter();
                formatter.Binder = new SeedBinder();
                string seed_path = PathTools.Combine(FilePath.WORLD_FOLDER, WORLD_SEED_FILENAME);
                using (FileStream fs = new FileStream(seed_path, FileMode.Open, FileAccess.Read))
                {
                    StrandedWorld.SetWorldSeed(((int)formatter.Deserialize(fs)).ToString());
                }

                LoadingResult result2 = new LoadingResult();

                result2.Message = "WORLD_MSG_SUCCESS";
                result2.Succeeded = true;
                
				Debug.Log("World::LoadWorldSeed:: Success.");

                return result2;
            }   
            catch (Exception e)
            {
                LoadingResult result = new LoadingResult();

                result.Message = "WORLD_MSG_ERROR_LOADING_WORLD_SEED " + e.Message;
                result.Succeeded = false;
                
				Debug.LogError("World::LoadWorldSeed:: " + e.Message);

                return result;
            }
        }

        /// <summary>
        /// Replaces the current map list with a fresh numTiles² array and loads every map folder
        /// found in each tile folder into that tile's slot; if a tile holds several, the last one
        /// read stays. A VersionException stops all loading at once, while other per-map errors are
        /// appended to the message and loading continues. A missing tile folder throws from
        /// GetDirectories and ends in the outer catch. Slots whose folders yield no map stay null.
        /// </summary>
        private static LoadingResult LoadWorldMaps(bool legacy = false)
        {
            LoadingResult result = new LoadingResult();

            result.Succeeded = true;

            try
            {
                int numTiles = legacy ? 5 : 7;
                _mapList = new Map[numTiles * numTiles];
                bool versionMismatch = false;
                // versionMismatch ends the outer loop; the break below ends the inner one.
                for (int i = 0; i < numTiles * numTiles && !versionMismatch; ++i)
                {
                    string folderName = GetWorldMapFolderName(i, legacy);
                    string folderPath = PathTools.Combine(FilePath.WORLD_FOLDER, folderName);
                    var dirInfo = Directory.GetDirectories(folderPath);
                    foreach (var info in dirInfo)
                    {
                        string mapFolderName = Path.GetFileName(info);
                        string mapFolderPath = PathTools.Combine(folderPath, mapFolderName);

                        Map map = null;

                        try
                        {
                            map = Maps.LoadMap(mapFolderPath, mapFolderName, true);
                            _mapList[i] = map;
                        }
                        catch (VersionException e)
                        {
                            result.Message = "WORLD_MSG_MAP_VERSION_EXCEPTION";
                            result.Succeeded = false;
                            
							Debug.LogError("World::LoadWorldMaps:: " + e.Message);

                            versionMismatch = true;
                            break;
                        }
                        catch (Exception e)
                        {
                            // Messages are appended, so several failed maps all show up in one
                            // result.
                            result.Message += "WORLD_MSG_ERROR_LOADING_MAP " + mapFolderName + "\n\n" + e.Message;
                            result.Succeeded = false;
                            
							Debug.LogError("World::LoadWorldMaps:: " + e.Message);
                        }
                    }
                }

                if (result.Succeeded)
                {
                    result.Message = "WORLD_MSG_SUCCESS";

					Debug.Log("World::LoadWorldMaps:: Success.");
                }

                return result;
            }
            catch (Exception e)
            {
                result.Message = "WORLD_MSG_ERROR_LOADING_WORLD_MAPS " + e.Message;
                result.Succeeded = false;

				Debug.LogError("World::LoadWorldMaps:: " + e.Message);

                return result;
            }
        }

        /// <summary>
        /// Legacy indices map row by row onto x_y names, for example 7 gives x = 2, y = 1 and the
        /// name 2_1; current worlds just use the index, such as 7.
        /// </summary>
        static string GetWorldMapFolderName(int index, bool legacy = false)
        {
            if (legacy)
            {
                int x = index % 5;
                int y = ((index - x) / 5);
                return $"{x}_{y}";
            }
            return $"{index}";
        }

        /// <summary>
        /// Reads a 257×257 grid of 16-bit samples, 132098 bytes, and scales each to the range 0 to
        /// 1 by dividing by 65535. If the file cannot be opened or read, the error is logged and an
        /// all-zero heightmap is returned; a shorter file leaves the unread samples at zero.
        /// </summary>
        public static float[,] ImportHeightmapFromRawFile(string path)
        {
            float[,] heightmap = new float[257,257];

            int size = 257 * 257;
            size *= 2;

            byte[] raw = new byte[size];

            try
            {
                using (FileStream fileStream = new FileStream(path, FileMode.Open, FileAccess.Read))
                {
                    try
                    {
                        fileStream.Read(raw, 0, size);
                    }
                    catch (ArgumentException)
                    {
                        throw new Exception("Error raw heightmap import.");
                    }
                }
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogError("World::ImportHeightmapFromRawFile::\n\n" + e.Message);
                
                return heightmap;
            }

            // Buffer to float
            int index = 0;
            for (int i = 0; i < 257; ++i)
            {
                for (int j = 0; j < 257; ++j)
                {
                    // The first byte is the low one: bytes 0x00, 0x80 give 0 + 128 * 256 = 32768,
                    // about 0.5 after scaling, and 0xFF, 0xFF give 65535, exactly 1.
                    float value = raw[index++] + raw[index++] * 256;
                    // Rows are flipped vertically: file row 0 goes to heightmap row 256 and file
                    // row 256 to row 0.
                    heightmap[257 - i - 1, j] = value / 65535;
                }
            }

            return heightmap;
        }
    }
}
