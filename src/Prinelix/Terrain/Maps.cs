// The game's map store: reads and writes maps (editor data, objects, heightmap, preview) and keeps the lists of built-in, local and downloaded maps.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Prinelix.Serialization.Json;
using UnityEngine;

namespace Prinelix.Terrain
{
    /// <summary>
    /// A map lives in a folder named after its Id, with three files: the data (editor data and
    /// objects, as JSON), the heightmap (binary) and the preview image. Save and Load write and
    /// read the same three parts to and from streams, so a world can pack its maps into one file.
    /// </summary>
    public static class Maps
    {
        /// <summary>
        /// The three file names of a map folder; SaveMap writes all three, while ValidateMapFolder
        /// and LoadMap require only the first two, so a folder without Preview.data still loads,
        /// with no preview.
        /// </summary>
        public const string DATA_FILENAME = "Map.json";
        public const string HEIGHTMAP_FILENAME = "Heightmap.data";
        public const string PREVIEW_FILENAME = "Preview.data";

        /// <summary>
        /// The layout of the data part. A map written by a newer layout cannot be read.
        /// </summary>
        public const int FORMAT_VERSION = 1;

        /// <summary>
        /// Built-in maps ship with the game in this folder under the persistent data path.
        /// </summary>
        public const string DEFAULT_MAPS_FOLDER_NAME = "DefaultMaps";

        /// <summary>
        /// Each list is cleared and refilled by its own loader; SaveMap and DeleteMap also edit the
        /// user list, keeping at most one entry per map Id.
        /// </summary>
        private static readonly List<Map> _defaultMapList = new List<Map>();
        private static readonly List<Map> _userMapList = new List<Map>();
        private static readonly List<Map> _remoteMaps = new List<Map>();

        /// <summary>
        /// DefaultMapList hands out the list itself, so callers can change it; the other three are
        /// read-only views of the live lists, and AllMapList is built lazily in the order default,
        /// user, remote, so it reflects later loads.
        /// </summary>
        public static List<Map> DefaultMapList => _defaultMapList;
        public static IEnumerable<Map> UserMapList => _userMapList;
        public static IEnumerable<Map> RemoteMaps => _remoteMaps;
        public static IEnumerable<Map> AllMapList => _defaultMapList.Concat(_userMapList).Concat(_remoteMaps);

        #region Streams

        /// <summary>
        /// Writes the map's three parts into streams the caller owns, which stay open afterwards;
        /// Load reads the same layout back.
        /// </summary>
        public static void Save(Map map, Stream dataStream, Stream heightmapStream, Stream impostorStream)
        {
            if (map == null)
                throw new ArgumentNullException(nameof(map));

            // The data part is one JSON object: FormatVersion, EditorData and, only when the map
            // has any, Objects.
            JObject root = new JObject();
            root.AddField("FormatVersion", FORMAT_VERSION);
            root.AddField("EditorData", SaveEditorData(map.EditorData));
            if (map.ObjectData != null)
            {
                root.AddField("Objects", map.ObjectData);
            }

            // Written as UTF-8 without a byte order mark, which Load reads with a UTF-8 reader
            // that does not look for one.
            byte[] data = Encoding.UTF8.GetBytes(root.ToString());
            dataStream.Write(data, 0, data.Length);

            // The heightmap part is two Int32 values, rows then columns, followed by rows ×
            // columns Single values row by row, all little-endian as BinaryWriter writes; a 513 ×
            // 513 heightmap takes 8 + 263,169 × 4 = 1,052,684 bytes. The true argument leaves
            // heightmapStream open.
            using (BinaryWriter writer = new BinaryWriter(heightmapStream, Encoding.UTF8, true))
            {
                float[,] heights = map.HeightmapData;
                // A null heightmap is written as 0 rows and 0 columns with no values, which Load
                // reads back as an empty 0 × 0 array rather than null.
                int rows = heights != null ? heights.GetLength(0) : 0;
                int columns = heights != null ? heights.GetLength(1) : 0;
                writer.Write(rows);
                writer.Write(columns);
                for (int y = 0; y < rows; y++)
                {
                    for (int x = 0; x < columns; x++)
                    {
                        writer.Write(heights[y, x]);
                    }
                }
            }

            // An empty or missing preview writes nothing, so the third part is empty and Load
            // turns it back into null bytes.
            byte[] preview = map.EditorData?.LargePreviewImageBytes;
            if (preview != null && preview.Length > 0)
            {
                impostorStream.Write(preview, 0, preview.Length);
            }
        }

