/*
 * A single crafting recipe holds display data, asset paths, required materials, a crafting type,
 * unlock and limit flags, and a crafted count. IsValid checks a player's current crafting info in
 * one of three ways. Dynamic recipes match a pile-able current item offered at least twice.
 * Extension recipes match the first material by interactive type only. Plain recipes count every
 * material type. Save and Load write the recipe definition as JSON; CraftedCount is not part of it
 * and is saved by CraftingCombinations.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Prinelix.Language;
using Prinelix.Serialization;
using Prinelix.Serialization.Json;
using Prinelix.UI;
using Prinelix.Utilities;
using UnityEngine;

namespace Prinelix.Crafting {
    public class CraftingCombination : ISaveable {
        public string Name = "Combination Name Here";
        public string Term = "";
        /// <summary>
        /// This is the position in the flattened combination list, set by
        /// CraftingCombinations.Load, and stays -1 until then.
        /// </summary>
        public short SelfIndex = -1;

        public string Description = "";
        public bool Unlocked = true;
        /// <summary>
        /// A value of -1 means no limit; see IsLimited.
        /// </summary>
        public int Limit = -1;

        public bool IsDynamic = false;
        public bool IsExtension = false;
        public bool Lockable = false;

        public int CraftedCount = 0;

        public CraftingType CraftingType { get; set; } = new CraftingType(AttributeType.None, InteractiveType.None);

        public List<CraftingType> Materials = new List<CraftingType>();

        public float ExpRewardOnCraft = 0;

        public int CraftsmanshipLevelRequired = 0;

        public string PrefabAssetPath { get; set; }
        public string SpriteAssetPath { get; set; }

        public Sprite Sprite = null;

        private CombinationInfo _info = null;
        /// <summary>
        /// The CombinationInfo is built from this object on the first call, and the same instance
        /// is returned afterwards.
        /// </summary>
        public CombinationInfo GetInfo() {
            return _info ?? (_info = new CombinationInfo(this));
        }

        /// <summary>
        /// Example: Limit 3 with CraftedCount 3 gives true, while Limit -1 gives false whatever the
        /// count.
        /// </summary>
        public bool IsLimited => Limit != -1 && CraftedCount >= Limit;
        /// <summary>
        /// A combination that is not Lockable is never locked, whatever Unlocked holds.
        /// </summary>
        public bool IsLocked => Lockable && !Unlocked;

        public bool IsValid(CraftingInfo craftingInfo) {
            // Dynamic recipes rewrite CraftingType, Term and Materials on every successful check,
            // so afterwards they describe the last matched item.
            if (IsDynamic) {
                if (craftingInfo.CurrentPrefabId == 0) return false;
                if (!PileTypes.IsPileType(craftingInfo.CurrentType)) return false;
                var duplicateCount = 0;
                foreach(var material in craftingInfo.CurrentMaterials) {
                    if (material == craftingInfo.CurrentType) {
                        duplicateCount++;
                    }
                }
                // Example: with current materials [Wood, Wood, Stone] and current type Wood, the
                // count is 2, so the check passes and Materials becomes [Wood, Wood]. A single
                // Wood fails.
                if (duplicateCount > 1) {
                    this.CraftingType = craftingInfo.CurrentType;
                    var pileTerm = Localization.GetLanguageHandler().Localize("ITEM_PILE_TYPE_SENTENCE");
                    this.Term = string_safemethods.Format(
                        pileTerm,
                        craftingInfo.CurrentType.ToString(),
                        "INTERACTIVE_TYPE_CRAFTING_ITEM_PILE"
                    );
                    this.Materials = new List<CraftingType>() { craftingInfo.CurrentType, craftingInfo.CurrentType };
                    return true;
                }
                return false;
            }
            else {
                // This is an early exit: the player must offer at least as many materials as the
                // recipe lists in total.
                if (Materials.Count > craftingInfo.CurrentMaterials.Count())
                    return false;
                if (CraftsmanshipLevelRequired > craftingInfo.CurrentCraftsmanshipLevel)
                    return false;
                
                var result = true;
                // Recipe materials are grouped by type, and each group needs at least as many
                // matching current materials. An extension skips its first material here and
                // checks it below. Example: a recipe of [Rope, Rope, Stick] needs two Rope and one
                // Stick, so [Rope, Stick, Stick] passes the total count but fails here.
                foreach(var uniqueType in Materials.Skip(IsExtension ? 1 : 0).ToLookup(uniqueType => uniqueType)) {
                    if (uniqueType.Count() > craftingInfo.CurrentMaterials.Where(material => 
                        material.Equals(uniqueType.Key.AttributeType, uniqueType.Key.InteractiveType)
                    ).Count()) {
                        result = false;
                    }
                }

                if (IsExtension) { 
                    if (result) {
                        // The skipped first material only has to match by InteractiveType, so any
                        // current material of that interactive type satisfies it.
                        return craftingInfo.CurrentMaterials.Any_NonAlloc((c, materials) => {
                            return c.InteractiveType == materials.FirstOrDefault_NonAlloc()?.InteractiveType;
                        }, Materials);
                    }
                    else {
                        return false;
                    }
                }
                else {
                    return result;
                }
            }
        }

        public JObject Save() {
            var data = new JObject();
            // Strings are trimmed before they are written.
            data.AddField("Name", JSerializer.Serialize(Name.Trim()));
            data.AddField("Term", JSerializer.Serialize(Term.Trim()));
            data.AddField("Description", JSerializer.Serialize(Description.Trim()));
            data.AddField("PrefabAssetPath", JSerializer.Serialize(PrefabAssetPath.Trim()));
            data.AddField("SpriteAssetPath", JSerializer.Serialize(SpriteAssetPath.Trim()));
            data.AddField("Unlocked", JSerializer.Serialize(Unlocked));
            data.AddField("Lockable", JSerializer.Serialize(Lockable));
            data.AddField("Limit", JSerializer.Serialize(Limit));
            data.AddField("IsDynamic", JSerializer.Serialize(IsDynamic));
            data.AddField("IsExtension", JSerializer.Serialize(IsExtension));
            data.AddField("ExpRewardOnCraft", JSerializer.Serialize(ExpRewardOnCraft));
            data.AddField("CraftsmanshipLevelRequired", JSerializer.Serialize(CraftsmanshipLevelRequired));
            
            var craftingType = SavingUtilities.Save(CraftingType);
            data.AddField("CraftingType", craftingType);
            var materials = new JObject();
            var materialIndex = 0;
            foreach (var mat in Materials)
                materials.AddField("[" + (materialIndex++) + "]Material", mat.Save());
            data.AddField("Materials", materials);
            return data;
        }

        public void Load(JObject data) {
            // Name, Description, both asset paths and IsExtension are read without a null check.
            // The other flags and numbers are optional and keep their current values when absent.
            var name = data.GetField("Name").GetValue<string>();
            Name = name;
            var term = data.GetField("Term");
            if (term != null)
                Term = term.GetValue<string>();
            var desc = data.GetField("Description").GetValue<string>();
            Description = desc;
            var prefabAssetPath = data.GetField("PrefabAssetPath").GetValue<string>();
            PrefabAssetPath = prefabAssetPath;
            var spriteAssetPath = data.GetField("SpriteAssetPath").GetValue<string>();
            SpriteAssetPath = spriteAssetPath;
            // The sprite is loaded from Resources only when a path is given; otherwise Sprite is
            // left as it was.
            if (!string.IsNullOrEmpty(SpriteAssetPath)) {
                Sprite = Resources.Load<Sprite>(SpriteAssetPath);
            }
            var isExtension = data.GetField("IsExtension").GetValue<bool>();
            IsExtension = isExtension; 
            var isDynamic = data.GetField("IsDynamic");
            if (isDynamic != null) IsDynamic = isDynamic.GetValue<bool>();
            var lockable = data.GetField("Lockable");
            if (lockable != null) Lockable = lockable.GetValue<bool>();
            var unlocked = data.GetField("Unlocked");
            if (unlocked != null) Unlocked = unlocked.GetValue<bool>();
            var limit = data.GetField("Limit");
            if (limit != null) Limit = limit.GetValue<int>();
            var expRewardOnCraft = data.GetField("ExpRewardOnCraft");
            if (expRewardOnCraft != null) ExpRewardOnCraft = expRewardOnCraft.GetValue<float>();
            var craftsmanshipLevelRequired = data.GetField("CraftsmanshipLevelRequired");
            if (craftsmanshipLevelRequired != null) CraftsmanshipLevelRequired = craftsmanshipLevelRequired.GetValue<int>();
            var craftingType = data.GetField("CraftingType");
            if (craftingType != null)
                SavingUtilities.Load(this.CraftingType, craftingType);
            var materials = data.GetField("Materials");
            if (materials != null && !materials.IsNull()) {
                // Materials are collected in a new list and swapped in, so loading replaces the
                // old materials instead of adding to them.
                var tempMaterials = new List<CraftingType>();
                foreach (var mat in materials.Children) {
                    var material = new CraftingType(AttributeType.INVALID, InteractiveType.INVALID);
                    SavingUtilities.Load(material, mat);
                    tempMaterials.Add(material);
                }
                Materials = tempMaterials;
            }
        }
    }
}
