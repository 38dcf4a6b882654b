// The start: the scenes the game loads, built as the scene files would hold them (objects, components, references).
using System;
using System.IO;
using Prinelix;
using Prinelix.Developer;
using Prinelix.Events;
using Prinelix.Intro;
using Prinelix.UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

namespace Host
{
    public static class Scenes
    {
        public const int Boot = 0, MainMenu = 1, Intro = 2, World = 3, MapEditor = 4;
        /// <summary>The save slots the slot picker offers.</summary>
        public const int SaveSlots = 3;

        public static void Register()
        {
            Layout();
            // The names are the game's (Prinelix.Intro.SceneIndex).
            SceneManager.RegisterScene(Boot, nameof(SceneIndex.Boot), BuildBoot);
            SceneManager.RegisterScene(MainMenu, nameof(SceneIndex.MainMenu), BuildMainMenu);
            SceneManager.RegisterScene(Intro, nameof(SceneIndex.Intro), BuildIntro);
            SceneManager.RegisterScene(World, nameof(SceneIndex.HomebaseV2), BuildWorld);
            SceneManager.RegisterScene(MapEditor, nameof(SceneIndex.MapEditor), BuildMapEditor);
        }

        /// <summary>The game's data files (src/Resources, copied next to the start): each is loadable as a TextAsset at its
        /// path under Resources without the extension, as the game's loaders name it.</summary>
        public static void RegisterData()
        {
            string root = Path.Combine(AppContext.BaseDirectory, "Resources");
            if (!Directory.Exists(root)) return;
            foreach (string file in Directory.GetFiles(root, "*", SearchOption.AllDirectories))
            {
                string path = Path.ChangeExtension(Path.GetRelativePath(root, file), null).Replace('\\', '/');
                Resources.Register(path, new TextAsset(File.ReadAllText(file)) { name = Path.GetFileNameWithoutExtension(file) });
            }
            // Art the game loads by path: blank.
            var glyphs = ScriptableObject.CreateInstance<Prinelix.Language.ControllerGlyphs>();
            glyphs._controllerGlyphSets = new System.Collections.Generic.List<Prinelix.Language.ControllerGlyphSet>();
            Resources.Register("Localization/ControllerGlyphs", glyphs);
            Resources.Register("Sprites/SpriteAssetList", new TextAsset("") { name = "SpriteAssetList" });
            RegisterPrefabs();
        }

        /// <summary>Scene 0: the managers that live for the whole run (the asset bundles' among them, the statistics' listener), the developer console and the boot sequence.</summary>
        static void BuildBoot()
        {
            var managers = SceneWiring.Create("Managers", null, typeof(DontDestroy), typeof(Prinelix.AccountServices.ModFolderContentProvider), typeof(EventManager), typeof(DeveloperConsole),
                typeof(AudioManager), typeof(Fader), typeof(SoundtrackManager), typeof(LevelLoader), typeof(ControllerFocus), typeof(AssetBundleManager));
            SceneWiring.Create("Localization", null, typeof(Prinelix.Language.SceneLocalization), typeof(Prinelix.Language.ScenePlatformLocalization));
            SceneWiring.Create("UserInterface", null, typeof(PersistentUserInterfaceProvider));
            SceneWiring.Create("Multiplayer", null, typeof(Renmelia.MultiplayerMng));
            SceneWiring.Create("RemoteStats", null, typeof(Prinelix.Obfuscated.Users.RemoteStatsEventsListener));
            SceneWiring.Create("BootSequence", null, typeof(BootSequence));
        }

        /// <summary>The network prefabs the game instantiates through Bolt, built as their prefab files hold them.</summary>
        static void RegisterPrefabs()
        {
            Prefab(Photon.Bolt.BoltPrefabs.Peer, typeof(Renmelia.Peer));
            PlayerPrefabs.Register();
            WorldPrefabs.Register();
        }

