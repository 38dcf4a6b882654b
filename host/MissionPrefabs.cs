// The start: the world's mission islands (WorldPrefabs.Missions): the default maps installed where the game reads them, the
// mission controllers that those maps hold (each a prefab of the list, with its mission data, its reward and its asset loader),
// the missions' asset bundles (ENVIRONMENT, GOAL) and the bosses that Bolt spawns as their goals; and the world scene's
// mission screens (the relay that the controllers are wired to, the mission's name and the completed screen).
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Photon.Bolt;
using Prinelix;
using Prinelix.UI;
using UnityEngine;
using UnityEngine.Events;
using Object = UnityEngine.Object;

namespace Host
{
    public static partial class WorldPrefabs
    {
        // Their paths under Prefabs/StrandedObjects/, as Resources/Prefabs/Prefabs.json lists them; the default maps'
        // objects name them by id.
        public const string SharkMission = "Missions/MISSION_SHARK", EelMission = "Missions/MISSION_EEL", SquidMission = "Missions/MISSION_SQUID";

        static partial void Missions()
        {
            InstallDefaultMaps();
            // A boss's kill is rewarded with meat.
            var reward = Resources.Load<InteractiveObject>(Path("Food/MEAT_RAW"));
            Mission(SharkMission, 17301, MissionAssetLoader.MissionType.Shark, "MISSIONS_MISSION_MEGALODON", reward, new GameObject("ENVIRONMENT"),
                Boss<Boss_Shark>(BoltPrefabs.GOAL_SHARK));
            Mission(EelMission, 17302, MissionAssetLoader.MissionType.Eel, "MISSIONS_MISSION_GREAT_ABAIA", reward, new GameObject("ENVIRONMENT"),
                Boss<Boss_Eel>(BoltPrefabs.GOAL_EEL));
            // The squid's tentacle is a part of its own, with its blank reach, miss and grab; its environment, a buoy with its
            // chain, light and bell, is an entity that Bolt spawns.
            var squid = Boss<Boss_Squid>(BoltPrefabs.GOAL_SQUID);
            var tentacle = squid.GetComponent<Boss_Squid>().Tentacle;
            Replace(tentacle, "_bossSquid", squid.GetComponent<Boss_Squid>());
            var reach = tentacle.gameObject.AddComponent<Animation>();
            foreach (string clip in new[] { "Reach_1", "Miss", "Grab" }) reach.AddClip(new AnimationClip { name = clip }, clip);
            var buoy = PlayerPrefabs.Prefab("ENVIRONMENT", typeof(BuoyMultiplayerSync), typeof(Boss_Squid_Environment), typeof(BoltEntity));
            PrefabDatabase.Instance.Prefabs[BoltPrefabs.ENVIRONMENT.Value] = buoy;
            Mission(SquidMission, 17303, MissionAssetLoader.MissionType.GiantSquid, "MISSIONS_MISSION_LUSCA_GREAT", reward, buoy, squid);
        }

        /// <summary>The game's built-in maps (src/Resources/DefaultMaps, copied next to the start) go where Maps.LoadDefaultMaps
        /// reads them, the DefaultMaps folder under the data path, as the game's installation puts them.</summary>
        static void InstallDefaultMaps()
        {
            string shipped = System.IO.Path.Combine(System.AppContext.BaseDirectory, "Resources", Prinelix.Terrain.Maps.DEFAULT_MAPS_FOLDER_NAME);
            string installed = System.IO.Path.Combine(FilePath.ROOT_FOLDER, Prinelix.Terrain.Maps.DEFAULT_MAPS_FOLDER_NAME);
            foreach (string file in Directory.GetFiles(shipped, "*", SearchOption.AllDirectories))
            {
                string to = System.IO.Path.Combine(installed, System.IO.Path.GetRelativePath(shipped, file));
                Directory.CreateDirectory(System.IO.Path.GetDirectoryName(to));
                File.Copy(file, to, true);
            }
        }

        /// <summary>A mission controller on its island: its mission data (name and description terms, an item reward), its
        /// asset loader, whose bundle (missions/NAME) holds the mission's ENVIRONMENT and GOAL, the environment at the
        /// controller and the goal 25 m out to sea; and its initializer, which wires it to the scene's mission relay.</summary>
        static void Mission(string path, uint id, MissionAssetLoader.MissionType type, string term, InteractiveObject reward, GameObject environment, GameObject goal)
        {
            var mission = Listed<MissionControllerBase>(Path(path), id, typeof(MissionAssetLoader), typeof(MissionInitializer), typeof(MissionRewardProvider), typeof(ItemMissionReward));
            var rewards = mission.GetComponent<MissionRewardProvider>();
            Replace(mission.GetComponent<ItemMissionReward>(), "_reward", reward);
            rewards.Set("_rewards", new MissionRewardBase[] { mission.GetComponent<ItemMissionReward>() });
            mission.Set("_missionData", new MissionData().Set("_name", term + "_NAME").Set("_description", term + "_DESC").Set("_rewardProvider", rewards));
            var loader = mission.GetComponent<MissionAssetLoader>();
            Replace(mission, "_missionAssetLoader", loader);
            Replace(mission.GetComponent<MissionInitializer>(), "_mission", mission);
            string bundle = "missions/" + path.Substring(path.LastIndexOf('/') + 1).ToLowerInvariant();
            loader.Set("_missionAssetBundleName", bundle).Set("_bossType", type);
            Child(mission.transform, "EnvironmentSpawnPosition");
            loader.Set("_environmentSpawnPosition", mission.transform.Find("EnvironmentSpawnPosition"));
            Child(mission.transform, "GoalSpawnPosition").localPosition = new Vector3(0, -4, -25);
            loader.Set("_goalSpawnPosition", mission.transform.Find("GoalSpawnPosition"));
            AssetBundle.Register(bundle, environment, goal);
        }

