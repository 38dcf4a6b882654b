// Jobs of the world: a new game creates and loads its world of zones behind the loading screen; the player's position picks the zone and streams zones and fish cells in and out; loot spawners fill their zone; a damaged world fails to load.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Renmelia;
using Prinelix;
using Prinelix.Events;
using Prinelix.Terrain;
using Prinelix.UI;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Besides its own tests, this class holds the helpers that other test classes use to set up a
    /// game: BuildWorld for scene 3's world, NewGameWorld for a generated world around a bare
    /// player, and NewGame for a full start typed through the menus.
    /// </summary>
    public class WorldTests : GameTest
    {
        public override void Dispose()
        {
            PlayerRegistry.Clear();   // the players linked here are gone with the engine
            // Clearing the players first means the next test starts with no player linked,
            // whatever this test linked.
            base.Dispose();
        }

        /// <summary>Scene 3's world as the scene file holds it: StrandedWorld with its 49 zones.</summary>
        internal static StrandedWorld BuildWorld()
        {
            var root = new GameObject("World");
            var world = root.AddComponent<StrandedWorld>();
            // One object per zone, plus one extra that serves both as the world's no-zone and as
            // its zone prefab.
            var zones = new Zone[StrandedWorld.WORLD_ZONES_SQUARED + 1];
            for (int i = 0; i < zones.Length; i++)
            {
                var z = new GameObject(i < StrandedWorld.WORLD_ZONES_SQUARED ? "Zone " + i : "NmlZone");
                z.transform.SetParent(root.transform, false);
                zones[i] = z.AddComponent<Zone>();
            }
            // With N zones the array holds N + 1 objects: [..N] takes indexes 0 to N - 1 as the
            // real zones, and [^1] is index N, the extra object.
            Set(world, "_zones", zones[..StrandedWorld.WORLD_ZONES_SQUARED]);
            Set(world, "_nmlZone", zones[^1]);
            Set(world, "_zonePrefab", zones[^1]);
            Host.SceneWiring.Wire(world, 0);
            // The clock and the calendar sit on the same root as the world, as in the scene.
            Host.SceneWiring.Wire(root.AddComponent<GameTime>(), 0);
            Host.SceneWiring.Wire(root.AddComponent<GameCalendar>(), 0);
            return world;
        }

        /// <summary>
        /// Reads a private instance field by name; if no such field exists, GetField returns null
        /// and GetValue throws NullReferenceException.
        /// </summary>
        static object Get(object target, string field) =>
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);

        /// <summary>A new single player game: the world is created and saved as the cartographer does, then the scene's
        /// StrandedWorld generates it around the player, who stands at the origin.</summary>
        internal static StrandedWorld NewGameWorld(List<string> log, out Player player, System.Action<StrandedWorld> scene = null)
        {
            // Players left over from an earlier test are removed, so the player linked below is
            // the only one the world generates around.
            PlayerRegistry.Clear();
            Prinelix.Game.Mode = GameMode.Singleplayer;
            Prinelix.Game.State = GameState.NewGame;
            // A fixed seed makes the created world the same on every run, so zone contents and
            // layout can be asserted.
            StrandedWorld.SetWorldSeed(1234);
            World.CreateWorld();
            LoadingResult saved = default;
            World.SaveWorld(r => saved = r);
            // The result from the callback is checked at once, and its message becomes the failure
            // text.
            Assert.True(saved.Succeeded, saved.Message);
            // The log is subscribed before the player and the world exist, so exceptions thrown
            // during generation are caught too.
            Application.logMessageReceived += (m, st, t) => { if (t == LogType.Exception) log.Add(m + "\n" + st); };
            player = new GameObject("Player").AddComponent<Player>();
            PlayerRegistry.Link(player);
            var world = BuildWorld();
            // The hook runs after the scene objects exist and before CreateWorld, so anything it
            // adds, such as the detail spawners, is present while the world generates.
            scene?.Invoke(world);
            world.CreateWorld();
            // 60 frames let the world generate and load the zone around the player at the origin.
            EngineLoop.Step(60);
            return world;
        }

        [Fact]
        public void ANewGameCreatesItsWorldAndLoadsTheStartingZone()
        {
            var log = new List<string>();
            Application.logMessageReceived += (m, st, t) => { if (t == LogType.Exception) log.Add(m + "\n" + st); };
            Host.Scenes.RegisterData();
            PlayerRegistry.Clear();
            Prinelix.Game.Mode = GameMode.Singleplayer;
            StrandedWorld.SetWorldSeed(1234);
            World.CreateWorld();
            World.SaveWorld(null);
            Prinelix.Game.State = GameState.NewGame;
            StrandedWorld world = null;
            // Loading scene 3 under the name HomebaseV2 runs BuildWorld, so world is only assigned
            // once LevelLoader actually loads the scene.
            UnityEngine.SceneManagement.SceneManager.RegisterScene(3, "HomebaseV2", () => world = BuildWorld());
            Host.SceneWiring.Create("Managers", null, typeof(Prinelix.AccountServices.ModFolderContentProvider), typeof(Fader), typeof(EventManager), typeof(TMPTextScreenViewAdapter), typeof(MultiplayerMng), typeof(Prinelix.Language.SceneLocalization));
            var player = new GameObject("Player").AddComponent<Player>();
            // The player needs its movement component wired into its private field before it is
            // linked.
            Set(player, "_movement", player.gameObject.AddComponent<Movement>());
            PlayerRegistry.Link(player);
            var loading = Host.SceneWiring.Create("LoadingScreen", null, typeof(LoadingScreenPresenter)).GetComponent<LoadingScreenPresenter>();
            // The subheader label is reached through two private fields: the presenter's view,
            // then the view's label.
            var subheader = (TMPLabelViewAdapter)Get(Get(loading, "_view"), "_subheaderLabel");
            var shown = new List<string>();
            bool completed = false;
            // The first callback shows the loading screen; the second marks the load as complete
            // and hides it.
            LevelLoader.LoadLevel(3, UnityEngine.SceneManagement.LoadSceneMode.Additive, () => loading.Show(), () => { completed = true; loading.Hide(); });
            for (int frame = 0; frame < 600 && !completed; frame++)
            {
                EngineLoop.Step();
                // Only a text that differs from the last one recorded is added, so shown ends up
                // as the sequence of distinct subheaders, and each loading step has to appear on
                // at least one frame.
                if (shown.Count == 0 || shown[^1] != subheader.Text) shown.Add(subheader.Text);
            }
            Assert.True(completed, string.Join("\n", log));
            Assert.Contains("LOADING_PROGRESS_TEXT_LOADING_WORLD", shown);
            Assert.Contains("LOADING_PROGRESS_TEXT_LOADING_STARTING_ZONE", shown);
            Zone start = world.Zones[0];
            Assert.True(start.Loaded, string.Join("\n", log));
            Assert.True(start.IsStartingIsland);
            Assert.Equal(Zone.BiomeType.ISLAND_SMALL, start.Biome);
            // Zone 7 is named from the world's map list, but it lies away from the start, so it
            // stays unloaded.
            Assert.Equal(World.MapList[7].EditorData.Name, world.Zones[7].ZoneName);
            Assert.False(world.Zones[7].Loaded);
        }

        [Fact]
        public void ThePlayersPositionPicksTheZoneAndStreamsZonesInAndOut()
        {
            var log = new List<string>();
            var world = NewGameWorld(log, out Player player);
            Zone start = world.Zones[0], next = world.Zones[1];
            // 20 m east of zone 1's centre is still inside zone 1's disc, so GetZone returns zone
            // 1 before any frame has run.
            player.transform.position = next.transform.position + new Vector3(20, 0, 0);
            Assert.Same(next, StrandedWorld.GetZone(player.transform.position));
            // Over 120 frames the zone the player stands in is streamed in and the starting zone
            // is unloaded.
            EngineLoop.Step(120);
            Assert.True(next.Loaded, string.Join("\n", log));
            Assert.False(start.Loaded);
        }

        /// <summary>A fish spawner prefab as the player's detail spawners hold it: a few fish in every cell.</summary>
        static FishSpawner FishSpawnerPrefab(int fishPerCell, int hashOffset)
        {
            var spawner = EngineLoop.CreatePrefab("FishSpawner").AddComponent<FishSpawner>();
            // Each spawner prefab gets its own hash offset; the test gives 0, 1000 and 2000.
            Set(spawner, "_hashOffset", hashOffset);
            var settings = new CellObjectSettings<FishBase>();
            var fish = EngineLoop.CreatePrefab("Fish").AddComponent<SingleFish>();
            var renderer = EngineLoop.CreatePrefab("Renderer").AddComponent<SingleFishRenderer>();
            renderer.transform.SetParent(fish.transform, false);
            Set(renderer, "_meshRenderer", renderer.gameObject.AddComponent<MeshRenderer>());
            renderer.gameObject.AddComponent<MeshFilter>();
            Set(renderer, "_meshProvider", renderer.gameObject.AddComponent<Prinelix.Rendering.MeshFilterMeshProvider>());
            var template = new RenderableWithLods();
            // The fish template has two LOD entries.
            Set(template, "_lods", new[] { new Renderable(), new Renderable() });
            Set(fish, "_fishTemplate", template);
            Set(fish, "_fishRenderer", renderer);
            Set(settings, "_prefab", fish);
            // A rarity of 100 with fishPerCell as the maximum gives every cell that many fish.
            Set(settings, "_maximumInstances", fishPerCell);
            Set(settings, "_rarity", 100f);
            Set(spawner, "_cellObjectCreator", new SimpleCreateCellObjects<FishBase>());
            Set(spawner, "_cellObjectDestroyer", new SimpleFreeCellObjects<FishBase>());
            Set(spawner, "_cellObjectsSettings", new List<CellObjectSettings<FishBase>> { settings });
            return spawner;
        }

        [Fact]
        public void TheFishCellsFollowThePlayerLoadingAheadAndUnloadingBehind()
        {
            var log = new List<string>();
            PlayerDetailSpawnerManager spawners = null;
            NewGameWorld(log, out Player player, world =>
            {
                spawners = new GameObject("PlayerDetailSpawners").AddComponent<PlayerDetailSpawnerManager>();
                spawners.Fish_Spawner = FishSpawnerPrefab(2, 0);
                // The other two spawners place no fish, so every SingleFish found comes from
                // Fish_Spawner.
                spawners.Detail_Spawner = FishSpawnerPrefab(0, 1000);
                spawners.FishMid_Spawner = FishSpawnerPrefab(0, 2000);
            });
            var fish = spawners.GetComponentsInChildren<SingleFish>();
            // 9 cells of 2 fish each make 18, all within 40 m of the origin on x and z.
            Assert.True(fish.Length == 9 * 2, fish.Length + "\n" + string.Join("\n", log));
            Assert.All(fish, f => Assert.True(Mathf.Abs(f.transform.position.x) <= 40 && Mathf.Abs(f.transform.position.z) <= 40));

            for (int frame = 1; frame <= 180; frame++)
            {
                // At 0.25 m per frame, frame 180 puts the player at x = 45.
                player.transform.position = new Vector3(frame * 0.25f, 0f, 0f);   // swimming east at 15 m/s
                EngineLoop.Step();
            }
            EngineLoop.Step(60);
            var moved = spawners.GetComponentsInChildren<SingleFish>();
            Assert.Equal(9 * 2, moved.Length);
            // The full set is back at 18 fish, now lying within 40 m of x = 45, that is between 5
            // and 85.
            Assert.All(moved, f => Assert.True(f.transform.position.x >= 45 - 40 && f.transform.position.x <= 45 + 40));
            Assert.Contains(fish, f => f == null);                                   // the cells left behind were unloaded
            // Fish from the first set that still exist belong to cells that stayed in range, which
            // all lie at x of 5 or more.
            Assert.All(fish.Where(f => f != null), f => Assert.True(f.transform.position.x >= 5));
            Assert.True(log.Count == 0, string.Join("\n", log));
        }

        [Fact]
        public void ALootSpawnerInAZonePutsOneContainerOnEachSpawnPointByItsRarityBands()
        {
            Prinelix.Game.Mode = GameMode.Singleplayer;
            StrandedWorld.SetWorldSeed(1234);
            var world = BuildWorld();
            var crate = EngineLoop.CreatePrefab("Crate");
            var barrel = EngineLoop.CreatePrefab("Barrel");
            var spawner = new GameObject("Shipwreck");
            spawner.transform.SetParent(world.Zones[0].SaveContainer, false);
            spawner.transform.position = new Vector3(40f, 0f, 30f);
            // Makes a named child of the spawner at a world position; the containers are expected
            // at exactly these positions.
            Transform Point(string name, Vector3 at) { var t = new GameObject(name).transform; t.SetParent(spawner.transform, false); t.position = at; return t; }
            var loot = spawner.AddComponent<LootContainerSpawner>();
            // The spawner's list starts empty, so the two spawns added below are the only ones it
            // has.
            Set(loot, "_containerSpawn", new List<LootContainerSpawner.Spawn>());
            loot.containerSpawn.Add(new LootContainerSpawner.Spawn { position = Point("Deck", new Vector3(42f, 1f, 30f)), containers = new[] {
                new LootContainerSpawner.Container { prefab = crate, rarity = 100 }, new LootContainerSpawner.Container { prefab = barrel, rarity = 100 } } });
            loot.containerSpawn.Add(new LootContainerSpawner.Spawn { position = Point("Hold", new Vector3(38f, 0f, 30f)), containers = new[] {
                new LootContainerSpawner.Container { prefab = barrel, rarity = 0 }, new LootContainerSpawner.Container { prefab = crate, rarity = 100 } } });
            // One frame lets the spawner place its containers.
            EngineLoop.Step();

            // Only the clones directly under the zone's save container are counted, in child
            // order, so the deck's container comes first.
            var placed = world.Zones[0].SaveContainer.Cast<Transform>().Where(t => t.name.EndsWith("(Clone)")).ToList();
            Assert.Equal(new[] { "Crate(Clone)", "Crate(Clone)" }, placed.Select(t => t.name));
            Assert.Equal(new Vector3(42f, 1f, 30f), placed[0].position);
            Assert.Equal(new Vector3(38f, 0f, 30f), placed[1].position);
            Assert.True(loot.containerSpawn.All(spawn => spawn.occupied));
        }

        [Theory]
        [InlineData(0f, 0f, 0)]          // a zone's centre
        [InlineData(250f, 0f, 0)]        // on its rim
        [InlineData(176f, 176f, 0)]      // inside, off the axes
        [InlineData(1000f, 30f, 1)]      // another zone, at any height
        [InlineData(180f, 180f, -1)]     // the sea between zones
        public void TheZoneAtAPositionIsTheOneWhoseDiscHoldsIt(float x, float z, int expected)
        {
            var world = BuildWorld();
            for (int i = 0; i < world.Zones.Length; i++)
                world.Zones[i].transform.position = new Vector3(i * 1000f, 0f, 0f);
            // The height is 40 only in the zone 1 row, which shows that a position's height plays
            // no part in picking the zone.
            var position = new Vector3(x, expected == 1 ? 40f : 0f, z);
            Zone zone = StrandedWorld.GetZone(position);
            // The zone disc's radius is 250: (250, 0) lies on the rim and is inside; (176, 176) is
            // about 248.9 from the centre and is inside; (180, 180) is about 254.6 from the centre
            // and lands in the sea, with id -1.
            Assert.Equal(expected, world.GetZoneId(zone));
            // With the flag set, a position in the sea gives the world's NmlZone rather than a
            // real zone.
            Assert.Same(expected == -1 ? world.NmlZone : zone, StrandedWorld.GetZone(position, true));
            Assert.Equal(expected == -1 ? Zone.BiomeType.RANDOM : zone.Biome, StrandedWorld.GetBiome(position));
        }

        [Theory]
        [InlineData("seed", "WORLD_MSG_ERROR_VALIDATING_WORLD_STRUCTURE WORLD_MSG_SEED_FILE_MISSING")]
        [InlineData("tile", "WORLD_MSG_ERROR_VALIDATING_WORLD_STRUCTURE WORLD_MSG_MISSING_WORLD_FOLDER")]
        [InlineData("heightmap", "WORLD_MSG_ERROR_VALIDATING_WORLD_STRUCTURE WORLD_MSG_MISSING_MAP_FOLDER")]
        [InlineData("truncated", "WORLD_MSG_ERROR_LOADING_MAP")]
        [InlineData("newer", "WORLD_MSG_MAP_VERSION_EXCEPTION")]
        public void AWorldWithADamagedMapFailsToLoadAndSaysWhy(string damage, string message)
        {
            StrandedWorld.SetWorldSeed(77);
            World.CreateWorld();
            World.SaveWorld(null);
            // The untouched world loads, so the failure below comes only from the damage.
            Assert.True(World.LoadWorld().Succeeded);
            string tile = Path.Combine(FilePath.WORLD_FOLDER, "5");
            // The tile folder must hold exactly one map folder; Single fails otherwise.
            string map = Directory.GetDirectories(tile).Single();
            switch (damage)
            {
                case "seed": File.Delete(Path.Combine(FilePath.WORLD_FOLDER, World.WORLD_SEED_FILENAME)); break;
                case "tile": Directory.Delete(tile, true); break;
                case "heightmap": File.Delete(Path.Combine(map, Maps.HEIGHTMAP_FILENAME)); break;
                // The heightmap is replaced by nine bytes, too short to be read as a map.
                case "truncated": File.WriteAllBytes(Path.Combine(map, Maps.HEIGHTMAP_FILENAME), new byte[] { 1, 1, 0, 0, 1, 1, 0, 0, 0 }); break;
                // A FormatVersion of 99 in the map's data file gives the map version error.
                case "newer": File.WriteAllText(Path.Combine(map, Maps.DATA_FILENAME), "{\"FormatVersion\":99}"); break;
            }
            LoadingResult result = World.LoadWorld();
            Assert.False(result.Succeeded);
            // StartsWith is used because the message can carry further text after the expected
            // start.
            Assert.StartsWith(message, result.Message);
        }

        [Fact]
        public void ALandAnimalSpawnerSpawnsItsAnimalAtOnceAndRespawnsItOnlyAfterItsHoursWithThePlayerAway()
        {
            var player = PlayerTests.NewPlayer();
            Options.CustomSettings.Wildlife = EGameWildlifeMode.Normal;
            // The start's boar spawner, placed in the world 30 m from the player: it may respawn after 48 game hours.
            var spawner = Object.Instantiate(Resources.Load<LandAnimalSpawner>("Prefabs/StrandedObjects/" + Host.WorldPrefabs.BoarSpawner), new Vector3(30f, 0f, 0f), Quaternion.identity);
            // Each step sets the clock to the current whole hour plus 1.5 and steps one frame; for
            // example, at 7 it goes to 8.5, and the next call, reading 8, goes to 9.5, so each
            // step moves the clock one hour on.
            void Hours(int n) { for (int i = 0; i < n; i++) { GameTime.Instance.MilitaryTime_NoEvents = GameTime.Instance.Hours + 1.5f; EngineLoop.Step(); } }

            EngineLoop.Step();
            Boar first = Assert.Single(Object.FindObjectsOfType<Boar>());
            // The first boar appears at once, on the spawner itself.
            Assert.True((spawner.transform.position - first.transform.position).magnitude < 0.1f);
            Object.Destroy(first.gameObject);
            EngineLoop.Step();
            Hours(48);                                                 // killed: 48 hours are not yet more than 48
            Assert.Empty(Object.FindObjectsOfType<Boar>());
            player.transform.position = new Vector3(25f, 0f, 10f);   // 11 m off on the ground: too near
            Hours(1);
            Assert.Empty(Object.FindObjectsOfType<Boar>());
            // Back at the origin the player is 30 m from the spawner, far enough for the respawn.
            player.transform.position = Vector3.zero;
            Hours(1);
            Boar second = Assert.Single(Object.FindObjectsOfType<Boar>());
            Assert.True((spawner.transform.position - second.transform.position).magnitude < 0.1f);
            Hours(50);                                                 // the live boar is kept
            Assert.Same(second, Assert.Single(Object.FindObjectsOfType<Boar>()));
        }

        /// <summary>The lines that make the world from one seed, as a user types it (Cartographer, Randomize): the spawn island's
        /// ground, and so where a walk ends and what a look finds, are the same on every run.</summary>
        internal static readonly string[] SeedLines = { "click CartographerButton", "click RandomizeButton", "type 1234", "click BUTTON_OK", "click CancelButton" };

        /// <summary>A new game from the start on the world of <see cref="SeedLines"/> (after the main menu's lines given), the flight skipped: the world scene's player.</summary>
        internal static Player NewGame(Host.GameHost host, params string[] menu)
        {
            host.Start();
            // Return leaves the title screen, the seed lines make the world, the caller's menu
            // lines follow, and then Play and Start begin the game.
            foreach (string line in new[] { "key Return" }.Concat(SeedLines).Concat(menu).Concat(new[] { "click PlayButton", "click StartButton" })) host.Run(line);
            // The flight is skipped once the player wakes in the seat: Escape until the world loads.
            for (int i = 0; i < 3 && !host.Run("key Escape").Contains("HomebaseV2"); i++) { }
            return (Player)PlayerRegistry.LocalPlayer;
        }

        /// <summary>
        /// Single with a predicate fails unless exactly one crafting rock exists.
        /// </summary>
        static InteractiveObject Rock() => Assert.Single(Object.FindObjectsOfType<InteractiveObject>(), o => o.CraftingType.InteractiveType == InteractiveType.CRAFTING_ROCK);

        [Fact]
        public void ANewGamesPlayerWakesAtTheRaftOnTheSpawnIslandsBeachAndBreathesAMinuteLater()
        {
            Player player = NewGame(new Host.GameHost());
            Vector3 woke = player.transform.position;
            // Only x and z are compared, so the wake point just has to be within 1 m of the raft
            // position on the ground plane.
            Assert.True(Vector3.Distance(new Vector3(woke.x, 0, woke.z), new Vector3(SceneCallbacks.RaftPosition.x, 0, SceneCallbacks.RaftPosition.z)) < 1f);
            // 60 × 60 frames give the minute in the test's name.
            for (int i = 0; i < 60 * 60; i++) EngineLoop.Step();
            Assert.False(player.Movement.InWater);
            Assert.True(player.Movement.grounded);
            Assert.True(player.transform.position.y > 0f);
            Assert.False(player.Statistics.KnockedOut);
            // Full oxygen after that minute shows the player has stayed out of the water.
            Assert.Equal(player.Statistics.MaxOxygen, player.Statistics.Oxygen);
        }

        [Fact]
        public void LookingDownAtTheRockAStepAheadSelectsItAndEPicksItUp()
        {
            var host = new Host.GameHost();
            Player player = NewGame(host);
            host.Run("key W");
            host.Run("look 0 -12");
            // One step forward and a look 12 down puts the rock under the raycaster.
            Assert.Same(Rock(), player.GameInput.Raycaster.CurrentObject);
            Assert.Contains("ItemNameLabel: INTERACTIVE_TYPE_CRAFTING_ROCK", host.Run("screen"));
            host.Run("key E");
            Assert.Same(Rock(), player.Holder.CurrentObject);
        }

        [Fact]
        public void TheRockLashingAndStickPickedUpCraftTheCrudeAxeFromTheCraftingMenuIntoTheBackpack()
        {
            var host = new Host.GameHost();
            NewGame(host);
            // The rock, the lashing and the stick are taken in turn by turning between E presses.
            foreach (string line in new[] { "key W", "look 0 -12", "key E", "look 8 0", "key E", "look -20 0", "key E" }) host.Run(line);
            // Holding C for 0.1 opens the crafting menu, whose first recipe shown is the crude
            // axe.
            host.Run("key C 0.1");
            Assert.Contains("NameLabel: ITEM_DISPLAY_NAME_TOOLS_AXE_CRUDE", host.Run("screen"));
            host.Run("click Button");
            string screen = host.Run("screen");
            Assert.Contains("MessageLabel: CRAFTING_MENU_NTF_ITEM_STORED_BACKPACK_DESC", screen);
            Assert.DoesNotContain("CategoryLabel", screen);   // the menu closed
            // The axe's parent is the backpack's StorageContainer, so it was stored rather than
            // placed in the world.
            Assert.Equal("StorageContainer", Assert.Single(Object.FindObjectsOfType<InteractiveObject>(), o => o.CraftingType.InteractiveType == InteractiveType.TOOLS_AXE).transform.parent.name);
            // The stick was used up by the recipe.
            Assert.DoesNotContain(Object.FindObjectsOfType<InteractiveObject>(), o => o.CraftingType.InteractiveType == InteractiveType.CRAFTING_STICK);
        }

        [Fact]
        public void TheCraftedAxeSelectedDownInTheBackpackMenuAndClickedIsHeldAndTheMenuShowsItInTheHands()
        {
            var host = new Host.GameHost();
            // The lines toggle the radial menus in Options, Input, so the backpack menu stays open
            // between the typed lines.
            Player player = NewGame(host, "click OptionsButton", "click InputButton", "click OPTIONS_INPUT_MENU_BUTTON_TOGGLE_RADIAL_MENUS", "click ApplyButton", "click BackButton");
            foreach (string line in new[] { "key W", "look 0 -12", "key E", "look 8 0", "key E", "look -20 0", "key E", "key C 0.1", "click Button", "key I", "look 0 -10" }) host.Run(line);
            // Looking 10 down in the backpack menu selects the crafted axe.
            Assert.Contains("MenuGameObject/TitleLabel: ATTRIBUTE_TYPE_CRUDE INTERACTIVE_TYPE_TOOLS_AXE", host.Run("screen"));
            host.Run("key Mouse0");
            Assert.Equal(InteractiveType.TOOLS_AXE, ((InteractiveObject)player.Holder.CurrentObject).CraftingType.InteractiveType);
            // The menu's second element (up and right) is what the hands hold.
            host.Run("key I");
            host.Run("look 10 10");
            Assert.Contains("MenuGameObject/TitleLabel: ATTRIBUTE_TYPE_CRUDE INTERACTIVE_TYPE_TOOLS_AXE", host.Run("screen"));
        }

        [Fact]
        public void WithTheBackpackFullTheCraftedAxeIsPlacedAtItsGhostAndBuiltWithTheLeftMouseButton()
        {
            var host = new Host.GameHost();
            Player player = NewGame(host);
            // The rock in the hands; the lashing, the coconut and the stick fill the backpack's three slots.
            foreach (string line in new[] { "key W", "look 0 -12", "key E", "look 8 0", "key E", "look 12 0", "key E", "look -32 0", "key E", "key C 0.1", "click Button" })
                host.Run(line);
            Assert.Contains("MessageLabel: CRAFTING_MENU_NTF_ITEM_NOT_STORED_BACKPACK_DESC", host.Run("screen"));
            // With no room, the crafter starts placing the axe at its ghost instead.
            Assert.True(player.Crafter.IsPlacing);
            host.Run("key Mouse0");
            Assert.False(player.Crafter.IsPlacing);
            // After the click the axe stands where the ghost was, and the player is looking at it.
            Assert.Equal(InteractiveType.TOOLS_AXE, player.GameInput.Raycaster.CurrentObject.CraftingType.InteractiveType);
            Assert.Contains("ItemNameLabel: ATTRIBUTE_TYPE_CRUDE INTERACTIVE_TYPE_TOOLS_AXE", host.Run("screen"));
            // The rock in the hands went into the recipe.
            Assert.DoesNotContain(Object.FindObjectsOfType<InteractiveObject>(), o => o.CraftingType.InteractiveType == InteractiveType.CRAFTING_ROCK);
        }

        [Fact]
        public void ThePressedInventoryKeyOpensTheStartingCrateLookedAtAndAClickTakesTheSelectedItemIntoTheBackpack()
        {
            var host = new Host.GameHost();
            // The radial menus toggle open with a press (Options, Input), so that the menu stays open between typed lines.
            Player player = NewGame(host, "click OptionsButton", "click InputButton", "click OPTIONS_INPUT_MENU_BUTTON_TOGGLE_RADIAL_MENUS", "click ApplyButton", "click BackButton");
            foreach (string line in new[] { "look -21 0", "key W 1", "look 0 -4", "key I", "look 10 0" }) host.Run(line);
            Assert.Contains("MenuGameObject/TitleLabel: INTERACTIVE_TYPE_TOOLS_BOBBER", host.Run("screen"));
            host.Run("key Mouse0");
            Assert.Contains(player.Inventory.GetSlotStorage().GetStored(), o => o.CraftingType.InteractiveType == InteractiveType.TOOLS_BOBBER);
            Assert.Contains("MessageLabel: INVENTORY_MENU_NTF_ITEM_STORED_DESC", host.Run("screen"));
        }

        [Fact]
        public void ANewGamesSpawnIslandHoldsItsItemsNearTheRaftAndASavedGameBringsThemBackWhereTheyWere()
        {
            var host = new Host.GameHost();
            Player player = NewGame(host);
            Vector3 lay = Rock().transform.position;
            // The rock lies within 5 m of the raft position.
            Assert.True(Vector3.Distance(lay, SceneCallbacks.RaftPosition) < 5f);
            // Picked up (E) and dropped (G): it falls to the ground where the player stood, where the player sees it.
            foreach (string line in new[] { "key W", "look 0 -12", "key E" }) host.Run(line);
            Vector3 stood = player.transform.position;
            host.Run("key G");
            Vector3 dropped = Rock().transform.position;
            // The rock lies within 0.1 m of where the player stood on x and z, more than 0.5 m
            // below the player's position, and away from where it first lay.
            Assert.True(new Vector2(dropped.x - stood.x, dropped.z - stood.z).magnitude < 0.1f && dropped.y < stood.y - 0.5f && dropped != lay);
            host.Run("look -30 0");
            Assert.Contains("ItemNameLabel: INTERACTIVE_TYPE_CRAFTING_ROCK", host.Run("screen"));

            // The game is saved with dev.save, left through the pause menu's quit and its yes, and
            // then continued from the main menu.
            foreach (string line in new[] { "dev.save", "key Escape", "click QuitGamePauseButton", "click BUTTON_YES", "click PlayButton", "click ContinueGameButton" })
                host.Run(line);
            // The rock comes back at exactly the position it was dropped at, not at where it lay
            // in a new game.
            Assert.Equal(dropped, Rock().transform.position);
        }
    }
}
