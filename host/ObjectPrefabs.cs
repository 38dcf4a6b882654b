// The start: the world's objects (WorldPrefabs.Objects) as their prefab files hold them: the liferaft with its paddle, the
// two starting crates, the fishing rod with its bobber and fish, the spear, a bandage, the boar with its land animal spawner and a plant
// that is harvested; the spawner and the plant lie on the spawn island; and the world scene's references to them.
using System.Collections.Generic;
using System.Linq;
using Photon.Bolt;
using Prinelix;
using Prinelix.Crafting;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Host
{
    public static partial class WorldPrefabs
    {
        // Their paths under Prefabs/StrandedObjects/, as Resources/Prefabs/Prefabs.json lists them.
        public const string Raft = "Other/LIFERAFT", Paddle = "Tools/PADDLE", Crate = "Containers/STARTING_CRATE", Crate2 = "Containers/STARTING_CRATE_2",
            FishingRod = "Tools/FISHING_ROD", Bobber = "Tools/FISHING_BOBBER", Fish = "Animals/FISH", Spear = "Tools/SPEAR", Boar = "Animals/BOAR",
            BoarRagdoll = "Animals/BOAR_RAGDOLL", BoarSpawner = "Animals/BOAR_SPAWNER", FibrePlant = "Trees/FIBRE_PLANT", Bandage = "Medical/BANDAGE";

        static partial void Objects()
        {
            var paddle = Item<Interactive_PADDLE>(Paddle, 17202, InteractiveType.TOOLS_PADDLE).Moving(new Vector3(0.1f, 0.1f, 1.5f));
            var raft = LifeRaft(17201, paddle);
            // Cast with the right button held (its charge animation played), then the left.
            var rod = Item<Interacting_FISHINGROD>(FishingRod, 17205, InteractiveType.TOOLS_FISHINGROD).Moving(new Vector3(0.1f, 0.1f, 2f))
                .Set("_canUseSecondary", true).Set("_secondaryIdle", AnimationType.FISHINGROD_SECONDARY_IDLE);
            // Its IK target and its reel with the rope are parts of their own (the rod springs its IK target and scales the rope).
            foreach (string part in new[] { "_fishingRodIKTarget", "_fishingReel", "_fishingReelRope" }) rod.Set(part, Child(rod.transform, part.Substring(1)));
            // The loaded bobber hangs at its tip, a metre ahead, where a cast lets it go.
            SceneWiring.Get<Prinelix.Rendering.RenderableProxy>(rod, "_bobberProxy").transform.localPosition = Vector3.forward;
            // A light bobber that the water slows.
            var bobber = Item<Interacting_FISHING_BOBBER>(Bobber, 17206, InteractiveType.TOOLS_BOBBER, more: typeof(ProjectileMovement)).Moving(Vector3.one * 0.1f);
            bobber.rigidbody.mass = 0.1f;
            bobber.rigidbody.drag = 2;
            Item<Interactive_FISH>(Fish, 17207, InteractiveType.ANIMALS_FISH).Moving(new Vector3(0.1f, 0.2f, 0.4f)).Set("_canUse", true);
            // Three blows of the spear kill a boar.
            var spear = Item<ConstructionObject_SPEAR>(Spear, 17208, InteractiveType.TOOLS_SPEAR, more: typeof(ProjectileMovement)).Moving(new Vector3(0.1f, 0.1f, 2f))
                .Set("_canUse", true).Set("_canUseOnObjects", true).Set("_canDamage", true).Set("_damage", 40f).Set("_durabilityPoints", 20f)
                .Set("_canUseSecondary", true).Set("_secondaryIdle", AnimationType.SPEAR_SECONDARY).Set("_spearSpeed", 40f);
            // Thrown, it flies head first into an animal (one within a metre of its flight) or the ground, and a boar it sticks in takes
            // 100 damage.
            spear.ProjectileMovement.Set("_collisionDetection", ScriptableObject.CreateInstance<RaycastProjectileCollisionDetection>()).Set("_projectileHead", 1f)
                .Set("_collisionLayermask", (LayerMask)(1 << Layers.INTERACTIVE_OBJECTS | 1 << Layers.TERRAIN)).Set("_projectileDamage", 100f)
                .Set("_autoAimLayermask", (LayerMask)(1 << Layers.INTERACTIVE_OBJECTS)).Set("_projectileAutoAimRadius", 1f);

            // A bandage of two doses: used (the primary button) on a bleeding player, it stops the bleeding.
            var bandage = Item<InteractiveObject_MEDICAL>(Bandage, 17213, InteractiveType.MEDICAL_BANDAGE).Moving(new Vector3(0.1f, 0.1f, 0.2f))
                .Set("_canUse", true).Set("_durabilityPoints", 2f);

            // What a new game finds in the raft's storage, and what the starting crates hold.
            raft.GetComponentInChildren<Interactive_RAFT_STORAGE>().Set("_startingPrefabs", new InteractiveObject[] { rod, bobber, spear });
            // A new game's starting crates are an unlocked reward (the new game menu offers them after an achievement); so
            // that a game without it has them too, they also lie on the beach beside the raft, where they drop to its ground.
            OnIsland(StartingCrate(Crate, 17203, BoltPrefabs.STARTING_CRATE, rod, bobber, bobber), new Vector3(-4f, 1f, 2f));
            OnIsland(StartingCrate(Crate2, 17204, BoltPrefabs.STARTING_CRATE_2, spear, bandage), new Vector3(-5.5f, 1f, 2f));
            BoarAndSpawner();
            FibrePlantOf(Resources.Load<InteractiveObject>(Path("Crafting/LASHING")));
            ShelterPrefabs();
        }

        /// <summary>The liferaft: a floating body of 2 x 0.5 x 3 m, paddled with a full stroke for 1.4 s, its paddle hook, sea
        /// anchor and storage on children; an entity (its storage keeps whether it made its starting items).</summary>
        static InteractiveObject_LIFERAFT LifeRaft(uint id, Interactive_PADDLE paddle)
        {
            var raft = Listed<InteractiveObject_LIFERAFT>(Path(Raft), id, typeof(BoxCollider), typeof(Rigidbody), typeof(Buoyancy), typeof(BoltEntity)).Moving(new Vector3(2, 0.5f, 3));
            // Its storage is a box of its own at the bow: the raycaster takes the first part of the object it hits, so on the raft's
            // object the raft and its storage could not both be looked at.
            var storage = SceneWiring.Create("RaftStorage", raft.transform, typeof(Interactive_RAFT_STORAGE), typeof(BoxCollider)).GetComponent<Interactive_RAFT_STORAGE>();
            storage.transform.localPosition = new Vector3(0, 0.35f, 1.1f);
            storage.GetComponent<BoxCollider>().size = new Vector3(1.6f, 0.2f, 0.6f);
            raft.Set("_raftStorage", storage.Set("_displayName", "ITEM_DISPLAY_NAME_RAFT_STORAGE"));
            raft.rigidbody.mass = 100;
            Replace(raft.GetComponentInChildren<Interactive_SEA_ANCHOR>(), "_raft", raft);
            // The hook is part of the raft (saved with it, not apart from it), which the prefab processor finds no connector on.
            Replace(raft.PaddleHook, "_anchorParent", raft);
            Replace(raft.PaddleHook, "_myConnector", null);
            raft.PaddleHook.CanParent = false;
            // The hook holds the paddle on the deck's side, where it is seen and taken; the raft is dragged (and shoved) and got on.
            raft.PaddleHook.transform.localPosition = new Vector3(0.7f, 0.3f, 0);
            raft.Set("_canDrag", true).Set("_canInteract", true);
            raft.AllColliders = raft.GetComponentsInChildren<Collider>(true);
            raft.AllRigidbodies = raft.GetComponentsInChildren<Rigidbody>(true);
            raft.PaddleHook.Set("_attachingMask", new List<CraftingType> { paddle.CraftingType });
            // The operator's seat on the deck: the player's position is its head (the camera's), above the raft's box, not in it.
            var seat = SceneWiring.Create("OperatingPosition", raft.transform).transform;
            seat.localPosition = new Vector3(0, 0.9f, 0);
            raft.GetComponent<PaddleVehicleMovement>().Set("_powerCurve", AnimationCurve.Constant(0, 1, 1)).Set("_engineForce", 200f).Set("_operatingPosition", seat);
            PrefabDatabase.Instance.Prefabs[BoltPrefabs.LIFERAFT.Value] = raft.gameObject;
            return raft;
        }

        /// <summary>A crate that makes its starting loot when it is first opened: an entity, which keeps that it did.</summary>
        static Interactive_STORAGE StartingCrate(string name, uint id, PrefabId entity, params InteractiveObject[] loot)
        {
            var crate = Body<Interactive_STORAGE>(name, id, InteractiveType.CONTAINER).Moving(new Vector3(1, 0.6f, 0.6f))
                .Set("_canDrag", true).Set("_spawnItemLoot", true).Set("_startingLoot", loot.Select(l => l.gameObject).ToArray());
            Entity(crate, entity);
            return crate;
        }

        /// <summary>A boar (100 health points) that walks the island's ground, is shot by a spear and leaves its ragdoll when
        /// killed; its spawner puts one where it stands, and again 48 game hours after it was killed; it lies on the island.</summary>
        static void BoarAndSpawner()
        {
            var ragdoll = Body<InteractiveObject_RAGDOLL>(BoarRagdoll, 17210, InteractiveType.ANIMALS_BOAR).Moving(new Vector3(0.6f, 0.5f, 1.2f))
                .Set("_canSkin", true).Set("_quantity", 1);
            var boar = Body<InteractiveObject_BOAR>(Boar, 17209, InteractiveType.ANIMALS_BOAR, more: typeof(Prinelix.Boar)).Moving(new Vector3(0.6f, 0.8f, 1.2f));
            Replace(boar, "_ragdoll", ragdoll);
            var shot = SceneWiring.Calls(new DamageUnityEvent(), (boar, nameof(boar.Damage)));
            boar.gameObject.AddComponent<Shootable>().Set("_shot", shot);
            boar.gameObject.AddComponent<BoltEntity>();
            boar.IsDamageable = true;
            boar.HealthPoints = 100;
            boar.GetComponent<Prinelix.Boar>()._groundNormalMask = 1 << Layers.TERRAIN;
            var spawner = Listed<LandAnimalSpawner>(Path(BoarSpawner), 17211).Set("_canRespawn", true).Set("_respawnHours", 48);
            Replace(spawner, "_landCreature", boar.gameObject);
            // Above the beach, a few steps from the raft, whose ground the boar drops onto.
            OnIsland(spawner, new Vector3(-8f, 2f, 8f));
        }

        /// <summary>A plant (30 health points) that, cut down, leaves its harvest and grows again in 48 game hours; it lies on the
        /// island.</summary>
        static void FibrePlantOf(InteractiveObject harvest)
        {
            var plant = Body<InteractiveObject_HARVESTPLANT>(FibrePlant, 17212, InteractiveType.None, body: false);
            plant.GetComponent<BoxCollider>().size = new Vector3(1, 3f, 1);
            plant.IsDamageable = true;
            plant.HealthPoints = 30;
            plant.Set("_resources", new[] { new InteractiveObject_HARVESTPLANT.HarvestResources { HarvestPrefab = harvest.gameObject, HarvestPosition = Child(plant.transform, "HarvestPosition") } })
                .Set("_colliders", plant.GetComponents<Collider>());
            Replace(plant, "_seedPrefab", null);
            // On the beach beside the raft.
            OnIsland(plant, new Vector3(5f, 0, 5f));
        }

        /// <summary>Its body moves (not kinematic while it lies) and its collider is that box, which it turns off while held.</summary>
        static T Moving<T>(this T prefab, Vector3 size) where T : InteractiveObject
        {
            prefab.GetComponent<BoxCollider>().size = size;
            return prefab.Set("_nonKinematic", true).Set("_colliders", prefab.GetComponents<Collider>());
        }

        /// <summary>A prefab that Bolt instantiates as an entity, under the name its file gives it.</summary>
        static void Entity(InteractiveObject prefab, PrefabId id)
        {
            prefab.gameObject.AddComponent<BoltEntity>();
            PrefabDatabase.Instance.Prefabs[id.Value] = prefab.gameObject;
        }

        /// <summary>Sets a reference that the wiring filled with an object of its own making, which goes.</summary>
        static void Replace(Component target, string field, Object value)
        {
            GameObject made = SceneWiring.ObjectOf(SceneWiring.Get<Object>(target, field));
            if (made != null && made != SceneWiring.ObjectOf(value)) Object.DestroyImmediate(made, true);
            target.Set(field, value);
        }

        /// <summary>A fish spawner: so many fish in every 20 m cell of the sea around a player, each caught as that fish (none:
        /// fish that are only seen). A fish bites at a bobber that rests within 5 m of it.</summary>
        static FishSpawner FishSpawner(int fishPerCell, int hashOffset, Interactive_FISH caught)
        {
            var fish = PlayerPrefabs.Prefab("SingleFish", typeof(SingleFish)).GetComponent<SingleFish>();
            fish._interestRadius = 5;
            var renderer = Child(fish.transform, "Renderer").gameObject.AddComponent<SingleFishRenderer>();
            renderer.gameObject.AddComponent<MeshFilter>();
            renderer.Set("_meshRenderer", renderer.gameObject.AddComponent<MeshRenderer>())
                .Set("_meshProvider", renderer.gameObject.AddComponent<Prinelix.Rendering.MeshFilterMeshProvider>());
            Replace(fish, "_fishRenderer", renderer);
            var template = new RenderableWithLods().Set("_lods", new[] { new Renderable(), new Renderable() });
            fish.Set("_fishingData", new FishingData { FishPrefab = caught }).Set("_fishTemplate", template);
            var settings = new CellObjectSettings<FishBase>().Set("_prefab", fish).Set("_maximumInstances", fishPerCell).Set("_rarity", 100f);
            return EngineLoop.CreatePrefab("FishSpawner").AddComponent<FishSpawner>().Set("_hashOffset", hashOffset)
                .Set("_cellObjectCreator", new SimpleCreateCellObjects<FishBase>()).Set("_cellObjectDestroyer", new SimpleFreeCellObjects<FishBase>())
                .Set("_cellObjectsSettings", new List<CellObjectSettings<FishBase>> { settings });
        }

        /// <summary>The world scene's references to the world's prefabs: SceneCallbacks' raft, paddle and starting crates; and
        /// the detail spawners that keep the sea's fish around each player.</summary>
        public static void Place(GameObject callbacks)
        {
            var spawners = SceneWiring.Create("PlayerDetailSpawners", callbacks.transform.parent, typeof(PlayerDetailSpawnerManager)).GetComponent<PlayerDetailSpawnerManager>();
            spawners.Fish_Spawner = FishSpawner(3, 0, Resources.Load<Interactive_FISH>(Path(Fish)));
            spawners.Detail_Spawner = FishSpawner(0, 1000, null);
            spawners.FishMid_Spawner = FishSpawner(0, 2000, null);
            var scene = callbacks.GetComponent<SceneCallbacks>();
            Replace(scene, "_raftPrefab", Resources.Load<InteractiveObject_LIFERAFT>(Path(Raft)));
            Replace(scene, "_paddlePrefab", Resources.Load<Interactive_PADDLE>(Path(Paddle)));
            Replace(scene, "_endgameRewardCrate", Resources.Load<Interactive_STORAGE>(Path(Crate)));
            Replace(scene, "_endgameRewardCrate2", Resources.Load<Interactive_STORAGE>(Path(Crate2)));
        }
    }
}
