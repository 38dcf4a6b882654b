// The start: the player's prefabs (Player, PlayerCamera, PlayerUI) as the prefab files hold them, put where the game loads them from.
using System;
using System.Reflection;
using Photon.Bolt;
using Prinelix;
using UnityEngine;

namespace Host
{
    public static class PlayerPrefabs
    {
        /// <summary>Makes the prefabs that PlayerRegistry.CreateLocalPlayers instantiates: the player and its camera through
        /// Bolt's prefab database, the HUD and the peerless copies through Resources.</summary>
        public static void Register()
        {
            GameObject player = Prefab("Player", typeof(BoltEntity), typeof(Player));
            var p = player.GetComponent<Player>();
            // The hands hold what the backpack holds.
            Set(p.Holder, "_storageProvider", p.Inventory);
            Skills(p.PlayerSkills);
            PrefabDatabase.Instance.Prefabs[BoltPrefabs.Player.Value] = player;
            Resources.Register("Prefabs/Player/Player", player);

            GameObject camera = Prefab("PlayerCamera", typeof(BoltEntity), typeof(PlayerCamera));
            PrefabDatabase.Instance.Prefabs[BoltPrefabs.PlayerCamera.Value] = camera;
            Resources.Register("Prefabs/Player/PlayerCamera", camera);

            Resources.Register("Prefabs/Player/PlayerUI", Prefab("PlayerUI", typeof(PlayerUI)));
        }

        /// <summary>The skill assets of the player prefab: one threshold table per difficulty (levels 1-7 at 100 experience
        /// apiece), and the rewards and multipliers that the assets' own defaults give.</summary>
        static void Skills(PlayerSkills skills)
        {
            var thresholds = ScriptableObject.CreateInstance<SkillsLevelThresholdsAsset>();
            Type table = typeof(SkillsLevelThresholdsAsset).GetNestedType("LevelThresholds", BindingFlags.NonPublic);
            Array tables = Array.CreateInstance(table, Enum.GetValues(typeof(EGameDifficultyMode)).Length);
            float[] levels = { 100, 200, 300, 400, 500, 600, 700 };
            for (int i = 0; i < tables.Length; i++)
            {
                object t = Activator.CreateInstance(table, true);
                table.GetField("Difficulty").SetValue(t, (EGameDifficultyMode)i);
                foreach (string skill in new[] { "Hunting", "Cooking", "Harvesting", "Physical", "Craftsmanship" })
                    table.GetField(skill + "LevelThresholds").SetValue(t, levels);
                tables.SetValue(t, i);
            }
            Set(thresholds, "_thresholds", tables);
            Set(skills, "_levelThresholds", thresholds);

            var rewards = ScriptableObject.CreateInstance<SkillsExpRewardsAsset>();
            Set(rewards, "_expRewards", Activator.CreateInstance(typeof(SkillsExpRewardsAsset).GetField("_expRewards", Private).FieldType));
            Call(rewards, "OnValidate");
            Set(skills, "_expRewards", rewards);

            var multipliers = ScriptableObject.CreateInstance<SkillsEffectMultipliersAsset>();
            foreach (string skill in new[] { "_hunting", "_cooking", "_harvesting", "_physical", "_craftsmanship" }) Set(multipliers, skill, new float[0]);
            Call(multipliers, "OnValidate");
            Set(skills, "_effectMultipliers", multipliers);
        }

        const BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;
        static void Set(object target, string field, object value) => target.GetType().GetField(field, Private).SetValue(target, value);
        static void Call(object target, string method) => target.GetType().GetMethod(method, Private).Invoke(target, null);

        static GameObject Prefab(string name, params Type[] components)
        {
            GameObject go = EngineLoop.CreatePrefab(name);
            foreach (Type t in components) SceneWiring.Wire(go.AddComponent(t), 0);
            return go;
        }
    }
}