        /// <summary>
        /// Fills map from the three parts. Throws VersionException for a data part of a newer
        /// layout. With createTextures the preview textures are made too.
        /// </summary>
        public static void Load(Map map, Stream dataStream, Stream heightmapStream, Stream impostorStream, bool legacy, bool createTextures)
        {
            if (map == null)
                throw new ArgumentNullException(nameof(map));

            // leaveOpen true keeps dataStream open for the caller; the 1024 buffer size affects
            // only how it is read.
            string json;
            using (StreamReader reader = new StreamReader(dataStream, Encoding.UTF8, false, 1024, true))
            {
                json = reader.ReadToEnd();
            }

            JObject root = new JObject(json);
            // A data part with no FormatVersion field is taken as the current layout; a larger
            // number stops the load before any field of map is changed.
            int formatVersion = root.HasField("FormatVersion") ? root.GetField("FormatVersion").GetValue<int>() : FORMAT_VERSION;
            if (formatVersion > FORMAT_VERSION)
            {
                throw new VersionException("Maps::Load:: Map format " + formatVersion + " is newer than " + FORMAT_VERSION + ".");
            }

            // A missing or null EditorData field gives default editor data marked Valid = false,
            // and the load carries on.
            map.EditorData = LoadEditorData(root.GetField("EditorData"));
            // ObjectData is never null after a load: a data part without Objects gives an empty
            // JObject.
            map.ObjectData = root.HasField("Objects") ? root.GetField("Objects") : new JObject();

            using (BinaryReader reader = new BinaryReader(heightmapStream, Encoding.UTF8, true))
            {
                // These reads throw EndOfStreamException when the heightmap part is shorter than
                // its header says.
                int rows = reader.ReadInt32();
                int columns = reader.ReadInt32();
                float[,] heights = new float[rows, columns];
                for (int y = 0; y < rows; y++)
                {
                    for (int x = 0; x < columns; x++)
                    {
                        heights[y, x] = reader.ReadSingle();
                    }
                }
                map.HeightmapData = heights;
            }

            // The preview part is copied from the stream's current position to its end; a
            // zero-length part leaves LargePreviewImageBytes null.
            using (MemoryStream preview = new MemoryStream())
            {
                impostorStream.CopyTo(preview);
                map.EditorData.LargePreviewImageBytes = preview.Length > 0 ? preview.ToArray() : null;
            }

            // CreateTextures makes Unity textures, which needs the main thread, so a caller
            // reading on another thread passes false and calls Map.CreateTextures later.
            if (createTextures)
            {
                map.CreateTextures();
            }
        }

        /// <summary>
        /// Null editor data is saved as the values of a new MapEditorData, and null strings as
        /// empty strings, so on load they come back as "" instead of the fallbacks LoadEditorData
        /// uses for absent fields.
        /// </summary>
        private static JObject SaveEditorData(MapEditorData editorData)
        {
            editorData = editorData ?? new MapEditorData();

            JObject data = new JObject();
            data.AddField("VersionNumber", editorData.VersionNumber);
            data.AddField("Id", editorData.Id ?? string.Empty);
            data.AddField("GameVersionNumber", editorData.GameVersionNumber ?? string.Empty);
            // Biome, Source and State are stored as their integer values, so renumbering these
            // enums changes how existing maps read.
            data.AddField("Biome", (int)editorData.Biome);
            data.AddField("Name", editorData.Name ?? string.Empty);
            data.AddField("Author", editorData.Author ?? string.Empty);
            data.AddField("Description", editorData.Description ?? string.Empty);
            data.AddField("DateCreated", editorData.DateCreated ?? string.Empty);
            data.AddField("DateEdited", editorData.DateEdited ?? string.Empty);
            data.AddField("DateAdded", editorData.DateAdded ?? string.Empty);
            data.AddField("Source", (int)editorData.Source);
            data.AddField("State", (int)editorData.State);
            return data;
        }

        private static MapEditorData LoadEditorData(JObject data)
        {
            MapEditorData editorData = new MapEditorData();
            if (data == null || data.IsNull())
            {
                editorData.Valid = false;
                return editorData;
            }

            // Each absent field falls back: VersionNumber, Source and State to 0, Id,
            // GameVersionNumber and Biome to the new MapEditorData's own values, the texts to
            // empty strings and the three dates to "--".
            editorData.VersionNumber = GetInt(data, "VersionNumber", 0);
            editorData.Id = GetString(data, "Id", editorData.Id);
            editorData.GameVersionNumber = GetString(data, "GameVersionNumber", editorData.GameVersionNumber);
            editorData.Biome = (Zone.BiomeType)GetInt(data, "Biome", (int)editorData.Biome);
            editorData.Name = GetString(data, "Name", string.Empty);
            editorData.Author = GetString(data, "Author", string.Empty);
            editorData.Description = GetString(data, "Description", string.Empty);
            editorData.DateCreated = GetString(data, "DateCreated", "--");
            editorData.DateEdited = GetString(data, "DateEdited", "--");
            editorData.DateAdded = GetString(data, "DateAdded", "--");
            editorData.Source = (MapEditorData.EMapSource)GetInt(data, "Source", 0);
            editorData.State = (MapEditorData.EMapState)GetInt(data, "State", 0);
            return editorData;
        }