        static void Prefab(Photon.Bolt.PrefabId id, params Type[] components)
        {
            GameObject prefab = EngineLoop.CreatePrefab(components[0].Name);
            foreach (Type t in components) SceneWiring.Wire(prefab.AddComponent(t), 0);
            Photon.Bolt.PrefabDatabase.Instance.Prefabs[id.Value] = prefab;
        }

        /// <summary>How the scene files nest the menus: each menu's controls under its own root, which is inactive while
        /// the menu is closed (the views show and hide a menu by its root).</summary>
        static void Layout()
        {
            Type main = typeof(UMainMenuViewAdapter);
            SceneWiring.Place(main, "_canvas", "_mainMenuGameObject", "_backgroundTexture");
            SceneWiring.Place(main, "_mainMenuGameObject", "_mainMenuControlGroup", "_pauseMenuControlGroup", "_playSubMenu", "_playOnlineSubMenu",
                "_playOnlineHostSubMenu", "_userDetailsGroup", "_lobbyCodeGroup", "_versionNumberLabel", "_versionTypeLabel");
            SceneWiring.Place(main, "_mainMenuControlGroup", "_playButton", "_playOnlineButton", "_changeSaveSlotButton", "_cartographerButton",
                "_leaderboardsButton", "_optionsButton", "_quitToDesktopButton");
            SceneWiring.Place(main, "_pauseMenuControlGroup", "_resumePauseButton", "_optionsPauseButton", "_quitGamePauseButton", "_quitToDesktopPauseButton");
            SceneWiring.Place(main, "_playSubMenu", "_playSubMenuControlGroup");
            SceneWiring.Place(main, "_playSubMenuControlGroup", "_continueGameButton", "_continueCoopButton", "_newGameButton", "_playSubMenuBackButton");
            SceneWiring.Place(main, "_playOnlineSubMenu", "_playOnlineSubMenuControlGroup");
            SceneWiring.Place(main, "_playOnlineSubMenuControlGroup", "_playOnlineHostButton", "_playOnlineJoinButton", "_playOnlineBackButton");
            SceneWiring.Place(main, "_playOnlineHostSubMenu", "_playOnlineHostSubMenuControlGroup");
            SceneWiring.Place(main, "_playOnlineHostSubMenuControlGroup", "_playOnlineContinueButton", "_playOnlineNewGameButton", "_playOnlineHostBackButton");
            SceneWiring.Place(main, "_userDetailsGroup", "_userNameLabel", "_userDetailsDayLabel", "_userDetailsHoursLabel");
            SceneWiring.Place(main, "_lobbyCodeGroup", "_lobbyCodeLabel", "_copyLobbyCodeButton");
            SceneWiring.Root(typeof(TMPNewGameMenuViewAdapter), "_newGameViewGameObject");
            SceneWiring.Place(typeof(TMPNewGameMenuViewAdapter), "_lobbyDetails", "_lobbyNameLabel", "_regionLabel", "_pingLabel", "_codeLabel");
            SceneWiring.Root(typeof(TMPChangeSaveSlotView), "_changeSaveSlotViewGameObject");
            SceneWiring.Root(typeof(TMPCreateSessionMenuViewAdapter), "_createSessionViewGameObject");
            SceneWiring.Root(typeof(UOptionsMenuViewAdapter), "_optionsMenuPanel");
            SceneWiring.Root(typeof(UGeneralMenuViewAdapter), "_generalMenuPanel");
            SceneWiring.Root(typeof(UGraphicsMenuViewAdapter), "_graphicsMenuGameObject");
            SceneWiring.Root(typeof(UAudioMenuViewAdapter), "_audioMenuGameObject");
            SceneWiring.Root(typeof(UInputMenuViewAdapter), "_inputMenuGameObject");
            SceneWiring.Root(typeof(UAboutView), "_panel");
            SceneWiring.Root(typeof(UCartographerMenuViewAdapter), "_cartographerPanelGameObject");
            SceneWiring.Root(typeof(ULobbyMenuViewAdapter), "_panel");
            SceneWiring.Root(typeof(Prinelix.UI.MapEditor.UMapEditorViewAdapter), "_mapEditorCanvas");
            SceneWiring.Root(typeof(Prinelix.UI.MapEditor.UMapEditorSaveMenuViewAdapter), "_savePanel");
            SceneWiring.Root(typeof(ULeaderboardsMenuViewAdapter), "_panel");
            // A text screen (the boot's, the loading screen) shows each of its labels in its own group, under its screen.
            Type textScreen = typeof(TMPTextScreenViewAdapter);
            SceneWiring.Root(textScreen, "_textScreenGameObject");
            foreach (string part in new[] { "header", "subheader", "text", "tooltip" }) SceneWiring.Place(textScreen, "_" + part + "Group", "_" + part + "Label");
            // A prompt the host sees when a player asks to join: closed.
            SceneWiring.Closed(typeof(Renmelia.MultiplayerMng), "_permisionPrompt");
            SceneWiring.Closed(main, "_pauseMenuControlGroup", "_playSubMenu", "_playOnlineSubMenu", "_playOnlineHostSubMenu", "_lobbyCodeGroup");
            // The game-over screen: its labels on its panel, hidden until a game ends.
            SceneWiring.Place(typeof(UGameOverViewAdapter), "_gameOverPanel", "_causeOfDeathLabel", "_daysSurvivedLabel", "_permadeathLabel");
            SceneWiring.Closed(typeof(UGameOverViewAdapter), "_gameOverPanel");
            // The end's credits: in their container, hidden until shown; the footer group sizes the footer at the roll's end.
            SceneWiring.Place(typeof(EndGameCreditsView), "_container", "_credits");
            SceneWiring.Place(typeof(EndGameCreditsView), "_credits", "_headerGroup", "_footerGroup");
            SceneWiring.Place(typeof(EndGameCreditsView), "_footerGroup", "_footer");
            SceneWiring.Closed(typeof(EndGameCreditsView), "_container");
        }

