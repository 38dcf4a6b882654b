// The start: the items of the spawn island (WorldPrefabs.Items) as their prefab files hold them: stick, rock and lashing,
// the crude axe they craft, a drinkable coconut, raw meat, the potato with its plant and seeds, a farming plot and a
// campfire, the crafted tool belt and its pouches; and the island's placement (the world scene's procedural object lists),
// which puts them a few steps from the raft.
using System;
using System.Collections.Generic;
using System.Linq;
using Prinelix;
using Prinelix.Crafting;
using UnityEngine;

namespace Host
{
    public static partial class WorldPrefabs
    {
        /// <summary>The plant data of the world scene's FarmingManager: the potato plant, which bears a potato every 2 game hours.</summary>
        static readonly Dictionary<PlantType, PlantData> Plants = new Dictionary<PlantType, PlantData>();

        /// <summary>Gives the world scene's FarmingManager its plant data, as the scene file holds it (set before it wakes).</summary>
        public static void Farming(FarmingManager manager)
        {
            manager.Set("_keys", Plants.Keys.ToList()).Set("_values", Plants.Values.ToList());
            ((ISerializationCallbackReceiver)manager).OnAfterDeserialize();
        }

        /// <summary>The spawn island's objects and where each lies on tile 0, which stands at the origin.</summary>
        static readonly List<(IGenerationObject prefab, Vector3 position)> Island = new List<(IGenerationObject, Vector3)>();

        static partial void Items()
        {
            Island.Clear();
            Plants.Clear();
            OnIsland(Item<InteractiveObject>("Crafting/STICK", 1701, InteractiveType.CRAFTING_STICK), new Vector3(-1f, 0, 2f));
            OnIsland(Item<InteractiveObject>("Crafting/ROCK", 1702, InteractiveType.CRAFTING_ROCK), new Vector3(0, 0, 2f));
            OnIsland(Item<InteractiveObject>("Crafting/LASHING", 1703, InteractiveType.CRAFTING_LASHING), new Vector3(1f, 0, 2f));
            // Crafted, not found: a tool that a full backpack leaves to be placed and built.
            // Held, its blows (the left button) cut plants: three fell the fibre plant.
            var axe = Item<ConstructionObject>("Tools/AXE_CRUDE", 1704, InteractiveType.TOOLS_AXE, AttributeType.Crude)
                .Set("_colliderType", GhostCollider.ColliderType.Universal)
                .Set("_canUse", true).Set("_canUseOnObjects", true).Set("_canDamage", true).Set("_damage", 10f).Set("_durabilityPoints", 20f);
            // Its ghost, drawn while it is placed, has a blank material.
            SceneWiring.Get<Renderer>(axe, "_ghostRenderer").sharedMaterial = new Material((Shader)null);
            var coconut = Item<InteractiveObject_FOOD>("Food/COCONUT_DRINKABLE", 1705, InteractiveType.FOOD_COCONUT_DRINKABLE)
                .Set("_canUse", true).Set("_servings", 1).Set("_calories", 50).Set("_hydration", 80);
            OnIsland(coconut, new Vector3(2f, 0, 2f));
            // Raw meat: one game hour on a fire cooks it.
            var meat = Item<InteractiveObject_FOOD>("Food/MEAT_RAW", 1706, InteractiveType.FOOD_MEAT, AttributeType.None, typeof(Cooking))
                .Set("_canUse", true).Set("_canAttach", true).Set("_servings", 1).Set("_calories", 300);
            meat.Cooking.Set("_hasToBeCooked", true).Set("_cookingHours", 1f).Set("_originalCookingHours", 1f);
            OnIsland(meat, new Vector3(3f, 0, 2f));

            // A potato of a hand's size (a box of 30 cm, which is aimed at).
            var potato = Item<InteractiveObject_FOOD>("Food/POTATO", 1707, InteractiveType.FOOD_POTATO)
                .Set("_canUse", true).Set("_servings", 1).Set("_calories", 150);
            potato.GetComponent<BoxCollider>().size = Vector3.one * 0.3f;
            // The plant grows in four stages; not a saved object (the plot saves its crop), so not in the prefab list. Its
            // fruit hangs 30 cm up, above the plot's soil, where it is looked at.
            var plant = PlayerPrefabs.Prefab("POTATO_PLANT", typeof(Plant)).GetComponent<Plant>();
            var fruit = Child(plant.transform, "FruitPosition");
            fruit.localPosition = Vector3.up * 0.3f;
            plant.Set("_fruitPosition", fruit);
            plant.Set("_plantStages", Enumerable.Range(0, 4).Select(i => Child(plant.transform, "Stage" + i).gameObject).ToArray());
            Plants[PlantType.Potato] = new PlantData { HarvestTime = 2, PlantPrefab = plant, HarvestedPrefab = potato };
            var seeds = Item<InteractiveObject>("Farming/POTATO_SEEDS", 1708, InteractiveType.FOOD_POTATO, AttributeType.None, typeof(Plantable));
            seeds.GetComponent<Plantable>().Set("_plantType", PlantType.Potato);
            OnIsland(seeds, new Vector3(-2f, 0, 2f));
            // The plot is interacted with: a held E plants the seeds held. Its soil is a flat box, which lies on the beach's
            // ground (half a metre above the raft's there).
            var plot = Body<Farming_PLOT>("Farming/FARMING_PLOT", 1709, InteractiveType.BUILDING_FARMING_PLOT).Set("_canInteract", true);
            plot.GetComponent<BoxCollider>().size = new Vector3(1, 0.2f, 1);
            OnIsland(plot, new Vector3(-2f, 0.5f, 5f));
            // A campfire stands still: a collider, no body.
            OnIsland(Body<Construction_CAMPFIRE>("Building/CAMPFIRE", 1710, InteractiveType.CRAFTING_FIRE, body: false).Set("_canInteract", true), new Vector3(2f, 0, 5f));
            // Kindling, held on the unlit campfire, lights it.
            OnIsland(Item<InteractiveObject>("Tools/KINDLING", 1711, InteractiveType.TOOLS_KINDLING), new Vector3(2f, 0, 4f));
            // Crafted, never placed: the tool belt and its three pouches, each opening its level of the hotkey bar's keys
            // and the next one's recipe.
            string[] belts = { "TOOL_BELT", "TOOL_BELT_POUCH_1", "TOOL_BELT_POUCH_2", "TOOL_BELT_POUCH_3" };
            for (int i = 0; i < belts.Length; i++)
                Body<QuickAccessSlotUnlocker>("Crafting/" + belts[i], 17270 + (uint)i, InteractiveType.CRAFTING_TOOL_BELT + i, body: false)
                    .Set("_toolbeltLevel", i + 1).Set("_nextCombinationName", i + 1 < belts.Length ? belts[i + 1] : null);
        }