        /// <summary>
        /// Only absence falls back; a field that is present is converted by GetValue, whatever it
        /// holds.
        /// </summary>
        private static int GetInt(JObject data, string key, int fallback)
        {
            return data.HasField(key) ? data.GetField(key).GetValue<int>() : fallback;
        }

        private static string GetString(JObject data, string key, string fallback)
        {
            return data.HasField(key) ? data.GetField(key).GetValue<string>() : fallback;
        }

        #endregion

        #region Folders

        /// <summary>
        /// A map folder is valid when it holds the data and heightmap files.
        /// </summary>
        public static bool ValidateMapFolder(string mapFolderPath, string mapFolderName)
        {
            // A null, empty or absent folder path is invalid; the preview file is not required.
            if (string.IsNullOrEmpty(mapFolderPath) || !Directory.Exists(mapFolderPath))
                return false;

            return File.Exists(Path.Combine(mapFolderPath, DATA_FILENAME)) &&
                   File.Exists(Path.Combine(mapFolderPath, HEIGHTMAP_FILENAME));
        }

        /// <summary>
        /// Writes the map into a folder named after its Id inside folderPath, replacing what was
        /// there, and keeps a saved user map in the user list.
        /// </summary>
        public static void SaveMap(Map map, string folderPath)
        {
            if (map == null)
                throw new ArgumentNullException(nameof(map));

            // The folder name is the map's Id, so saving two maps with the same Id into one
            // folderPath overwrites the first; CreateDirectory does nothing when the folder
            // already exists.
            string mapFolderPath = Path.Combine(folderPath, map.EditorData.Id);
            Directory.CreateDirectory(mapFolderPath);

            // FileMode.Create truncates existing files, and the preview file is created even when
            // there is no preview, leaving it empty.
            using (FileStream dataStream = new FileStream(Path.Combine(mapFolderPath, DATA_FILENAME), FileMode.Create, FileAccess.Write))
            using (FileStream heightmapStream = new FileStream(Path.Combine(mapFolderPath, HEIGHTMAP_FILENAME), FileMode.Create, FileAccess.Write))
            using (FileStream previewStream = new FileStream(Path.Combine(mapFolderPath, PREVIEW_FILENAME), FileMode.Create, FileAccess.Write))
            {
                Save(map, dataStream, heightmapStream, previewStream);
            }

            // Only a save into the local maps folder touches the user list, where an old entry
            // with the same Id is replaced by this instance.
            if (IsLocalMapsFolder(folderPath))
            {
                _userMapList.RemoveAll(m => m.EditorData.Id == map.EditorData.Id);
                _userMapList.Add(map);
            }
        }

        /// <summary>
        /// Reads the map of one folder. Throws when a file is missing or unreadable, and
        /// VersionException when the map is of a newer layout.
        /// </summary>
        public static Map LoadMap(string mapFolderPath, string mapFolderName, bool createTextures)
        {
            // Checked first so an incomplete folder fails with FileNotFoundException before any
            // stream is opened.
            if (!ValidateMapFolder(mapFolderPath, mapFolderName))
                throw new FileNotFoundException("Maps::LoadMap:: Map folder [" + mapFolderName + "] is incomplete.", mapFolderPath);

            Map map = new Map();
            // A missing preview file is read as an empty MemoryStream, which Load turns into null
            // preview bytes.
            string previewPath = Path.Combine(mapFolderPath, PREVIEW_FILENAME);
            using (FileStream dataStream = new FileStream(Path.Combine(mapFolderPath, DATA_FILENAME), FileMode.Open, FileAccess.Read))
            using (FileStream heightmapStream = new FileStream(Path.Combine(mapFolderPath, HEIGHTMAP_FILENAME), FileMode.Open, FileAccess.Read))
            using (Stream previewStream = File.Exists(previewPath) ? (Stream)new FileStream(previewPath, FileMode.Open, FileAccess.Read) : new MemoryStream())
            {
                Load(map, dataStream, heightmapStream, previewStream, false, createTextures);
            }
            return map;
        }