        /// <summary>A boss: the goal object (its health, 100 points, and its damage and end wired to the creature and the
        /// mission's goal) and the creature whose code it names; Bolt spawns it as the mission's goal, and the bundle's GOAL is it.</summary>
        static GameObject Boss<T>(PrefabId entity) where T : Piscus_Creature
        {
            GameObject go = PlayerPrefabs.Prefab("GOAL", typeof(InteractiveObject_GOAL), typeof(InteractiveMissionGoal), typeof(T), typeof(BoxCollider), typeof(Rigidbody), typeof(BoltEntity));
            var goal = go.GetComponent<InteractiveObject_GOAL>();
            var creature = go.GetComponent<T>();
            var missionGoal = go.GetComponent<InteractiveMissionGoal>();
            go.layer = Layers.INTERACTIVE_OBJECTS;
            go.GetComponent<BoxCollider>().size = new Vector3(2, 2, 6);
            goal.AllColliders = go.GetComponents<Collider>();
            goal.AllRigidbodies = go.GetComponents<Rigidbody>();
            goal.IsDamageable = true;
            goal.HealthPoints = 100;
            Replace(goal, "_piscusCreature", creature);
            Replace(missionGoal, "_interactiveObject", goal);
            Replace(creature, "_interactiveObject", goal);
            Replace(creature, "_rigidBody", go.GetComponent<Rigidbody>());
            goal.Set("_damaged", SceneWiring.Calls(new BaseActionUnityEvent(), (creature, nameof(creature.Damaged)), (missionGoal, nameof(missionGoal.Goal_Damaged))));
            // A spear that sticks in it damages it, as it does a boar.
            go.AddComponent<Shootable>().Set("_shot", SceneWiring.Calls(new DamageUnityEvent(), (goal, nameof(goal.Damage))));
            goal.Destroyed = SceneWiring.Calls(new UnityEvent(), (missionGoal, nameof(missionGoal.OnCompleted)));
            goal.Resetted = SceneWiring.Calls(new UnityEvent(), (creature, "Reset"));
            PrefabDatabase.Instance.Prefabs[entity.Value] = go;
            return go;
        }
    
        /// <summary>The world scene's mission screens, each on a canvas of its own: the mission's name and the completed screen; and the relay that the missions' initializers wire the controllers to, its events calling them.</summary>
        public static void MissionScreens(Transform parent)
        {
            var name = SceneWiring.Create("DisplayMissionName", parent, typeof(Canvas), typeof(DisplayMissionNamePresenter)).GetComponent<DisplayMissionNamePresenter>();
            InPanel(SceneWiring.Get<Component>(name, "_view"));
            var completed = SceneWiring.Create("MissionCompleted", parent, typeof(Canvas), typeof(MissionCompletedPresenter)).GetComponent<MissionCompletedPresenter>();
            InPanel(SceneWiring.Get<Component>(completed, "_view"));
            var relay = SceneWiring.Create("MissionEventBroadcasterRelay", parent, typeof(MissionEventBroadcasterRelay)).GetComponent<MissionEventBroadcasterRelay>();
            relay.Set("_missionStarted", SceneWiring.Calls(new MissionDetailsUnityEvent(), (name, nameof(name.MissionListener_MissionStarted))))
                .Set("_missionCompleted", SceneWiring.Calls(new MissionDetailsUnityEvent(), (completed, nameof(completed.MissionEventBroadcaster_MissionCompleted))))
                .Set("_missionFailed", new UnityEvent())
                .Set("_missionEnded", SceneWiring.Calls(new UnityEvent(), (name, nameof(name.MissionListener_MissionEnded))))
                .Set("_enteredMissionProximity", new UnityEvent()).Set("_leftMissionProximity", new UnityEvent());
        }

        /// <summary>A view's parts lie in its panel, which its Show and Hide switch; it is closed until shown.</summary>
        static void InPanel(Component view)
        {
            Transform panel = SceneWiring.Get<GameObjectViewAdapter>(view, "_panel").Transform;
            foreach (Transform part in view.transform.Cast<Transform>().ToList())
                if (part != panel) part.SetParent(panel, false);
            panel.gameObject.SetActive(false);
        }
    }
}
