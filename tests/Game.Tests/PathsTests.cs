// Jobs of the game's paths (Prinelix.FilePath): saves, options and the world of a slot lie under
// Application.persistentDataPath, as SaveManager, Options and the main menu use them.
using System.IO;
using Prinelix;
using Prinelix.Serialization.Json;
using Xunit;

namespace Game.Tests
{
    public class PathsTests : GameTest
    {
        /// <summary>
        /// Field initializers run before the constructor body, so the slot and graphics settings
        /// are captured before Unload runs.
        /// </summary>
        readonly int _slot = Options.GeneralSettings.LastSaveSlotUsed;
        readonly GraphicsSettings _graphics = Options.GraphicsSettings;

        public PathsTests()
        {
            // Listeners of the objects that earlier tests dropped without OnDestroy: the game's own Unload lets them go.
            typeof(Options).GetMethod("Unload", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).Invoke(null, null);
        }

        /// <summary>The slot folders are left as on a cold start (they hold this test's data folder otherwise).</summary>
        public override void Dispose()
        {
            Options.GeneralSettings.LastSaveSlotUsed = _slot;
            Options.GraphicsSettings = _graphics;
            // Set back to null because changing the slot points these folders into that slot's
            // folder.
            FilePath.WORLD_FOLDER = null;
            FilePath.HEIGHTMAPS_FOLDER = null;
            base.Dispose();
        }

        [Theory]
        [InlineData(GameMode.SinglePlayer, 0, "data.json")]
        [InlineData(GameMode.MultiplayerServer, 1, "data.mp.json")]
        [InlineData(GameMode.LocalCoop3P, 2, "data.coop.json")]
        [InlineData(GameMode.Tycoon, 3, "data.tycoon.json")]
        public void AGameIsSavedIntoTheFileOfItsModeInTheCurrentSlot(GameMode mode, int slot, string file)
        {
            // Both must succeed before saving; && skips directory creation if the permission check
            // fails.
            Assert.True(FilePath.CheckFilePermissions() && FilePath.CreateDirectories());
            SaveManager.ChangeCurrentSlot(slot);
            Directory.CreateDirectory(SaveManager.GetSaveFolderPath());
            SaveManager.Save(mode, new JObject("{\"Day\":7}"));

            // The file name depends on the mode and the folder on the slot: Tycoon in slot 3 goes
            // to Data/Slot3/data.tycoon.json under DataPath.
            Assert.True(File.Exists(Path.Combine(DataPath, "Data", "Slot" + slot, file)));
            Assert.Equal(7, SaveManager.Load(mode).GetField("Day").GetValue<int>());
        }

        [Fact]
        public void ChangingTheSlotMovesTheWorldAndHeightmapFolders()
        {
            // Starts from slot 0, so the first move to 2 is a change.
            SaveManager.ChangeCurrentSlot(0);
            Assert.True(SaveManager.ChangeCurrentSlot(2));
            // Returns false when the slot asked for is already current.
            Assert.False(SaveManager.ChangeCurrentSlot(2));
            Assert.Equal(Path.Combine(DataPath, "Data", "Slot2", "World"), FilePath.WORLD_FOLDER);
            Assert.Equal(Path.Combine(DataPath, "Data", "Slot2", "Heightmaps"), FilePath.HEIGHTMAPS_FOLDER);
        }

        [Fact]
        public void TheMenusFoldersAreMadeUnderTheDataFolder()
        {
            SaveManager.ChangeCurrentSlot(0);
            Assert.True(FilePath.CheckFilePermissions());
            Assert.True(FilePath.CreateDirectories());
            foreach (string folder in new[] { "Data/Slot0/World", "Data/Slot0/Heightmaps", "Editor", "Mods/Maps", "Mods/Localization" })
                Assert.True(Directory.Exists(Path.Combine(DataPath, folder)), folder);
            // Only folders are made; no file is left at the top of the data folder.
            Assert.Empty(Directory.GetFiles(DataPath));
        }

        [Fact]
        public void TheOptionsAreSavedInTheDataFolderAndReadBack()
        {
            Options.GraphicsSettings.FieldOfView = 77;
            Options.Save();
            // Changed in memory after saving, so reading 77 back proves Load reads the file.
            Options.GraphicsSettings.FieldOfView = 60;
            Assert.True(File.Exists(Path.Combine(DataPath, "Data", "options.json")));
            Options.Load();
            Assert.Equal(77, Options.GraphicsSettings.FieldOfView);
        }
    }
}
