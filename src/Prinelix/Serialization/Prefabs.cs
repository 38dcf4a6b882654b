/*
 * Keeps the static registry that maps numeric prefab ids to Resources paths and loaded prefabs,
 * plus legacy string names and multiplayer names. The static constructor calls Initialize, which
 * loads the legacy map and then the prefab list, so lookups work on first use. Ids in save data,
 * either numbers or legacy names, are resolved to a uint by ConvertLegacyPrefabId, and 0 means
 * invalid everywhere. LinkMPPrefabs must run after loading before the multiplayer lookups return
 * anything.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;
using Prinelix.Serialization.Json;
using Renmelia;
using Prinelix.Utilities;

namespace Prinelix.Serialization
{
    /// <summary>
    /// Static class that deals with instantiation and loading of prefabs data.
    /// </summary>
    public static class Prefabs
    {
        #region Private variables

        /// <summary>
        /// Set only after prefab loading returns, so a later Initialize call does nothing.
        /// </summary>
        static bool _initialized;
        /// <summary>
        /// Filled by LoadPrefabs; GetPrefab scans it in order, so on duplicate ids the first entry
        /// wins.
        /// </summary>
        static List<PrefabReference> _prefabReferences = new List<PrefabReference>();

        /// <summary>
        /// A set, so adding the same path twice keeps one entry.
        /// </summary>
        static HashSet<string> _prefabPaths = new HashSet<string>();
        /// <summary>
        /// Prefab id to multiplayer prefab name, filled only by LinkMPPrefabs.
        /// </summary>
        static Dictionary<uint, string> _prefabsMultiplayerNames = new Dictionary<uint, string>();

        /// <summary>
        /// Legacy prefab name to numeric id, read from the legacy mapping file; also serves as the
        /// loaded flag for LoadPrefabMap.
        /// </summary>
        static Dictionary<string, uint> _stringToUIntIdMap = new Dictionary<string, uint>();
        /// <summary>
        /// Reverse of the map above, used by ConvertPrefabIdToLegacy.
        /// </summary>
        static Dictionary<uint, string> _uIntToStringIdMap = new Dictionary<uint, string>();

        #endregion

        #region Public API

        /// <summary>
        /// Returns the live list, so changes made through it affect GetPrefab and LinkMPPrefabs.
        /// </summary>
        public static IList<PrefabReference> PrefabReferences
        {
            get { return _prefabReferences; }
        }

        public static IEnumerable<string> PrefabPaths
        {
            get { return _prefabPaths; }
        }

        /// <summary>
        /// Returns false with a null name for id 0 or for any id that LinkMPPrefabs has not linked.
        /// </summary>
        public static bool TryGetMultiplayerPrefabName(uint prefabId, out string multiplayerPrefabName)
        {
            multiplayerPrefabName = null;

            if (prefabId == 0)
            {
                return false;
            }

            return _prefabsMultiplayerNames.TryGetValue(prefabId, out multiplayerPrefabName);
        }

        #endregion

        #region Constructors
        /// <summary>
        /// Runs on first access to any member, so the prefab list is loaded before any lookup.
        /// </summary>
        static Prefabs()
        {
            Initialize();
        }
        #endregion

        #region Initialization

        /// <summary>
        /// Initialize this instance.
        /// Loads prefab references (ID and paths).
        /// </summary>
        public static void Initialize()
        {
            if (_initialized)
                return;

            // Paths go in before prefab loading, and loading does not depend on them.
            InitializePrefabPaths();

            // Loads the legacy name map and then the prefab list; if loading throws, the flag
            // stays false and a later call retries.
            LoadPrefabs();

            _initialized = true;
        }

        /// <summary>
        /// Fixed resource folders exposed through PrefabPaths.
        /// </summary>
        static void InitializePrefabPaths()
        {
            _prefabPaths.Add("Prefabs/StrandedObjects/Animals/");
            _prefabPaths.Add("Prefabs/StrandedObjects/Building/");
            _prefabPaths.Add("Prefabs/StrandedObjects/Containers/");
            _prefabPaths.Add("Prefabs/StrandedObjects/Crafting/");
            _prefabPaths.Add("Prefabs/StrandedObjects/Easter Eggs/");
            _prefabPaths.Add("Prefabs/StrandedObjects/End Game/");
            _prefabPaths.Add("Prefabs/StrandedObjects/Farming/");
            _prefabPaths.Add("Prefabs/StrandedObjects/Food/");
            _prefabPaths.Add("Prefabs/StrandedObjects/Furniture/");
            _prefabPaths.Add("Prefabs/StrandedObjects/Medical/");
            _prefabPaths.Add("Prefabs/StrandedObjects/Missions/");
            _prefabPaths.Add("Prefabs/StrandedObjects/Other/");
            _prefabPaths.Add("Prefabs/StrandedObjects/Props/");
            _prefabPaths.Add("Prefabs/StrandedObjects/SeaForts/");
            _prefabPaths.Add("Prefabs/StrandedObjects/Shipwrecks/");
            _prefabPaths.Add("Prefabs/StrandedObjects/Tools/");
            _prefabPaths.Add("Prefabs/StrandedObjects/Trees/");
        }

        #endregion

        #region PrefabReference / Id stuff

        /// <summary>
        /// Create a prefab from a prefab id.
        /// </summary>
        /// <returns>The prefab from identifier.</returns>
        /// <param name="id">Identifier.</param>
        public static SaveablePrefab CreatePrefabFromId(uint id, Transform parent = null)
        {
            // GetPrefab logs when the id is 0 or unknown; this method then returns null instead of
            // instantiating.
            var prefab = GetPrefab(id);
            if (prefab != null)
                return UnityEngine.Object.Instantiate(prefab, parent);
            return null;
        }

        /// <summary>
        /// The id may be numeric or a legacy name; ConvertLegacyPrefabId reduces it to a uint
        /// first.
        /// </summary>
        public static SaveablePrefab CreatePrefabFromId(JObject prefabIdData, Transform parent = null)
        {
            return CreatePrefabFromId(ConvertLegacyPrefabId(prefabIdData), parent);
        }

        public static SaveablePrefab GetPrefab(uint id)
        {
            // 0 is the value every converter here returns for a missing or unknown id, so it never
            // matches a prefab.
            if (id == 0)
            {
                Debug.LogError("Prefabs::GetPrefab:: Prefab id is not valid (0)");
                return null;
            }

            // Linear scan over all references, so lookup cost grows with the number of registered
            // prefabs.
            foreach (var prefabReference in _prefabReferences)
            {
                if (prefabReference.Id == id)
                {
                    // A reference whose Prefab compares equal to null is loaded again from its
                    // path and cached on the reference.
                    if (prefabReference.Prefab == null)
                        prefabReference.Prefab = Resources.Load<SaveablePrefab>(prefabReference.Path);
                    return prefabReference.Prefab;
                }
            }

            Debug.LogError("Prefabs::GetPrefab:: Prefab id of [" + id + "] not found.");
            return null;
        }

        public static SaveablePrefab GetPrefab(JObject prefabIdData)
        {
            return GetPrefab(ConvertLegacyPrefabId(prefabIdData));
        }

        #endregion

        #region Serialized prefab ids stuff

        /// <summary>
        /// Convert prefab name to Id.
        /// </summary>
        /// <returns>The Id.</returns>
        /// <param name="prefabId">Prefab identifier.</param>
        public static uint ConvertLegacyPrefabId(string prefabId)
        {
            // Null or empty names map to 0, the invalid id.
            if (string.IsNullOrEmpty(prefabId))
                return 0;

            uint id = 0;
            // An unknown name leaves id at its default, so the result is 0; a name mapped to 12
            // returns 12.
            _stringToUIntIdMap.TryGetValue(prefabId, out id);
            return id;
        }

        public static uint ConvertLegacyPrefabId(JObject prefabIdData)
        {
            if (prefabIdData == null || prefabIdData.Type == JObject.EToken.NULL)
            {
                Debug.LogError("Prefabs::ConvertLegacyPrefabId:: Prefab id was null or empty.");
                return 0;
            }

            // String tokens are resolved through the legacy map first, then read as numeric text
            // when no legacy name matches. Any other
            // token is read directly as a numeric id. A value that doesn't fit a uint throws
            // JSerializerException.
            if (prefabIdData.Type == JObject.EToken.STRING)
            {
                // Example: "450295232" with no legacy entry parses to 450295232; a legacy name
                // mapped to 12 returns 12 even if it is also numeric text.
                var prefabIdText = prefabIdData.GetValue<string>();
                var legacyId = ConvertLegacyPrefabId(prefabIdText);
                // Non-numeric text with no legacy match stays 0.
                if (legacyId == 0 && uint.TryParse(prefabIdText, out var parsedId))
                    return parsedId;
                return legacyId;
            }

            return prefabIdData.GetValue<uint>();
        }

        /// <summary>
        /// Returns null when the id has no legacy name.
        /// </summary>
        public static string ConvertPrefabIdToLegacy(uint prefabId)
        {
            string legacyId;
            _uIntToStringIdMap.TryGetValue(prefabId, out legacyId);
            return legacyId;
        }

        /// <summary>
        /// Reads the "prefab" field of saved prefab data and returns 0 when that field is absent.
        /// </summary>
        public static uint GetPrefabId(JObject data)
        {
            var prefabIdData = data.GetField("prefab");
            // Relies on the JObject's bool test so an absent field yields 0 without calling the
            // converter.
            if (prefabIdData)
                return ConvertLegacyPrefabId(prefabIdData);
            return 0;
        }

        #endregion

        #region Multiplayer entity check

        /// <summary>
        /// False until LinkMPPrefabs has run, and always false for id 0.
        /// </summary>
        public static bool IsMultiplayerEntity(uint prefabId)
        {
            if (TryGetMultiplayerPrefabName(prefabId, out _))
            {
                return true;
            }
            return false;
        }

        #endregion

        // Utility
        public static Vector3 GetPosition(JObject data)
        {
            // Expects saved data laid out as Transform.localPosition.
            return JSerializer.Deserialize<Vector3>(data.GetField("Transform").GetField("localPosition"));
        }

        public static Vector3 GetPositionFromTransformData(JObject transformData)
        {
            return JSerializer.Deserialize<Vector3>(transformData.GetField("localPosition"));
        }

        /// <summary>
        /// Reads the "reference" string; with safe set, a missing or default id is replaced by a
        /// new one, so each call on such data returns a different id unless SetReferenceId stores
        /// one.
        /// </summary>
        public static MiniGuid GetReferenceId(this JObject data, bool safe = true)
        {
            var result = new MiniGuid();
            var referenceIdToken = data.GetField("reference");
            // Without a "reference" field, result stays default MiniGuid.
            if (referenceIdToken != null)
            {
                result = referenceIdToken.GetValue<string>().ToMiniGuid();
            }
            // With safe false, the default MiniGuid is returned so callers can detect a missing
            // id.
            if (safe)
            {
                if (result.IsDefault())
                    result = MiniGuid.New(); //Generate new MiniGuid if Id is not valid.
            }
            return result;
        }

        public static void SetReferenceId(JObject data, MiniGuid referenceId)
        {
            var referenceIdToken = data.GetField("reference");
            // Adds the field when absent, otherwise overwrites its data; both store the string
            // form that GetReferenceId reads back with GetValue<string>.
            if (referenceIdToken == null)
            {
                data.AddField("reference", referenceId.ToString());
                return;
            }
            referenceIdToken.Data = referenceId.ToString();
        }

        #region Loading

        /// <summary>
        /// Load the prefab map.
        /// </summary>
        public static void LoadPrefabMap()
        {
            // Runs only once per process while the map is non-empty; if the file is missing or has
            // no entries, the next call tries again.
            if (_stringToUIntIdMap.Count > 0)
                return;

            TextAsset asset = Resources.Load<TextAsset>("Prefabs/PrefabsLegacyMappping");
            if (asset == null)
            {
                Debug.LogError("Prefabs:: Error loading prefab map file.");
                return;
            }
            // Each non-blank line is "id,name", such as "12,Crate", which maps "Crate" to 12 and
            // 12 to "Crate".
            var lines = asset.text.Split('\n');
            foreach (var line in lines)
            {
                // Trimming removes the '\r' of Windows line endings and lets blank lines be
                // skipped; the parts around the comma are not trimmed.
                var cleanLine = line.Trim();
                    if (!string.IsNullOrEmpty(cleanLine))
                    {
                        // A line with no comma makes values[1] throw, and an id that uint.Parse
                        // rejects also throws, ending the load with later lines unread.
                        var values = cleanLine.Split(',');
                        var uIntAsString = values[0]; //Id of the prefab.
                        var prefabName = values[1]; //Name of the prefab.
                        uint uIntId = uint.Parse(uIntAsString);
                        // A repeated name or id overwrites the earlier entry in that map.
                        _stringToUIntIdMap[prefabName] = uIntId;
                        _uIntToStringIdMap[uIntId] = prefabName;
                    }
            }
        }


        public static void LoadPrefabs()
        {
            // The legacy map must be loaded first so that legacy string ids in the prefab list
            // resolve to numbers.
            LoadPrefabMap();

            // Clearing makes each call rebuild the list rather than append to it.
            _prefabReferences.Clear();

            TextAsset asset = Resources.Load<TextAsset>("Prefabs/Prefabs"); //Asset with all the prefab paths and id's (STRAN-13115).
            if (asset)
            {
                var data = new JObject(asset.ToString());
                if (!data.IsNull())
                {
                    // Each child carries a "Path" and an "Id", the id as numeric text or a legacy
                    // name.
                    foreach (JObject item in data.Children)
                    {
                        // Only JSerializerException is caught here, so an entry with a bad value
                        // is logged and skipped while the rest still load.
                        try
                        {
                            var path = item.GetField("Path").GetValue<string>(); //"Path": "Prefabs/StrandedObjects/TriggerEventZones/HealZone",
                            var uIntId = ConvertLegacyPrefabId(item.GetField("Id")); //"Id": "450295232", 

                            // An id that resolves to 0 would never be found by GetPrefab, so the
                            // entry is skipped.
                            if (uIntId == 0)
                            {
                                Debug.LogError("Prefabs:: Error loading prefab id for path [" + path + "]");
                                continue;
                            }

                            // A path that loads no SaveablePrefab is logged and left out, so such
                            // ids later fail in GetPrefab.
                            var prefab = Resources.Load<SaveablePrefab>(path);
                            if (prefab != null)
                            {
                                var refer = new PrefabReference();
                                refer.Prefab = prefab;
                                refer.Path = path;
                                refer.Id = uIntId;

                                _prefabReferences.Add(refer);
                            }
                            else
                            {
                                Debug.LogError("Prefabs:: Error loading prefab from path [" + path + "]");
                            }
                        }
                        catch (JSerializerException jSerializerException)
                        {
                            Debug.LogError("Prefabs:: Error restoring prefab!\n" + jSerializerException);
                        }
                    }
                }
                else
                {
                    Debug.LogError("Prefabs:: Saved prefab data was empty!");
                }
            }
            else
            {
                Debug.LogError("Prefabs:: Error finding prefab file.");
            }
        }

        /// <summary>
        /// Must run after LoadPrefabs: it only covers references already in the list, and it adds
        /// or overwrites names without removing any.
        /// </summary>
        public static void LinkMPPrefabs()
        {
            foreach (var prefabReference in _prefabReferences)
            {
                var prefabPath = prefabReference.Path;
                var uIntId = prefabReference.Id;
                // Only prefabs whose path the multiplayer manager knows get a name; the rest stay
                // non-multiplayer.
                if (MultiplayerMng.TryGetPrefabName(prefabPath, out var mpPrefabName))
                {
                    _prefabsMultiplayerNames[uIntId] = mpPrefabName;
                }
            }
        }

        #endregion
    }
}
