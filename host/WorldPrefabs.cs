// The start: the world's objects (items, tools, food, plants, buildings, animals, the raft and the crates) as their prefab
// files hold them, each at its path under Prefabs/StrandedObjects/ and listed with its id in Resources/Prefabs/Prefabs.json.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Host
{
    public static partial class WorldPrefabs
    {
        /// <summary>Registers every world prefab where Prefabs.LoadPrefabs loads it from (Resources, at its listed path).</summary>
        public static void Register()
        {
            Items();
            Objects();
            Missions();
            EndGame();
            Buildings();
            // The game's prefab list takes them from there (again after an engine reset, as each test makes).
            Prinelix.Serialization.Prefabs.LoadPrefabs();
        }

        /// <summary>The items a player picks up, crafts, eats, plants and cooks.</summary>
        static partial void Items();

        /// <summary>The raft and its gear, the crates, the fishing gear, the animals and the trees.</summary>
        static partial void Objects();

        /// <summary>The mission islands' default maps, controllers, asset bundles and bosses.</summary>
        static partial void Missions();

        /// <summary>The end game's aircraft, its asset bundle and what its stations take.</summary>
        static partial void EndGame();

        /// <summary>The pieces of a shelter that are crafted and built.</summary>
        static partial void Buildings();

        /// <summary>A prefab of these components on one object (the first one the saveable prefab), its references set as
        /// the prefab file holds them, with the id that Prefabs.json lists for its path, registered at that path.</summary>
        public static T Listed<T>(string path, uint id, params Type[] more) where T : SaveablePrefab
        {
            GameObject go = PlayerPrefabs.Prefab(path.Substring(path.LastIndexOf('/') + 1), new[] { typeof(T) }.Concat(more).ToArray());
            // A part the prefab processor takes from the object itself is there or none: what the wiring made for it goes.
            foreach (Component c in go.GetComponents<Component>())
                for (Type t = c.GetType(); t != null && t.Assembly == typeof(T).Assembly; t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly))
                        if (f.GetCustomAttribute<Prinelix.PREFAB_PROCESSOR_GetComponentAttribute>() != null && f.GetValue(c) is Component wired && wired.gameObject != go)
                        {
                            f.SetValue(c, null);
                            Object.DestroyImmediate(wired.gameObject, true);
                        }
            // The world's objects lie on the layer that the player's raycaster looks for.
            go.layer = Layers.INTERACTIVE_OBJECTS;
            T prefab = go.GetComponent<T>();
            prefab.PrefabId = id;
            Resources.Register(path, prefab);
            return prefab;
        }
    }
}
