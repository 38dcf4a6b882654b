// The start: the end game's island (WorldPrefabs.EndGame): the aircraft's asset loader that its default map holds, the
// aircraft's bundle (endgame/aircraft: the aircraft with its objectives, proximity, stations, go-home and cockpit
// interactions and its flight's parts), and what the stations take that a new game lacks, lying by it.
using System.Linq;
using Prinelix;
using Prinelix.Attributes;
using Prinelix.Intro;
using UnityEngine;
using UnityEngine.Events;
using Object = UnityEngine.Object;

namespace Host
{
    public static partial class WorldPrefabs
    {
        static partial void EndGame()
        {
            Listed<AircraftAssetLoader>(Path("EndGame/AIRCRAFT"), 17321).Set("_assetBundleName", "endgame/aircraft").Set("_assetName", "AIRCRAFT");
            // What a new game has no other way to: a jerrycan full of fuel, the engine part and a water bottle (the water
            // station takes a bottle, a skin or a coconut flask). The food is the spawn island's coconut.
            Item<InteractiveObject_FUELCAN>("Tools/JERRYCAN", 17322, InteractiveType.TOOLS_JERRYCAN).Moving(new Vector3(0.3f, 0.4f, 0.3f)).Set("_fuel", 4f);
            var part = Item<InteractiveObject>("Crafting/AIRCRAFT_ENGINE_PART", 17323, InteractiveType.AIRCRAFT_ENGINE_PART).Moving(new Vector3(0.4f, 0.4f, 0.4f));
            Item<InteractiveObject_FOOD>("Food/WATER_BOTTLE", 17324, InteractiveType.FOOD_WATER_BOTTLE).Moving(new Vector3(0.1f, 0.3f, 0.1f))
                .Set("_canUse", true).Set("_servings", 1).Set("_hydration", 80);

            // The loader stands at its zone's centre (its Load puts it back there), the aircraft on the island's southern shore.
            GameObject aircraft = PlayerPrefabs.Prefab("AIRCRAFT", typeof(AircraftManager));
            aircraft.transform.localPosition = new Vector3(1.4f, 2, -42.2f);
            var manager = aircraft.GetComponent<AircraftManager>();
            var objectives = SceneWiring.Get<AircraftObjectives>(manager, "_objectives");
            var proximity = SceneWiring.Get<AircraftProximity>(manager, "_proximity");
            var vfx = SceneWiring.Get<AircraftVFX>(manager, "_vfx");
            // Four stations on an arc 2 m around the place 3 m south of the aircraft where one stands to use them (60 and 20
            // degrees west and east of north), each filling its objective (the objectives' ids, their terms).
            var refillers = new RefillerBase[] { ScriptableObject.CreateInstance<FoodRefiller>(), ScriptableObject.CreateInstance<WaterRefiller>(),
                ScriptableObject.CreateInstance<PartRefiller>().Set("_partRequired", part.CraftingType), ScriptableObject.CreateInstance<FuelRefiller>() };
            string[] kinds = { "FOOD", "WATER", "PART", "FUEL" };
            manager.Set("_stationPrefabs", kinds.Select((kind, i) =>
            {
                var station = PlayerPrefabs.Prefab("STATION_" + kind, typeof(Interactive_AIRCRAFT_STATION), typeof(BoxCollider)).GetComponent<Interactive_AIRCRAFT_STATION>();
                station.gameObject.layer = Layers.INTERACTIVE_OBJECTS;
                station.Set("_displayName", "AIRCRAFT_STATION_" + kind).Set("_refiller", refillers[i]).Set("_endGameObjectiveId", i);
                var position = Child(aircraft.transform, "Station" + i);
                float angle = (-60 + 40 * i) * Mathf.Deg2Rad;
                position.localPosition = new Vector3(2 * Mathf.Sin(angle), 1, -3 + 2 * Mathf.Cos(angle));
                station.GetComponent<BoxCollider>().size = Vector3.one * 0.8f;
                return new IPos { Prefab = station, Position = position };
            }).ToArray());
            objectives.Set("_objectives", kinds.Select((kind, i) => (ObjectiveBase)new Objective(i).Set("_description", "AIRCRAFT_OBJECTIVE_" + kind)).ToArray());
            SceneWiring.Get<Transform>(proximity, "_proximityPosition").localPosition = Vector3.down;

            // The go-home interaction north of that place, between the stations (shown once they are done), and the cockpit's,
            // ahead of its seat, which stands 1 m up (a look from the ground's height meets the ground first).
            var goHome = SceneWiring.Create("AircraftStation", aircraft.transform, typeof(Interactive_AIRCRAFT), typeof(BoxCollider)).GetComponent<Interactive_AIRCRAFT>();
            goHome.transform.localPosition = new Vector3(0, 1, -0.5f);
            var cockpit = SceneWiring.Create("Cockpit", aircraft.transform, typeof(Interactive_AIRCRAFT_COCKPIT), typeof(BoxCollider)).GetComponent<Interactive_AIRCRAFT_COCKPIT>();
            cockpit.transform.localPosition = new Vector3(0, 1, 4.2f);
            cockpit.GetComponent<BoxCollider>().size = new Vector3(2, 2, 1);
            foreach (var o in new Component[] { goHome, cockpit }) o.gameObject.layer = Layers.INTERACTIVE_OBJECTS;
            Replace(vfx, "_aircraftStation", goHome.gameObject);
            Replace(vfx, "_cockpitInteraction", cockpit.gameObject);
            goHome.gameObject.SetActive(false);
            SceneWiring.Get<Transform>(vfx, "_cockpitOperatingPosition").localPosition = new Vector3(0, 1, 3);
            foreach (var (animation, clip, length) in new[] { ("_aircraftTakeOffAnimation", "Aircraft_TakeOff", 10f), ("_crashAnimation", "Aircraft_Crash", 5f) })
            {
                var blank = new AnimationClip { name = clip };
                blank.SetCurve("", typeof(Transform), "localPosition.z", AnimationCurve.Linear(0, 0, length, 0));
                SceneWiring.Get<Animation>(vfx, animation).AddClip(blank, clip);
            }
            // The crash's ending is the intro's jet, which the intro loader brings from its assets.
            var intro = SceneWiring.Get<PrivateJet_Assetloader>(vfx, "_introAssetLoader");
            Replace(intro, "_introAssets", null);
            Replace(intro, "_jet", null);
            SceneWiring.Create("PrivateJet", SceneWiring.Get<GameObject>(intro, "_introAssetsPrefab").transform, typeof(PrivateJet), typeof(AudioSource));

            objectives.ObjectiveCompleted = SceneWiring.Calls(new UnityEvent(), (vfx, nameof(vfx.EndGameObjectives_ObjectiveCompleted)));
            objectives.ObjectivesCompleted = SceneWiring.Calls(new UnityEvent(), (vfx, nameof(vfx.EndGameObjectives_ObjectivesCompleted)), (manager, nameof(manager.EndGameObjectives_ObjectivesCompleted)));
            vfx.ObjectivesComplete = SceneWiring.Calls(new UnityEvent(), (objectives, nameof(objectives.EndGameVfx_ObjectivesCompleted)));
            proximity.EnteredProximity = SceneWiring.Calls(new UnityEvent(), (objectives, nameof(objectives.EndGame_EnteredProximity)));
            proximity.LeftProximity = SceneWiring.Calls(new UnityEvent(), (objectives, nameof(objectives.EndGame_LeftProximity)));
            goHome.Interacted = SceneWiring.Calls(new UnityEvent(), (vfx, nameof(vfx.ReplicatedEnterCockpit)));
            cockpit.Interacted = SceneWiring.Calls(new InteractionSequenceEvent(), (vfx, nameof(vfx.InteractionCheck)));
            AssetBundle.Register("endgame/aircraft", aircraft);
        }
    }
}
