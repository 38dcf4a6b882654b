/*
 * A crafting subcategory holds a name, a localization term and its list of combinations, and saves
 * or loads them as JSON. It writes Name, Term and an ordered child list, the same layout
 * CraftingCategory uses.
 */
using System.Collections.Generic;
using Prinelix.Serialization;
using Prinelix.Serialization.Json;

namespace Prinelix.Crafting {
    public class CraftingSubcategory : ISaveable {
        public string Name = "Subcategory Name Here";

        public string Term = "";

        public List<CraftingCombination> Combinations = new List<CraftingCombination>();

        public JObject Save() {
            var data = new JObject();
            data.AddField("Name", Name.Trim());
            data.AddField("Term", Term.Trim());
            // Combinations for which SavingUtilities.Save returns null are left out of the written
            // list.
            var combinations = new JObject();
            foreach (var comb in Combinations) {
                var combination = SavingUtilities.Save(comb);
                if (combination != null)
                    combinations.Add(combination);
            }
            data.AddField("Combinations", combinations);
            return data;
        }

        public void Load(JObject data) {
            // Name is read without a null check, while a missing Term leaves the empty default.
            Name = data.GetField("Name").GetValue<string>();
            var term = data.GetField("Term");
            if (term != null)
                Term = term.GetValue<string>();
            var combinations = data.GetField("Combinations");
            if (combinations != null && !combinations.IsNull()) {
                foreach (var comb in combinations.Children) {
                    var combination = new CraftingCombination();
                    // Loaded combinations are appended to the existing list, which is not cleared
                    // first. Only those whose load succeeds are kept.
                    if (SavingUtilities.Load(combination, comb))
                        Combinations.Add(combination);
                }
            }
        }
    }
}
