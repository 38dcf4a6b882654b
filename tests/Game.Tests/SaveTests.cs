// Jobs of saving: the console's dev.save (SaveManager) writes the running game into the current save slot and reads it back; the change-save-slot
// menu lists the slots and picks one; a saveable prefab comes back from its data as the same object; a damaged or missing
// save file takes the game's own error path.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Photon.Bolt;
using Prinelix;
using Prinelix.Crafting;
using Prinelix.Serialization;
using Prinelix.Serialization.Json;
using Prinelix.Terrain;
using Prinelix.UI;
using Renmelia;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class SaveTests : GameTest
    {
        const GameMode Mode = GameMode.Singleplayer;
        readonly List<string> _errors = new List<string>();

        public SaveTests()
        {
            Application.logMessageReceived += (m, st, t) => { if (t == LogType.Error || t == LogType.Exception) _errors.Add(m); };
            Options.GeneralSettings.LastSaveSlotUsed = 0;
            Prinelix.Game.Mode = Mode;
        }

        static string SlotFile(int slot) => Path.Combine(Application.persistentDataPath, "Data", "Slot" + slot, "data.json");

        /// <summary>A new single player game as the level loader leaves it: the world of scene 3 and the local player.</summary>
        internal static Player StartNewGame()
        {
            Resources.Register("Prefabs/PrefabsLegacyMappping", new TextAsset(""));
            Prinelix.Game.State = GameState.NewGame;
            SaveManager.ChangeCurrentSlot(Options.GeneralSettings.LastSaveSlotUsed);
            StrandedWorld.SetWorldSeed(1234);
            World.CreateWorld();
            World.SaveWorld(r => { });
            Host.SceneWiring.Create("UserInterface", null, typeof(PersistentUserInterfaceProvider));
            WorldTests.BuildWorld().CreateWorld();
            Host.Scenes.WorldManagers(null);
            BoltLauncher.StartSinglePlayer();
            Host.PlayerPrefabs.Register();
            EngineLoop.Step();
            PlayerRegistry.CreateLocalPlayers();
            EngineLoop.Step(60);
            // Players of an earlier test, destroyed by EngineLoop.Reset, can be linked again when the next session starts;
            // a fresh program has none.
            foreach (IPlayer stale in PlayerRegistry.AllPlayers.Where(p => (Object)p == null).ToList())
                PlayerRegistry.Unlink(stale);
            return (Player)PlayerRegistry.LocalPlayer;
        }

        static object Get(object target, string field) =>
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);

        /// <summary>What LevelLoader's LoadGame does with a continued game's file: the time, the calendar and the players.</summary>
        static void LoadGame(JObject root)
        {
            JObject persistent = SaveManager.GetPersistentData(root);
            Assert.True(SavingUtilities.Load(GameTime.Instance, persistent.GetField(nameof(GameTime))));
            Assert.True(SavingUtilities.Load(GameCalendar.Instance, persistent.GetField(nameof(GameCalendar))));
            PlayerRegistry.Load(persistent.GetField(nameof(PlayerRegistry)));
        }

        [Fact]
        public void TheRunningGameIsSavedIntoItsSlotAndLoadsBackWithTheSameValues()
        {
            Player player = StartNewGame();
            GameTime.Instance.Tick = 1500.5f;
            GameCalendar.Instance.Day = 11;
            Assert.True(player.Statistics.ApplyStatusEffect(StatusEffect.BLEEDING));
            GameCalendar.Instance.Day = 12;
            player.transform.position = new Vector3(10.5f, 2f, -33.25f);
            _errors.Clear();

            // The developer console's dev.save, as the start types it.
            Host.SceneWiring.Create("Managers", null, typeof(Prinelix.Developer.DeveloperConsole))
                .GetComponent<Prinelix.Developer.DeveloperConsole>().Execute("dev.save");

            Assert.True(File.Exists(SlotFile(0)));
            Assert.True(SaveManager.ValidateSaveFile(Mode));
            Assert.Equal(BuildInformation.BuildVersion, SaveManager.GetSaveFileVersion(Mode));
            GameTime.Instance.Tick = 100f;
            GameCalendar.Instance.Day = 1;
            player.transform.position = Vector3.zero;
            player.Statistics.RemoveStatusEffect(StatusEffect.BLEEDING);

            LoadGame(SaveManager.LoadSaveFile(Mode));

            Assert.Equal(1500.5f, GameTime.Instance.Tick);
            Assert.Equal(12, GameCalendar.Instance.Day);
            Assert.Equal(new Vector3(10.5f, 2f, -33.25f), player.transform.position);
            // The bleeding keeps the day it started on.
            Assert.Equal(12, player.Statistics.PlayerEffects.Single(e => e.Name == nameof(StatusEffect.BLEEDING)).StartedTime.Day);
            // The crafting combinations file is not among the game's data here, so the crafter saves none and says so on load.
            Assert.DoesNotContain(_errors, e => !e.Contains("[CraftingCombinations]"));
        }

        [Fact]
        public void TheSlotMenuListsTheSlotsAndApplyingAPickedSlotMovesTheSaves()
        {
            Player player = StartNewGame();
            SaveManager.Save(Mode);
            // As the main menu scene holds it: three slot buttons under the view's slot group.
            ChangeSaveSlotMenuPresenter presenter = null;
            TMPChangeSaveSlotView view = null;
            EngineLoop.Build(() =>
            {
                presenter = new GameObject("ChangeSaveSlot").AddComponent<ChangeSaveSlotMenuPresenter>();
                Host.SceneWiring.Wire(presenter, 0);
                view = (TMPChangeSaveSlotView)Get(presenter, "_view");
                for (int i = 0; i < 3; i++)
                    Host.SceneWiring.Add<TMPLabelButtonViewAdapter>(new GameObject("Slot" + i) { transform = { parent = ((GameObject)Get(view, "_slotButtonsGroup")).transform } });
            });
            int changed = 0;
            presenter.SlotChanged += () => changed++;

            presenter.Show();
            Assert.True(view.Visible);
            Assert.Equal(new[] { "CHANGE_SAVE_SLOT_MENU_BUTTON_SLOT 1", "CHANGE_SAVE_SLOT_MENU_BUTTON_SLOT 2", "CHANGE_SAVE_SLOT_MENU_BUTTON_SLOT 3" },
                view.SlotButtons.Select(b => ((ILabelButtonViewAdapter)b).Text));
            view.SlotButtons[2].transform.GetComponent<Button>().onClick.Invoke();
            view.ApplyButton.transform.GetComponent<Button>().onClick.Invoke();

            Assert.False(view.Visible);
            Assert.Equal(1, changed);
            Assert.Equal(2, Options.GeneralSettings.LastSaveSlotUsed);
            Assert.Contains("Slot2", FilePath.WORLD_FOLDER);
            Assert.False(SaveManager.ValidateSaveFile(Mode));
            // The pick is kept in the options file, so the next start opens the same slot.
            Assert.Equal(2, new Prinelix.Serialization.Json.JObject(File.ReadAllText(FilePath.OPTIONS_FILE))["General"]["LastSaveSlotUsed"].GetValue<int>());

            // Picking the first slot again and cancelling keeps slot 2; applying it finds the first save again.
            presenter.Show();
            view.SlotButtons[0].transform.GetComponent<Button>().onClick.Invoke();
            view.CancelButton.transform.GetComponent<Button>().onClick.Invoke();
            Assert.Equal(2, Options.GeneralSettings.LastSaveSlotUsed);
            presenter.Show();
            view.SlotButtons[0].transform.GetComponent<Button>().onClick.Invoke();
            view.ApplyButton.transform.GetComponent<Button>().onClick.Invoke();
            Assert.Equal(2, changed);
            Assert.True(SaveManager.ValidateSaveFile(Mode));
        }
    
        const string Good = "{\n\t\"Version\": \"1.00.00\",\n\t\"Persistent\": {\n\t\t\"StrandedWorld\": {\"WorldSeed\": 1}\n\t}\n}";

        [Theory]
        [InlineData(null, null)]
        [InlineData("", "Error loading version data")]
        [InlineData("{\n\t\"Version\": \"1.00.00\",\n\t\"Persistent\": {\"Strand", "Error loading save file")]
        [InlineData("{\n\t\"Version\": \"0.09.00\",\n\t\"Persistent\": {\"StrandedWorld\": {\"WorldSeed\": 1}}\n}", "older version")]
        [InlineData("{\n\t\"Version\": \"1.00.00\",\n\t\"Persistent\": {\"GameTime\": {}}\n}", "Stranded world data was null")]
        [InlineData("{\n\t\"Version\": \"1.00.00\",\n\t\"Persistent\": {\"StrandedWorld\": {}}\n}", "Stranded world data was null")]
        [InlineData("not json at all, a damaged file", "Error loading version data")]
        public void ADamagedOrMissingSaveIsRejectedWithTheGamesError(string text, string error)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(SlotFile(0)));
            if (text != null) File.WriteAllText(SlotFile(0), text);

            Assert.False(SaveManager.ValidateSaveFile(Mode));
            // A missing file is no fault: the menu only offers no game to continue.
            if (error == null) Assert.Empty(_errors);
            else Assert.Contains(_errors, e => e.Contains(error));
        }

        [Fact]
        public void AValidSaveLoadsItsSettingsAndDeletingItRaisesTheEventOnce()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(SlotFile(0)));
            File.WriteAllText(SlotFile(0), Good.Replace("\n}", ",\n\t\"CustomSettings\": " + SavingUtilities.Save(new GameSettings()) + "\n}"));
            Assert.True(SaveManager.ValidateSaveFile(Mode));
            Assert.NotNull(SaveManager.LoadSaveFile(Mode));
            Assert.Empty(_errors);

            int deleted = 0;
            System.Action onDeleted = () => deleted++;
            SaveManager.DeletedSaveFile += onDeleted;
            try
            {
                SaveManager.DeleteSaveFile(Mode);
                SaveManager.DeleteSaveFile(Mode);
            }
            finally { SaveManager.DeletedSaveFile -= onDeleted; }
            Assert.Equal(1, deleted);
            Assert.False(File.Exists(SlotFile(0)));
            Assert.Null(SaveManager.LoadSaveFile(Mode));
        }
    
        [Fact]
        public void ACrateGivesItsLootOnceItsItemIsTakenOutAndItComesBackFromItsSaveHoldingTheRest()
        {
            Player player = StartNewGame();
            // The start's first starting crate, made by the game's session manager as SceneCallbacks makes it, in a zone's save
            // container of the world scene (with its sea).
            Host.Scenes.RegisterData();
            Host.SceneWiring.Create("Multiplayer", null, typeof(MultiplayerMng));
            Host.SceneWiring.Create("Ocean", null, typeof(Ceto.Ocean));
            Transform container = new GameObject("Zone 3").transform;
            var crate = MultiplayerMng.Instantiate<Interactive_STORAGE>(Resources.Load<SaveablePrefab>("Prefabs/StrandedObjects/" + Host.WorldPrefabs.Crate).PrefabId,
                new Vector3(3f, 1.5f, -7f), Quaternion.identity, MiniGuid.New(), container);
            EngineLoop.Step();
            _errors.Clear();

            // Opened, it holds its starting loot: the fishing rod and two bobbers; the rod is taken into the inventory.
            var storage = crate.GetSlotStorage();
            storage.ReplicatedOpen(player.Id);
            var rod = Assert.Single(storage.GetStored().OfType<Interacting_FISHINGROD>());
            Assert.Equal(3, storage.GetStored().Count());
            storage.ReplicatedPop(rod);
            player.Holder.Storage.ReplicatedPush(rod);
            storage.ReplicatedClose();
            storage.ReplicatedOpen(player.Id);
            Assert.Equal(2, storage.GetStored().Count());
            Assert.True(player.Holder.Storage.Has(rod));

            string text = crate.SavePrefabToJObject().ToString();
            MiniGuid id = crate.ReferenceId;
            Vector3 at = crate.transform.position;
            Object.Destroy(crate.gameObject);
            EngineLoop.Step();
            Assert.Null(container.FindObject<BaseObject>(id));
            // Loaded as a zone's load does, with a loader whose physical actions run after.
            var loader = new StorageLoader();
            LevelLoader.CurrentLoader = loader;
            SaveablePrefab loaded = null;
            SavingUtilities.LoadPrefabFromJData(MultiplayerZoneSync.Usage.Unknown, new JObject(text), postLoad: p => loaded = p);
            foreach (System.Action physical in loader.PhysicalLoading) physical();
            LevelLoader.CurrentLoader = null;

            Assert.NotNull(loaded);
            loaded.transform.SetParent(container, true);
            Assert.Same(loaded, container.FindObject<BaseObject>(id));
            Assert.True((loaded.transform.position - at).magnitude < 0.01f);
            // Opened again, it holds what was left in it, and gives no new loot.
            ((Interactive_STORAGE)loaded).GetSlotStorage().ReplicatedOpen(player.Id);
            EngineLoop.Step(2);
            Assert.Equal(2, ((Interactive_STORAGE)loaded).GetSlotStorage().GetStored().OfType<Interacting_FISHING_BOBBER>().Count());
            Assert.True(_errors.Count == 0, string.Join("\n", _errors));
        }

        [Theory]
        [InlineData("{\"name\": \"Crate\", \"reference\": \"1\"}", "Prefab id was null or empty")]
        [InlineData("{\"name\": \"Crate\", \"reference\": \"1\", \"prefab\": 17203}", "Error loading object [Interactive_STORAGE]")]
        public void PrefabDataThatCannotBeRestoredIsLoggedAndSkipped(string data, string error)
        {
            Host.Scenes.RegisterData();
            SaveablePrefab loaded = null;
            SavingUtilities.LoadPrefabFromJData(MultiplayerZoneSync.Usage.Unknown, new JObject(data), postLoad: p => loaded = p);
            Assert.Null(loaded);
            Assert.Contains(_errors, e => e.Contains(error));
        }
    }
}
