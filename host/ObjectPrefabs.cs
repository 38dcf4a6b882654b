// The start: the world's objects (the liferaft and its paddle, the starting crates, the fishing gear, the spear, the boar and
// its spawner, a plant that is harvested) as their prefab files hold them, and the world scene's references to them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Photon.Bolt;
using Prinelix;
using Prinelix.Crafting;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Host
{
    public static partial class WorldPrefabs
    {
        // Their paths and ids, as Resources/Prefabs/Prefabs.json lists them.
        public const string Raft = "Prefabs/StrandedObjects/Other/LIFERAFT", Paddle = "Prefabs/StrandedObjects/Tools/PADDLE",
            Crate = "Prefabs/StrandedObjects/Containers/STARTING_CRATE", Crate2 = "Prefabs/StrandedObjects/Containers/STARTING_CRATE_2",
            FishingRod = "Prefabs/StrandedObjects/Tools/FISHING_ROD", Bobber = "Prefabs/StrandedObjects/Tools/FISHING_BOBBER",
            Fish = "Prefabs/StrandedObjects/Animals/FISH", Spear = "Prefabs/StrandedObjects/Tools/SPEAR", Boar = "Prefabs/StrandedObjects/Animals/BOAR",
            BoarRagdoll = "Prefabs/StrandedObjects/Animals/BOAR_RAGDOLL", BoarSpawner = "Prefabs/StrandedObjects/Animals/BOAR_SPAWNER",
            Plant = "Prefabs/StrandedObjects/Trees/YUCCA";

        static partial void Objects()
        {
            var paddle = Item<Interactive_PADDLE>(Paddle, 17202, InteractiveType.TOOLS_PADDLE, new Vector3(0.1f, 0.1f, 1.5f));
            var raft = LifeRaft(17201, paddle);

            var bobber = Item<Interacting_FISHING_BOBBER>(Bobber, 17206, InteractiveType.TOOLS_BOBBER, Vector3.one * 0.1f, typeof(SphereCollider), typeof(ProjectileMovement));
            var body = bobber.GetComponent<Rigidbody>();
            body.mass = 0.1f;
            body.drag = 2;
            var rod = Item<Interacting_FISHINGROD>(FishingRod, 17205, InteractiveType.TOOLS_FISHINGROD, new Vector3(0.1f, 0.1f, 2f));
            var fish = Item<Interactive_FISH>(Fish, 17207, InteractiveType.ANIMALS_FISH, new Vector3(0.1f, 0.2f, 0.4f));
            var spear = Item<ConstructionObject_SPEAR>(Spear, 17208, InteractiveType.TOOLS_SPEAR, new Vector3(0.1f, 0.1f, 2f), typeof(BoxCollider), typeof(ProjectileMovement));

            // What a new game finds in the raft's storage, and in the starting crates.
            Set(raft.GetComponent<Interactive_RAFT_STORAGE>(), "_startingPrefabs", new InteractiveObject[] { rod, bobber, spear });
            StartingCrate(Crate, 17203, BoltPrefabs.STARTING_CRATE, rod, bobber, bobber);
            StartingCrate(Crate2, 17204, BoltPrefabs.STARTING_CRATE_2, spear);
            Set(fish, "_canUse", true);
            Set(spear, "_canUse", true);
            Set(spear, "_canUseOnObjects", true);
            Set(spear, "_canDamage", true);
            Set(spear, "_damage", 40f);
            Set(spear, "_durabilityPoints", 20f);
            BoarAndSpawner();
        }

        /// <summary>A boar (100 health points, so three blows of the spear) that walks the island's ground and leaves its
        /// ragdoll when killed, and the spawner that puts one where it stands and again 48 game hours after it was killed.</summary>
        static void BoarAndSpawner()
        {
            var ragdoll = Listed<InteractiveObject_RAGDOLL>(BoarRagdoll, 17210, typeof(Rigidbody), typeof(BoxCollider));
            Set(ragdoll, "_canSkin", true);
            Set(ragdoll, "_quantity", 1);
            Processed(ragdoll.gameObject);
            var boar = Listed<InteractiveObject_BOAR>(Boar, 17209, typeof(BoltEntity), typeof(Rigidbody), typeof(BoxCollider), typeof(Prinelix.Boar), typeof(Shootable));
            boar.GetComponent<BoxCollider>().size = new Vector3(0.6f, 0.8f, 1.2f);
            Set(boar, "_craftingType", new CraftingType(AttributeType.None, InteractiveType.ANIMALS_BOAR));
            Set(boar, "_nonKinematic", true);
            Set(boar, "_ragdoll", ragdoll);
            boar.IsDamageable = true;
            boar.HealthPoints = 100;
            boar.GetComponent<Prinelix.Boar>()._groundNormalMask = 1 << Layers.TERRAIN;
            Processed(boar.gameObject);
            var spawner = Listed<LandAnimalSpawner>(BoarSpawner, 17211);
            Set(spawner, "_landCreature", boar.gameObject);
            Set(spawner, "_canRespawn", true);
            Set(spawner, "_respawnHours", 48);
        }

        /// <summary>The liferaft: a floating body of 2 x 0.5 x 3 m, paddled with a full stroke for 1.4 s, its paddle hook and sea
        /// anchor on children.</summary>
        static InteractiveObject_LIFERAFT LifeRaft(uint id, Interactive_PADDLE paddle)
        {
            var raft = Listed<InteractiveObject_LIFERAFT>(Raft, id, typeof(BoltEntity), typeof(Rigidbody), typeof(BoxCollider), typeof(Buoyancy),
                typeof(Interactive_RAFT_STORAGE));
            raft.GetComponent<BoxCollider>().size = new Vector3(2, 0.5f, 3);
            raft.GetComponent<Rigidbody>().mass = 100;
            Set(raft, "_nonKinematic", true);
            var anchor = raft.GetComponentInChildren<Interactive_SEA_ANCHOR>();
            Replace(anchor, "_raft", raft);
            var hook = raft.PaddleHook;
            Replace(hook, "_anchorParent", raft);
            Set(hook, "_attachingMask", new List<CraftingType> { paddle.CraftingType });
            var paddling = raft.GetComponent<PaddleVehicleMovement>();
            Set(paddling, "_powerCurve", AnimationCurve.Constant(0, 1, 1));
            Set(paddling, "_engineForce", 200f);
            Processed(raft.gameObject);
            PrefabDatabase.Instance.Prefabs[BoltPrefabs.LIFERAFT.Value] = raft.gameObject;
            return raft;
        }

        /// <summary>A crate that holds its starting loot, made when it is first opened.</summary>
        static void StartingCrate(string path, uint id, Photon.Bolt.PrefabId entity, params InteractiveObject[] loot)
        {
            var crate = Listed<Interactive_STORAGE>(path, id, typeof(BoltEntity), typeof(Rigidbody), typeof(BoxCollider));
            Set(crate, "_craftingType", new CraftingType(AttributeType.None, InteractiveType.CONTAINER));
            Set(crate, "_nonKinematic", true);
            Set(crate, "_canDrag", true);
            Set(crate, "_spawnItemLoot", true);
            Set(crate, "_startingLoot", loot.Select(l => l.gameObject).ToArray());
            Processed(crate.gameObject);
            PrefabDatabase.Instance.Prefabs[entity.Value] = crate.gameObject;
        }

        /// <summary>An item a player picks up, holds, stores and drops: a body of that size (a box unless its parts say).</summary>
        static T Item<T>(string path, uint id, InteractiveType type, Vector3 size, params Type[] parts) where T : InteractiveObject
        {
            T item = Listed<T>(path, id, new[] { typeof(Rigidbody) }.Concat(parts.Length > 0 ? parts : new[] { typeof(BoxCollider) }).ToArray());
            if (item.GetComponent<Collider>() is BoxCollider box) box.size = size;
            else item.GetComponent<SphereCollider>().radius = size.x / 2;
            Set(item, "_craftingType", new CraftingType(AttributeType.None, type));
            Set(item, "_canPickup", true);
            Set(item, "_nonKinematic", true);
            Processed(item.gameObject);
            return item;
        }

        /// <summary>Sets a reference that the wiring filled with an object of its own making, which goes.</summary>
        static void Replace(Component target, string field, Component value)
        {
            if (SceneWiring.Get<Component>(target, field) is Component made && made != null && made.gameObject != value.gameObject)
                Object.DestroyImmediate(made.gameObject, true);
            Set(target, field, value);
        }

        /// <summary>What the game's prefab processor fills in when a prefab is saved: the references marked
        /// PREFAB_PROCESSOR_GetComponent(s)(InChildren) of every part, found on the prefab itself.</summary>
        public static void Processed(GameObject prefab)
        {
            foreach (Component c in prefab.GetComponentsInChildren<Component>(true))
                for (Type t = c.GetType(); t != null && t.Assembly == typeof(Player).Assembly; t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly))
                    {
                        Type e = f.FieldType.IsArray ? f.FieldType.GetElementType() : f.FieldType;
                        if (f.IsDefined(typeof(PREFAB_PROCESSOR_GetComponentAttribute)) && c.GetComponent(e) is Component one) f.SetValue(c, one);
                        else if (f.IsDefined(typeof(PREFAB_PROCESSOR_GetComponentInChildrenAttribute)) && c.GetComponentInChildren(e, true) is Component child) f.SetValue(c, child);
                        else if (f.IsDefined(typeof(PREFAB_PROCESSOR_GetComponentsAttribute)) && f.FieldType.IsArray) f.SetValue(c, Array(e, c.GetComponents(e)));
                        else if (f.IsDefined(typeof(PREFAB_PROCESSOR_GetComponentsInChildrenAttribute)) && f.FieldType.IsArray) f.SetValue(c, Array(e, c.GetComponentsInChildren(e, true)));
                    }
        }

        /// <summary>A fish spawner: so many fish in every 20 m cell of the sea around a player, each caught as that fish (none:
        /// fish that are only seen). A fish bites at a bobber that rests within 5 m of it.</summary>
        static FishSpawner FishSpawner(int fishPerCell, int hashOffset, Interactive_FISH caught)
        {
            var spawner = EngineLoop.CreatePrefab("FishSpawner").AddComponent<FishSpawner>();
            Set(spawner, "_hashOffset", hashOffset);
            var fish = PlayerPrefabs.Prefab("SingleFish", typeof(SingleFish)).GetComponent<SingleFish>();
            fish._interestRadius = 5;
            Set(fish, "_fishingData", new FishingData { FishPrefab = caught });
            var template = new RenderableWithLods();
            Set(template, "_lods", new[] { new Renderable(), new Renderable() });
            Set(fish, "_fishTemplate", template);
            var settings = new CellObjectSettings<FishBase>();
            Set(settings, "_prefab", fish);
            Set(settings, "_maximumInstances", fishPerCell);
            Set(settings, "_rarity", 100f);
            Set(spawner, "_cellObjectCreator", new SimpleCreateCellObjects<FishBase>());
            Set(spawner, "_cellObjectDestroyer", new SimpleFreeCellObjects<FishBase>());
            Set(spawner, "_cellObjectsSettings", new List<CellObjectSettings<FishBase>> { settings });
            return spawner;
        }

        static Array Array(Type element, Component[] found)
        {
            Array a = System.Array.CreateInstance(element, found.Length);
            System.Array.Copy(found, a, found.Length);
            return a;
        }

        static void Set(object target, string field, object value) => SceneWiring.Set(target, field, value);

        /// <summary>The world scene's references to the world's prefabs: SceneCallbacks' raft, paddle and starting crates; and
        /// the detail spawners that keep the sea's fish around each player.</summary>
        public static void Place(GameObject callbacks)
        {
            var spawners = SceneWiring.Create("PlayerDetailSpawners", callbacks.transform.parent, typeof(PlayerDetailSpawnerManager)).GetComponent<PlayerDetailSpawnerManager>();
            spawners.Fish_Spawner = FishSpawner(3, 0, Resources.Load<Interactive_FISH>(Fish));
            spawners.Detail_Spawner = FishSpawner(0, 1000, null);
            spawners.FishMid_Spawner = FishSpawner(0, 2000, null);
            var scene = callbacks.GetComponent<SceneCallbacks>();
            Replace(scene, "_raftPrefab", Resources.Load<InteractiveObject_LIFERAFT>(Raft));
            Replace(scene, "_paddlePrefab", Resources.Load<Interactive_PADDLE>(Paddle));
            Replace(scene, "_endgameRewardCrate", Resources.Load<Interactive_STORAGE>(Crate));
            Replace(scene, "_endgameRewardCrate2", Resources.Load<Interactive_STORAGE>(Crate2));
        }
    }
}