        /// <summary>Scene 1: the main menu, its presenters and their views.</summary>
        static void BuildMainMenu()
        {
            SceneWiring.Create("MainMenu", null, typeof(MainMenuPresenter));
            // The session manager, again: a game's quit to the menu destroys it (MainMenuPresenter.CloseSession); while one lives, the new one goes.
            SceneWiring.Create("Multiplayer", null, typeof(Renmelia.MultiplayerMng));
            SceneWiring.Create("DialogueBox", null, typeof(DialogueBox));
            // The option panels' views, which find their presenters when they wake.
            SceneWiring.Create("OptionPanels", null, typeof(UGeneralMenuViewAdapter), typeof(UGraphicsMenuViewAdapter), typeof(UAudioMenuViewAdapter),
                typeof(UInputMenuViewAdapter));
            SceneWiring.Create("CartographerTooltip", null, typeof(UCartographerWorldMapTooltipViewAdapter));
            // The save slot picker's slot buttons (a slot's number is its button's place in the group).
            var slots = SceneWiring.Get<GameObject>(Object.FindObjectOfType<TMPChangeSaveSlotView>(true), "_slotButtonsGroup");
            for (int i = 1; i <= SaveSlots; i++) SceneWiring.Create("Slot" + i, slots.transform, typeof(TMPLabelButtonViewAdapter));
            // The world map's slots sit in a zoomable area.
            var cartographer = Object.FindObjectOfType<UCartographerMenuViewAdapter>(true);
            SceneWiring.Add<Canvas>(cartographer.gameObject);
            SceneWiring.Add<ZoomComponent>(cartographer.MapSlotsContainer.transform.parent.gameObject);
            // The lobby's filter buttons play their highlight on an Animator.
            SceneWiring.Add<Animator>(SceneWiring.Get<ULobbyElement>(Object.FindObjectOfType<ULobbyMenuViewAdapter>(true), "_lobbyElementButtonPrefab").gameObject);
        }