        static string Path(string name) => "Prefabs/StrandedObjects/" + name;

        /// <summary>An item that is picked up, of that crafting type; its colliders are the ones it turns off when stored.</summary>
        static T Item<T>(string name, uint id, InteractiveType type, AttributeType attribute = AttributeType.None, Type more = null) where T : InteractiveObject
        {
            T item = Body<T>(name, id, type, attribute, more).Set("_canPickup", true).Set("_nonKinematic", true);
            return item.Set("_colliders", item.AllColliders);
        }

        /// <summary>An object of that crafting type with, on its root, a box collider, which the raycaster finds it by, and a
        /// body (kinematic while it lies).</summary>
        static T Body<T>(string name, uint id, InteractiveType type, AttributeType attribute = AttributeType.None, Type more = null, bool body = true) where T : BaseObject
        {
            T prefab = Listed<T>(Path(name), id, new[] { typeof(BoxCollider), body ? typeof(Rigidbody) : null, more }.Where(t => t != null).ToArray());
            prefab.AllColliders = prefab.GetComponentsInChildren<Collider>(true);
            prefab.AllRigidbodies = prefab.GetComponentsInChildren<Rigidbody>(true);
            return prefab.Set("_craftingType", new CraftingType(attribute, type));
        }

        /// <summary>Sets a serialized field as the prefab file holds it.</summary>
        static T Set<T>(this T target, string field, object value)
        {
            SceneWiring.Set(target, field, value);
            return target;
        }

        static Transform Child(Transform parent, string name)
        {
            var child = new GameObject(name).transform;
            child.SetParent(parent, false);
            return child;
        }

        /// <summary>Puts a prefab on the spawn island, at that offset from the raft (SceneCallbacks.RaftPosition).</summary>
        public static void OnIsland(IGenerationObject prefab, Vector3 fromRaft) => Island.Add((prefab, SceneCallbacks.RaftPosition + fromRaft));

        /// <summary>The world scene's procedural object lists: one ZoneObjects per island object in the object generation, which
        /// places it once on each island tile at its manual position from the tile (on tile 0, at the origin: near the raft).</summary>
        public static void PlaceIsland(ProceduralObjectManager manager)
        {
            var objects = new List<ZoneObjects>();
            foreach (var (prefab, position) in Island)
            {
                var zoneObjects = SceneWiring.Create(prefab.gameObject.name, manager.transform, typeof(ZoneObjects)).GetComponent<ZoneObjects>();
                zoneObjects.generationType = ZoneGenerationType.Position;
                zoneObjects.manualPosition = position;
                zoneObjects.maxObjectCount = 1;
                zoneObjects.spawnChance = 100;
                zoneObjects.Set("_objects", new[] { new ZoneObject().Set("_obj", prefab) });
                objects.Add(zoneObjects);
            }
            manager.Set("_objectGeneration", new List<ObjectCategory> { new ObjectCategory { Name = "SpawnIsland", ProceduralObjects = objects } });
        }
    }
}
