/*
 * A crafting category holds a name, a localization term, a required tool type and a list of
 * subcategories, and saves or loads them as JSON. Save writes the subcategories as an ordered
 * child list, and Load rebuilds them through CraftingSubcategory.Load.
 */
using System.Collections.Generic;
using Prinelix.Serialization;
using Prinelix.Serialization.Json;

namespace Prinelix.Crafting {
    public class CraftingCategory : ISaveable {
        public string Name = "Category Name Here";

        public string Term = "";

        public CraftingType ToolRequired = new CraftingType(AttributeType.None, InteractiveType.None);

        public List<CraftingSubcategory> Subcategories = new List<CraftingSubcategory>();

        public JObject Save() {
            var data = new JObject();
            data.AddField("Name", Name.Trim());
            data.AddField("Term", Term.Trim());
            var toolRequired = SavingUtilities.Save(ToolRequired);
            if (toolRequired != null)
                data.AddField("ToolRequired", toolRequired);
            // Subcategories for which SavingUtilities.Save returns null are left out, so the saved
            // list can be shorter than Subcategories.
            var subcategories = new JObject();
            foreach (var subcat in Subcategories) {
                var subcategory = SavingUtilities.Save(subcat);
                if (subcategory != null)
                    subcategories.Add(subcategory);
            }
            data.AddField("Subcategories", subcategories);
            return data;
        }

        public void Load(JObject data) {
            Name = data.GetField("Name").GetValue<string>();
            var term = data.GetField("Term");
            if (term != null)
                Term = term.GetValue<string>();
            var toolRequired = data.GetField("ToolRequired");
            // Loading starts from a fresh INVALID/INVALID type, so the None default from the field
            // initializer is always replaced.
            ToolRequired = new CraftingType(AttributeType.INVALID, InteractiveType.INVALID);
            SavingUtilities.Load(ToolRequired, toolRequired);
            var subcategories = data.GetField("Subcategories");
            if (subcategories != null && !subcategories.IsNull()) {
                foreach (var subcat in subcategories.Children) {
                    var subcategory = new CraftingSubcategory();
                    // Loaded subcategories are appended to the existing list, which is not cleared
                    // first. Only those whose load succeeds are kept.
                    if (SavingUtilities.Load(subcategory, subcat))
                        Subcategories.Add(subcategory);
                }
            }
        }
    }
}
