// Jobs of the map editor: a new map is made, saved from the save menu and listed among the user's maps; a map that fails to load.
using System.IO;
using System.Linq;
using LE_LevelEditor;
using Prinelix;
using Prinelix.Terrain;
using Prinelix.UI;
using Prinelix.UI.MapEditor;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class MapEditorTests : GameTest
    {
        /// <summary>Scene 4 as the scene file holds it: the editor, its terrain tile, the menu and the save menu with their views.</summary>
        static MapEditorMenuPresenter BuildMapEditor()
        {
            // Assigned only inside the callback given to EngineLoop.Build, so the presenter is
            // read after that callback has run and the scene has been stepped once.
            MapEditorMenuPresenter menu = null;
            EngineLoop.Build(() =>
            {
                // The second argument is the parent transform; null leaves the object at the scene
                // root, with all three components on one GameObject.
                Host.SceneWiring.Create("Managers", null, typeof(Prinelix.AccountServices.ModFolderContentProvider), typeof(Prinelix.Language.SceneLocalization), typeof(Fader));
                Host.SceneWiring.Create("LevelEditor", null, typeof(LE_LevelEditorMain));
                var tile = Host.SceneWiring.Create("ZoneTile", null, typeof(LE_ZoneTileGenerator)).GetComponent<LE_ZoneTileGenerator>();
                // The tile's terrain gets new TerrainData, 250 by 250 across and 150 high, so the
                // test can later read heights from it.
                tile.terrain.terrainData = new TerrainData { heightmapResolution = StrandedWorld.ZONE_HEIGHTMAP_SIZE, size = new Vector3(250, 150, 250) };
                Host.SceneWiring.Create("SaveMenu", null, typeof(MapEditorSaveMenuPresenter), typeof(UMapEditorSaveMenuViewAdapter));
                menu = Host.SceneWiring.Create("Menu", null, typeof(MapEditorMenuPresenter)).GetComponent<MapEditorMenuPresenter>();
                Host.SceneWiring.Create("MenuView", null, typeof(UMapEditorViewAdapter));
            });
            EngineLoop.Step();
            return menu;
        }

        [Fact]
        public void ANewMapIsSavedFromTheSaveMenuAndListedWithTheUsersMaps()
        {
            var log = new System.Collections.Generic.List<string>();
            // Keeps both errors and exceptions with their stack traces; the list is used only as
            // the failure message when the save view does not open.
            Application.logMessageReceived += (m, st, t) => { if (t == LogType.Exception || t == LogType.Error) log.Add(m + "\n" + st); };
            Host.Scenes.RegisterData();
            PlayerRegistry.Clear();
            var menu = BuildMapEditor();
            // Building the scene alone is enough to put the game into the MapEditor state.
            Assert.Equal(GameState.MapEditor, Prinelix.Game.State);
            var tile = LE_ZoneTileGenerator.Instance.terrain.terrainData;
            // Reads a 257 by 257 block of heights from the corner; one height above zero shows the
            // tile is not left flat.
            Assert.Contains(tile.GetHeights(0, 0, 257, 257).Cast<float>(), h => h > 0f);

            var view = Object.FindObjectOfType<UMapEditorViewAdapter>();
            menu.SaveButton_Click(view.SaveButton);   // what the menu's save button does
            var saveView = Object.FindObjectOfType<UMapEditorSaveMenuViewAdapter>();
            Assert.True(saveView.Visible, string.Join("\n", log));
            // The leading and trailing spaces are dropped before the title and the saved name,
            // since both are expected as "Driftwood Reef".
            saveView.NameInputField.Text = "  Driftwood Reef ";
            saveView.DescriptionInputField.Text = "Two coves";
            ((TMPLabelButtonViewAdapter)saveView.SaveButton).GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            EngineLoop.Step();

            Assert.False(saveView.Visible);
            Assert.Equal("Driftwood Reef", view.MapTitleLabel.Text);
            // Reloads the user's maps from disk, so the assertions below see what was written and
            // not only what is in memory.
            Maps.LoadLocalMaps(out LoadingResult listed);
            Assert.True(listed.Succeeded, listed.Message);
            Map saved = Maps.UserMapList.Single(m => m.EditorData.Name == "Driftwood Reef");
            Assert.Equal("Two coves", saved.EditorData.Description);
            // A map saved for the first time has version number 1.
            Assert.Equal(1, saved.EditorData.VersionNumber);
            // Each saved map gets its own folder, named by its Id, under the local maps folder.
            Assert.True(Directory.Exists(Path.Combine(FilePath.LOCAL_MAPS_FOLDER, saved.EditorData.Id)));
        }
    }
}
