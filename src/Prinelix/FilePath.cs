// Where the game keeps its files: options, save slots, the world and heightmaps of the current
// slot, local and mod maps, and asset bundles, all under Application.persistentDataPath.
using System;
using System.IO;
using Renmelia;
using UnityEngine;

namespace Prinelix
{
    /// <summary>
    /// The game's folders and files. All of them lie under <see cref="Application.persistentDataPath"/>;
    /// the World and Heightmaps folders follow the save slot chosen with SaveManager.ChangeCurrentSlot.
    /// </summary>
    public static class FilePath
    {
        private static string _worldFolder;
        private static string _heightmapsFolder;

        /// <summary>
        /// The root of every folder below.
        /// </summary>
        public static string ROOT_FOLDER => Application.persistentDataPath;

        /// <summary>
        /// The options file (JSON).
        /// </summary>
        public static string OPTIONS_FILE => PathTools.Combine(ROOT_FOLDER, "Data", "options.json");

        /// <summary>
        /// Holds one folder per save slot (see <see cref="GetSlotFolderName"/>).
        /// </summary>
        public static string SAVE_FOLDER => PathTools.Combine(ROOT_FOLDER, "Data");

        /// <summary>
        /// The world folder of the current slot: the seed file and one folder per zone map.
        /// </summary>
        public static string WORLD_FOLDER
        {
            get { return _worldFolder ?? PathTools.Combine(SAVE_FOLDER, GetSlotFolderName(0), "World"); }
            set { _worldFolder = value; }
        }

        /// <summary>
        /// The heightmaps folder of the current slot.
        /// </summary>
        public static string HEIGHTMAPS_FOLDER
        {
            get { return _heightmapsFolder ?? PathTools.Combine(SAVE_FOLDER, GetSlotFolderName(0), "Heightmaps"); }
            set { _heightmapsFolder = value; }
        }

        /// <summary>
        /// Maps made with the map editor.
        /// </summary>
        public static string LOCAL_MAPS_FOLDER => PathTools.Combine(ROOT_FOLDER, "Editor");

        /// <summary>
        /// Root of the content players add by hand; each direct subfolder of the tagged folders is one item.
        /// </summary>
        public static string MODS_ROOT_FOLDER => PathTools.Combine(ROOT_FOLDER, "Mods");

        /// <summary>
        /// Mod maps, one folder each.
        /// </summary>
        public static string MODS_MAPS_FOLDER => PathTools.Combine(MODS_ROOT_FOLDER, "Maps");

        /// <summary>
        /// Mod languages, one folder each.
        /// </summary>
        public static string MODS_LOCALIZATION_FOLDER => PathTools.Combine(MODS_ROOT_FOLDER, "Localization");

        /// <summary>
        /// Asset bundles loaded from disk.
        /// </summary>
        public static string ASSET_BUNDLES_FOLDER => PathTools.Combine(ROOT_FOLDER, "AssetBundles");

        /// <summary>
        /// Folder name of a save slot: Slot0, Slot1...
        /// </summary>
        public static string GetSlotFolderName(int slot)
        {
            return "Slot" + slot;
        }

        /// <summary>
        /// Extension of the save file of a mode, so every mode has its own file in a slot folder.
        /// </summary>
        public static string GetSaveFileExtension(GameMode mode)
        {
            switch (mode)
            {
                case GameMode.SinglePlayer:
                case GameMode.TutSinglePlayer:
                    return ".json";
                case GameMode.MultiplayerServer:
                case GameMode.MultiplayerClient:
                    return ".mp.json";
                default:
                    if (mode.IsLocalCoop() || mode == GameMode.CoopClassic || mode == GameMode.CoopWithCreativeMode)
                        return ".coop.json";
                    return "." + mode.ToString().ToLowerInvariant() + ".json";
            }
        }

        /// <summary>
        /// Player prefs key of a slot's session stats.
        /// </summary>
        public static string GetPrefsSessionKey(int slot)
        {
            return "Stats_Session_" + GetSlotFolderName(slot);
        }

        /// <summary>
        /// Player prefs key of a slot's total stats.
        /// </summary>
        public static string GetPrefsTotalKey(int slot)
        {
            return "Stats_Total_" + GetSlotFolderName(slot);
        }

        /// <summary>
        /// True when a file can be written and deleted in the root folder.
        /// </summary>
        public static bool CheckFilePermissions()
        {
            try
            {
                Directory.CreateDirectory(ROOT_FOLDER);
                string probe = PathTools.Combine(ROOT_FOLDER, ".permissions");
                File.WriteAllText(probe, string.Empty);
                File.Delete(probe);
                return true;
            }
            catch (Exception e)
            {
                Debug.LogError("FilePath::CheckFilePermissions:: " + e.Message);
                return false;
            }
        }

        /// <summary>
        /// Creates the save, world, heightmaps, maps and mods folders; false when one cannot be made.
        /// </summary>
        public static bool CreateDirectories()
        {
            try
            {
                Directory.CreateDirectory(SAVE_FOLDER);
                Directory.CreateDirectory(WORLD_FOLDER);
                Directory.CreateDirectory(HEIGHTMAPS_FOLDER);
                Directory.CreateDirectory(LOCAL_MAPS_FOLDER);
                Directory.CreateDirectory(MODS_MAPS_FOLDER);
                Directory.CreateDirectory(MODS_LOCALIZATION_FOLDER);
                return true;
            }
            catch (Exception e)
            {
                Debug.LogError("FilePath::CreateDirectories:: " + e.Message);
                return false;
            }
        }
    }
}