        /// <summary>Scene 2, a new game's start: the world, and the flight (PrivateJet with the cabin's sound source, in the
        /// container it clears when it ends) whose end loads scene 3.</summary>
        static void BuildIntro()
        {
            // The intro's world goes with the container when the flight ends, before scene 3 brings its own (one SceneCallbacks at a time).
            var container = new GameObject("IntroScene").transform;
            BuildWorld(container);
            SceneWiring.Create("PrivateJet", container, typeof(PrivateJet), typeof(AudioSource));
        }

        static void BuildWorld() => BuildWorld(null);

        /// <summary>Scene 3, the world: its managers, its zones, the sea, and the scene callbacks that put the players in.</summary>
        static void BuildWorld(Transform parent)
        {
            WorldPrefabs.Place(SceneWiring.Create("SceneCallbacks", parent, typeof(SceneCallbacks)));
            SceneWiring.Create("Ocean", parent, typeof(Ceto.Ocean));
            SceneWiring.Create("DialogueBox", parent, typeof(DialogueBox));
            var world = SceneWiring.Create("World", parent, typeof(StrandedWorld), typeof(GameTime), typeof(GameCalendar), typeof(Atmosphere));
            // The world's 7 x 7 zones.
            var container = world.transform.Find("ZoneContainer");
            var zones = new Zone[StrandedWorld.WORLD_ZONES_SQUARED];
            for (int i = 0; i < zones.Length; i++)
            {
                zones[i] = SceneWiring.Create("Zone" + i, container, typeof(Zone)).GetComponent<Zone>();
                // A zone makes its own terrain when it has none (Zone.CreateTerrain), sized as the world's maps are.
                Object.DestroyImmediate(zones[i].transform.Find("Terrain").gameObject);
                SceneWiring.Set(zones[i], "_terrain", null);
            }
            SceneWiring.Set(world.GetComponent<StrandedWorld>(), "_zones", zones);
            // The spawn island's objects, which the zone generation places near the raft.
            WorldPrefabs.PlaceIsland(world.GetComponent<StrandedWorld>().ProceduralObjectsManager);
            WorldPrefabs.PlaceShelters(world.GetComponent<StrandedWorld>().ProceduralObjectsManager);
            // The sky's scattering table: a blank one of the size the sky reads (256 x 16).
            SceneWiring.Set(world.GetComponent<Atmosphere>(), "_inscatter", new Texture2D(256, 16) { name = "Inscatter" });
            WorldScreens(parent);
        }

        /// <summary>The world scene's game-over screen, the end's credits, its tutorial's objectives (the tutorial is the scene
        /// callbacks') and its managers.</summary>
        static void WorldScreens(Transform parent)
        {
            GameOver(parent);
            Credits(parent);
            TutorialObjectives(parent != null ? parent.GetComponentInChildren<Tutorial>(true) : Object.FindObjectOfType<Tutorial>(true));
            WorldManagers(parent);
            WorldPrefabs.MissionScreens(parent);
            // The terrain's impostors, which the end game's crash scene turns off with the world.
            SceneWiring.Create("Manager - Terrain Impostors", parent);
        }

        /// <summary>The game-over screen: its presenter and view on a canvas of its own.</summary>
        public static UGameOverViewAdapter GameOver(Transform parent) =>
            SceneWiring.Create("GameOver", parent, typeof(Canvas), typeof(GameOverPresenter), typeof(UGameOverViewAdapter)).GetComponent<UGameOverViewAdapter>();

        /// <summary>The end's credits: the controller and its view on a canvas of their own; they roll 10 units a second (the
        /// canvas and the credits are 100 high), some 16 s with the view's holds.</summary>
        static void Credits(Transform parent)
        {
            var view = SceneWiring.Get<EndGameCreditsView>(SceneWiring.Create("EndGameCredits", parent, typeof(Canvas), typeof(EndGameCreditsController))
                .GetComponent<EndGameCreditsController>(), "_view");
            SceneWiring.Set(view, "_speed", 10f);
            SceneWiring.Add<UnityEngine.UI.LayoutElement>(SceneWiring.Get<GameObject>(view, "_footerGroup"));
        }

