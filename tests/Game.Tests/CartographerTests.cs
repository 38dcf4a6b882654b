// Job of the cartographer menu, from the start: a map saved in the map editor is dragged onto a world map slot, the world saved and played.
using System.IO;
using System.Linq;
using Prinelix;
using Prinelix.Terrain;
using Xunit;

namespace Game.Tests
{
    public class CartographerTests : GameTest
    {
        static readonly string[] MapEditorLines = { "click CartographerButton", "click CreateIslandButton", "key Escape", "click SaveButton",
            "click NameInputField", "type Driftwood Reef", "click DescriptionInputField", "type Two coves", "click SaveButton", "click QuitButton", "click BUTTON_YES" };

        [Fact]
        public void AMapSavedInTheMapEditorIsDraggedOntoAnIslandSlotSavedAndPlayed()
        {
            var host = new Host.GameHost();
            host.Start();
            foreach (string line in new[] { "key Return" }.Concat(WorldTests.SeedLines).Concat(MapEditorLines)) host.Run(line);
            host.Run("click CartographerButton");
            host.Run("click LocalMapsButton");
            // The slots of the world of seed 1234, named by their maps: the spawn island's (locked, the drop changes nothing) and the next two.
            const string spawn = "MAP_NAME_PREFIX_4 MAP_NAME_STEM_9 MAP_NAME_SUFFIX_2", island = "MAP_NAME_PREFIX_8 MAP_NAME_STEM_2 MAP_NAME_SUFFIX_1",
                other = "MAP_NAME_PREFIX_4 MAP_NAME_STEM_5 MAP_NAME_SUFFIX_5";
            host.Run("drag Driftwood Reef " + spawn);
            Assert.Equal(spawn, World.MapList[0].EditorData.Name);
            Assert.DoesNotContain("Message:", host.Run("screen"));
            Assert.Equal("dragged Driftwood Reef onto " + island, host.Run("drag Driftwood Reef " + island));
            Assert.Equal("Driftwood Reef", World.MapList[1].EditorData.Name);
            Assert.Same(World.MapList[1], UnityEngine.Object.FindObjectsOfType<Prinelix.UI.MapEditor.UWorldMapSlot>().Single(s => s.Map.EditorData.Name == "Driftwood Reef").Map);
            // A second copy of it: the game's sorry dialogue, and the slot keeps its island.
            host.Run("drag Driftwood Reef " + other);
            Assert.Contains("Message: CARTOGRAPHER_MENU_DB_SORRY_MAP_EXISTS_DESC", host.Run("screen"));
            Assert.Equal(other, World.MapList[2].EditorData.Name);
            host.Run("click BUTTON_OK");
            host.Run("click ApplyButton");
            string id = Maps.UserMapList.Single().EditorData.Id;
            Assert.True(File.Exists(Path.Combine(FilePath.WORLD_FOLDER, "1", id, "Map.json")));
            host.Run("click CancelButton");

            foreach (string line in new[] { "click PlayButton", "click StartButton" }) host.Run(line);
            for (int i = 0; i < 3 && !host.Run("key Escape").Contains("HomebaseV2"); i++) { }
            Assert.Equal("Driftwood Reef", StrandedWorld.Instance.Zones[1].ZoneName);
            Assert.Equal(id, StrandedWorld.Instance.Zones[1].Id);
        }
    }
}
