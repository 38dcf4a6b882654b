// Jobs of saving: SaveManager writes the running game into the current save slot and reads it back; the change-save-slot
// menu lists the slots and picks one; a damaged or missing save file takes the game's own error path.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Photon.Bolt;
using Prinelix;
using Prinelix.Serialization;
using Prinelix.Serialization.Json;
using Prinelix.Terrain;
using Prinelix.UI;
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
        static Player StartNewGame()
        {
            Prinelix.Game.State = GameState.NewGame;
            SaveManager.ChangeCurrentSlot(Options.GeneralSettings.LastSaveSlotUsed);
            StrandedWorld.SetWorldSeed(1234);
            World.CreateWorld();
            World.SaveWorld(r => { });
            Host.SceneWiring.Create("UserInterface", null, typeof(PersistentUserInterfaceProvider));
            WorldTests.BuildWorld().CreateWorld();
            BoltLauncher.StartSinglePlayer();
            Host.PlayerPrefabs.Register();
            EngineLoop.Step();
            PlayerRegistry.CreateLocalPlayers();
            EngineLoop.Step(60);
            return (Player)PlayerRegistry.LocalPlayer;
        }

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
            GameTime.Instance.Tick = 40000f;
            GameCalendar.Instance.Day = 12;
            player.transform.position = new Vector3(10.5f, 2f, -33.25f);
            _errors.Clear();

            SaveManager.Save(Mode);

            Assert.True(File.Exists(SlotFile(0)));
            Assert.True(SaveManager.ValidateSaveFile(Mode));
            Assert.Equal(BuildInformation.BuildVersion.ToPaddedString(), SaveManager.GetSaveFileVersion(Mode).ToString(3).Replace(".0", ".00"));
            GameTime.Instance.Tick = 100f;
            GameCalendar.Instance.Day = 1;
            player.transform.position = Vector3.zero;

            LoadGame(SaveManager.LoadSaveFile(Mode));

            Assert.Equal(40000f, GameTime.Instance.Tick);
            Assert.Equal(12, GameCalendar.Instance.Day);
            Assert.Equal(new Vector3(10.5f, 2f, -33.25f), player.transform.position);
            Assert.Empty(_errors);
        }

        [Fact]
        public void TheSlotMenuListsTheSlotsAndApplyingAPickedSlotMovesTheSaves()
        {
            Player player = StartNewGame();
            SaveManager.Save(Mode);
            var presenter = Host.SceneWiring.Create("ChangeSaveSlot", null, typeof(ChangeSaveSlotMenuPresenter)).GetComponent<ChangeSaveSlotMenuPresenter>();
            var view = Object.FindObjectOfType<TMPChangeSaveSlotView>(true);
            var group = (GameObject)typeof(TMPChangeSaveSlotView).GetField("_slotButtonsGroup", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(view);
            EngineLoop.Build(() =>
            {
                for (int i = 0; i < 3; i++)
                    Host.SceneWiring.Create("Slot" + i, group.transform, typeof(TMPLabelButtonViewAdapter));
            });
            Object.Destroy(presenter.gameObject);
            EngineLoop.Step();
            presenter = Host.SceneWiring.Create("ChangeSaveSlot", null, typeof(ChangeSaveSlotMenuPresenter)).GetComponent<ChangeSaveSlotMenuPresenter>();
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
            SaveManager.Save(Mode);
            Assert.True(File.Exists(SlotFile(2)));
            Assert.True(File.Exists(SlotFile(0)));
        }
    }
}