        /// <summary>The tutorial's sequence in its plainest form: one checklist notification of one objective (id 0), shown
        /// until the objective is done; the objective is the tutorial's last.</summary>
        public static void TutorialObjectives(Tutorial tutorial)
        {
            var objective = new Objective(0);
            SceneWiring.Set(objective, "_description", "TUTORIAL_OBJECTIVE_0");
            var checklist = new ChecklistNotification(new Prinelix.UI.Notification());
            checklist.SetObjectives(objective);
            var node = new ChecklistNotificationSequenceNode();
            SceneWiring.Set(node, "_notification", checklist);
            SceneWiring.Set(tutorial, "_sequenceNodes", new System.Collections.Generic.List<SequenceNodeBase> { node });
            SceneWiring.Set(tutorial, "_objectives", new System.Collections.Generic.List<ObjectiveBase> { objective });
        }

        /// <summary>The managers that the world's objects find in their scene (FindObjectOfType, Instance): weather, buoyancy, trees, impostors and levels of detail, fish inspection, zone sync, and farming with the plants
        /// of the world's prefabs.</summary>
        public static GameObject WorldManagers(Transform parent)
        {
            GameObject managers = null;
            EngineLoop.Build(() =>
            {
                managers = SceneWiring.Create("WorldManagers", parent, typeof(AtmosphereStorm), typeof(BuoyancyManager), typeof(TreeManager),
                    typeof(Prinelix.Rendering.DynamicImposterManager), typeof(Prinelix.Rendering.LodManager), typeof(PiscusInspectionManager), typeof(Renmelia.MultiplayerZoneSync));
                var farming = SceneWiring.Add<FarmingManager>(managers);
                WorldPrefabs.Farming(farming);
                SceneWiring.Add<AtmosphereTemperature>(managers);
                // The storm's weather events: one storm, which a day that turns rainy (at midnight) picks.
                var storm = SceneWiring.Create("Storm", managers.transform, typeof(WeatherEvent)).GetComponent<WeatherEvent>();
                SceneWiring.Set(storm, "_percentage", 100);
                SceneWiring.Set(managers.GetComponent<AtmosphereStorm>(), "_weatherEvents", new System.Collections.Generic.List<WeatherEvent> { storm });
            });
            return managers;
        }

        static void BuildMapEditor()
        {
            SceneWiring.Create("Ocean", null, typeof(Ceto.Ocean));
            var editor = SceneWiring.Create("MapEditor", null, typeof(LE_LevelEditor.LE_LevelEditorMain), typeof(LE_LevelEditor.LE_ZoneTileGenerator));
            // The edited tile's terrain, sized as a world zone's (Zone.CreateTerrain).
            editor.GetComponent<LE_LevelEditor.LE_ZoneTileGenerator>().terrain.terrainData = new TerrainData
            {
                heightmapResolution = StrandedWorld.ZONE_HEIGHTMAP_SIZE,
                size = new Vector3(StrandedWorld.ZONE_TERRAIN_SIZE, StrandedWorld.ZONE_HEIGHTMAP_HEIGHT, StrandedWorld.ZONE_TERRAIN_SIZE)
            };
            SceneWiring.Create("MapEditorMenu", null, typeof(Prinelix.UI.MapEditor.MapEditorMenuPresenter));
            SceneWiring.Create("DialogueBox", null, typeof(DialogueBox));
            // The menu views, which find their presenters when they wake.
            SceneWiring.Create("MapEditorViews", null, typeof(Prinelix.UI.MapEditor.UMapEditorViewAdapter), typeof(Prinelix.UI.MapEditor.UMapEditorSaveMenuViewAdapter));
        }
    }
}
