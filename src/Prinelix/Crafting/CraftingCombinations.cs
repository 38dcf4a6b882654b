/*
 * This class holds the crafting recipe tree read from the CraftingCombinations text resource and a
 * flat list of every combination in it. Load() parses the resource into categories, flattens
 * categories, subcategories and combinations into one ordered list, and numbers each entry's
 * SelfIndex. A lazily created static instance backs the static icon and term lookups. Save and
 * Load(JObject) carry only each combination's name, Unlocked flag and CraftedCount, and match them
 * back by name onto the definitions loaded from the resource.
 */
using System.Collections.Generic;
using System.Linq;
using Prinelix.Serialization;
using Prinelix.Serialization.Json;
using Renmelia;
using UnityEngine;

namespace Prinelix.Crafting {
    public class CraftingCombinations : ISaveable {
        /// <summary>
        /// This instance is filled by the first call to GetCombinations and reused afterwards. It
        /// is separate from any instance made through Create elsewhere.
        /// </summary>
        private static CraftingCombinations s_combinations;
        private static bool _initialized = false;

        public static CraftingCombinations Create() {
            var collection = new CraftingCombinations();
            collection.Load();
            return collection;
        }

        private readonly List<CraftingCategory> _categories = new List<CraftingCategory>();
        private List<CraftingCombination> _combinations = new List<CraftingCombination>();

        private static IList<CraftingCombination> GetCombinations() {
            if (!_initialized) {
                s_combinations = CraftingCombinations.Create();
                _initialized = true;
            }
            return s_combinations.Combinations;
        }

        public static Sprite GetCombinationIcon(string name) {
            // Name lookups here and in GetCombination return the first match in flattened order,
            // so with duplicate names the earliest entry wins.
            var match = GetCombinations().FirstOrDefault(combo => combo.Name == name);
            if (match != null) {
                return match.Sprite;
            }
            return null;
        }

        public static string GetCombinationTerm(string name) {
            var match = GetCombinations().FirstOrDefault(combo => combo.Name == name);
            if (match != null) {
                return match.Term;
            }
            // When nothing matches, the name itself is returned as the term.
            return name;
        }

        public IList<CraftingCategory> Categories => _categories;

        public IList<CraftingCombination> Combinations => _combinations;

        /// <summary>
        /// Instances come from Create, which loads the resource straight away.
        /// </summary>
        protected CraftingCombinations() { }

        public void Load() {
            // Only the categories are cleared here. If the file is missing or empty, _combinations
            // keeps its earlier contents.
            _categories.Clear();
            var craftingCombosFile = Resources.Load<TextAsset>("CraftingCombinations");
            if (craftingCombosFile != null) {
                var data = new JObject(craftingCombosFile.ToString());
                if (!data.IsNull()) {
                    foreach (var category in data.Children) {
                        var cat = new CraftingCategory();
                        if (SavingUtilities.Load(cat, category))
                            _categories.Add(cat);
                    }
                    // The order follows the file: every combination of the first subcategory of
                    // the first category comes first. SelfIndex below records each position.
                    _combinations = _categories.SelectMany(cat => cat.Subcategories).SelectMany(subcat => subcat.Combinations).ToList();
                }
                else {
                    Debug.LogError("CraftingCombinations:: Category data was empty");
                }
                // The text asset is unloaded once it is parsed, since only the parsed objects are
                // kept.
                Resources.UnloadAsset(craftingCombosFile);
            }
            else {
                Debug.LogError("CraftingCombinations:: Error loading combinations file.");
            }
            MultiplayerMng.Log($"Crafting Combinations {Combinations.Count}", "default", "yellow");
            for (var i = 0; i < Combinations.Count; i++) {
                // Each SelfIndex is the entry's position in Combinations, stored as a short.
                Combinations[i].SelfIndex = (short)i;
            }
        }

        public CraftingCombination GetCombination(string name) {
            return _combinations.FirstOrDefault(combo => combo.Name == name);
        }

        public void UnlockCombination(string name) {
            var combo = GetCombination(name);
            if (combo != null) {
                combo.Unlocked = true;
            }
        }

        /// <summary>
        /// Only progress is written, one entry per combination; the recipe definitions come from
        /// the resource.
        /// </summary>
        public JObject Save() {
            var section = new JObject();
            foreach (var combo in Combinations) {
                var data = new JObject();
                data.AddField("Name", combo.Name);
                data.AddField("Unlocked", combo.Unlocked);
                data.AddField("CraftedCount", combo.CraftedCount);
                section.Add(data);
            }
            return section;
        }

        public void Load(JObject data) {
            if (data == null || data.IsNull()) {
                Debug.LogError("CraftingCombinations:: Data was null or empty.");
            }
            else {
                foreach (var node in data.Children) {
                    var name = node.GetField("Name").GetValue<string>();
                    // Saved entries are matched by name. Unknown names are logged and skipped, and
                    // combinations absent from the data keep their current values.
                    var match = Combinations.FirstOrDefault(combo => combo.Name == name);
                    if (match == null) {
                        Debug.LogWarning("CraftingCombinations::Load:: Could not find combination named [" + name + "]");
                    }
                    else {
                        var unlocked = node.GetField("Unlocked").GetValue<bool>();
                        match.Unlocked = unlocked;
                        var craftedCount = node.GetField("CraftedCount").GetValue<int>();
                        match.CraftedCount = craftedCount;
                    }
                }
                // This runs only when the data is neither null nor empty, after every saved entry
                // has been applied.
                LegacyUtilities.LoadCompletedMissionGyroPieces(this);
            }
        }
    }
}
