// The start: the shelters that a world puts on islands other than the spawn island, one prefab for each shelter type 0-7,
// each with its loot container spawner (one of the starting crates, which spawns with its loot) and its Wollie spawner; the
// Wollie; and the world scene's shelter generation list.
using System.Collections.Generic;
using System.Linq;
using Prinelix;
using Prinelix.Crafting;
using UnityEngine;

namespace Host
{
    public static partial class WorldPrefabs
    {
        public const string Wollie = "Other/WOLLIE";
        static readonly List<LootContainerSpawner> Shelters = new List<LootContainerSpawner>();

        /// <summary>SHELTER01 to SHELTER08 (types 0 to 7): a crate a step in front, the Wollie beside it where the zone has it.</summary>
        static void ShelterPrefabs()
        {
            Shelters.Clear();
            Item<InteractiveObject>(Wollie, 17259, InteractiveType.EASTEREGG_WOLLIE);
            var crates = new[] { Crate, Crate2 }.Select(c => new LootContainerSpawner.Container { prefab = Resources.Load<Interactive_STORAGE>(Path(c)).gameObject, rarity = 50 }).ToArray();
            for (int i = 0; i < 8; i++)
            {
                var shelter = Listed<LootContainerSpawner>(Path("Other/SHELTER0" + (i + 1)), 17251 + (uint)i, typeof(WollieSpawner)).Set("IsOnShipwreck", false).Set("_shipwreckMarker", null);
                Transform point = Child(shelter.transform, "CratePosition");
                point.localPosition = new Vector3(0, 0.5f, 2f);
                shelter.Set("_containerSpawn", new List<LootContainerSpawner.Spawn> { new LootContainerSpawner.Spawn { Name = "Crate", position = point, containers = crates } });
                Transform wollie = Child(shelter.transform, "WolliePosition");
                wollie.localPosition = new Vector3(1.5f, 0.5f, 2f);
                shelter.GetComponent<WollieSpawner>().Set("_wolliePosition", wollie);
                Shelters.Add(shelter);
            }
        }

        /// <summary>The world scene's ProceduralObjectManager: its Wollie, and its shelter generation, which puts a zone's shelter
        /// of its type on the first ground point above the sea (up to 15 m) with the points around it free (4 on each side, 8 for type 7),
        /// and keeps them free.</summary>
        public static void PlaceShelters(ProceduralObjectManager manager)
        {
            Replace(manager, nameof(manager.WolliePrefab), Resources.Load<InteractiveObject>(Path(Wollie)).gameObject);
            var shelters = SceneWiring.Get<ZoneObjects>(manager, "_sheltersGeneration").Set("_objects", Shelters.Select(s => new ZoneObject().Set("_obj", s)).ToArray());
            shelters.detailAmountFactor = 16;
            shelters.spawnChance = 100;
            shelters.occupyPoint = true;
            shelters.maxHeight = 15;
            shelters.maxSteepness = 90;
        }
    }
}