        /// <summary>
        /// Deletes each existing folder with everything in it; a null array and absent paths are
        /// skipped.
        /// </summary>
        public static void DeleteMapFolder(string[] mapFolderPaths)
        {
            if (mapFolderPaths == null)
                return;

            foreach (string mapFolderPath in mapFolderPaths)
            {
                if (Directory.Exists(mapFolderPath))
                {
                    Directory.Delete(mapFolderPath, true);
                }
            }
        }

        /// <summary>
        /// Removes a local map from disk and from the user list.
        /// </summary>
        public static void DeleteMap(Map map)
        {
            if (map?.EditorData == null)
                return;

            // The folder is found by Id under LOCAL_MAPS_FOLDER, whichever list the map came from,
            // and every user list entry with that Id is dropped as well.
            string mapFolderPath = Path.Combine(FilePath.LOCAL_MAPS_FOLDER, map.EditorData.Id);
            DeleteMapFolder(new[] { mapFolderPath });
            _userMapList.RemoveAll(m => m.EditorData.Id == map.EditorData.Id);
        }

        public static void DeleteUserMap(Map map)
        {
            DeleteMap(map);
        }

        #endregion

        #region Lists

        /// <summary>
        /// Default maps are read from DefaultMaps under FilePath.ROOT_FOLDER and marked with the
        /// Local source, like user maps.
        /// </summary>
        public static void LoadDefaultMaps(out LoadingResult result)
        {
            string folder = Path.Combine(FilePath.ROOT_FOLDER, DEFAULT_MAPS_FOLDER_NAME);
            result = LoadFolder(folder, _defaultMapList, MapEditorData.EMapSource.Local);
        }

        public static void LoadLocalMaps(out LoadingResult result)
        {
            result = LoadFolder(FilePath.LOCAL_MAPS_FOLDER, _userMapList, MapEditorData.EMapSource.Local);
        }

        /// <summary>
        /// Each path is one downloaded map folder.
        /// </summary>
        public static void LoadRemoteMaps(IEnumerable<string> mapFolderPaths, out LoadingResult result)
        {
            // The remote list is emptied first, so a null path list leaves it empty with a
            // successful result.
            _remoteMaps.Clear();
            result = new LoadingResult { Succeeded = true };
            if (mapFolderPaths == null)
                return;

            foreach (string mapFolderPath in mapFolderPaths)
            {
                LoadInto(mapFolderPath, _remoteMaps, MapEditorData.EMapSource.Community, ref result);
            }
        }

        private static LoadingResult LoadFolder(string folder, List<Map> list, MapEditorData.EMapSource source)
        {
            // The list is cleared before the folder check, so a missing folder gives an empty list
            // and Succeeded true.
            list.Clear();
            LoadingResult result = new LoadingResult { Succeeded = true };
            if (!Directory.Exists(folder))
                return result;

            try
            {
                // Per-map failures are caught in LoadInto, so one broken folder does not stop the
                // others; this catch handles failures of listing the folder itself.
                foreach (string mapFolderPath in Directory.GetDirectories(folder))
                {
                    LoadInto(mapFolderPath, list, source, ref result);
                }
            }
            catch (Exception e)
            {
                result.Succeeded = false;
                // Message starts null, which concatenation treats as empty; each failure appends a
                // localization term followed by its details.
                result.Message += "WORLD_MSG_ERROR_LOADING_WORLD_MAPS " + e.Message;
            }
            return result;
        }

        private static void LoadInto(string mapFolderPath, List<Map> list, MapEditorData.EMapSource source, ref LoadingResult result)
        {
            string mapFolderName = Path.GetFileName(mapFolderPath);
            try
            {
                Map map = LoadMap(mapFolderPath, mapFolderName, true);
                // The source saved in the data part is replaced by the one of the list the map
                // goes into, such as Community for remote maps.
                map.EditorData.Source = source;
                list.Add(map);
            }
            catch (Exception e)
            {
                result.Succeeded = false;
                // The term is followed by the folder name and the exception text; the exception
                // text also goes to the Unity log.
                result.Message += "WORLD_MSG_ERROR_LOADING_MAP " + mapFolderName + "\n\n" + e.Message;
                Debug.LogError("Maps::LoadMap:: " + e.Message);
            }
        }

        private static bool IsLocalMapsFolder(string folderPath)
        {
            try
            {
                // Both paths are made full and stripped of a trailing separator, so "Maps/" and
                // "Maps" match; the comparison is ordinal and case-sensitive, and a path
                // GetFullPath rejects counts as not local.
                return string.Equals(Path.GetFullPath(folderPath).TrimEnd(Path.DirectorySeparatorChar),
                                     Path.GetFullPath(FilePath.LOCAL_MAPS_FOLDER).TrimEnd(Path.DirectorySeparatorChar));
            }
            catch (Exception)
            {
                return false;
            }
        }

        #endregion
    }
}
