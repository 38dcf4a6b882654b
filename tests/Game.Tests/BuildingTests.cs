// Jobs of building: a shelter's pieces crafted, placed and joined into one structure; a bed crafted, placed, slept in and saved at.
using System.Linq;
using Prinelix;
using Prinelix.Crafting;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class BuildingTests : GameTest
    {
        public BuildingTests(Xunit.Abstractions.ITestOutputHelper output) : base(output)
        {
        }

        [Fact]
        public void TheCraftedFoundationIsPlacedOnTheBeachAndTheCraftedWallSnapsToItsConnectorIntoTheSameStructure()
        {
            var host = new Host.GameHost();
            Player player = WorldTests.NewGame(host);
            // The lashing and the stick picked up; the building category's foundation crafted and placed ahead.
            foreach (string line in new[] { "key W", "look 0 -12", "look 8 0", "key E", "look -20 0", "key E", "look 12 12", "key C 0.1", "click NextCategoryButton" })
                host.Run(line);
            Assert.Contains("NameLabel: INTERACTIVE_TYPE_BUILDING_FOUNDATION", host.Run("screen"));
            host.Run("click Button");
            Assert.True(player.Crafter.IsPlacing);
            host.Run("key Mouse0");
            var foundation = Object.FindObjectOfType<Construction_FOUNDATION>();
            Assert.Equal(new[] { foundation }, foundation.Structure.Constructions);
            // The wall (the walls' subcategory), aimed at open ground beside the foundation, is refused; aimed at its connector, built.
            foreach (string line in new[] { "key C 0.1", "click NextCategoryButton", "click SubcategoryButtonPrefab(Clone)", "click Button", "look -20 0", "key Mouse0" })
                host.Run(line);
            Assert.Contains("MessageLabel: CONSTRUCTING_NTF_CANT_BUILD_TOO_CLOSE_DESC", host.Run("screen"));
            Assert.True(player.Crafter.IsPlacing);
            host.Run("look 20 0");
            host.Run("key Mouse0");
            var wall = Object.FindObjectOfType<Construction_PANEL>();
            Assert.Same(foundation.Structure, wall.Structure);
            Assert.Same(foundation.MyConnectors[0], wall.SnappedConnector);
            Assert.Contains("ItemNameLabel: INTERACTIVE_TYPE_BUILDING_WALL", host.Run("screen"));
            host.Run("look 0 -3");
            Assert.Contains("ItemNameLabel: INTERACTIVE_TYPE_BUILDING_FOUNDATION", host.Run("screen"));

            foreach (string line in new[] { "dev.save", "key Escape", "click QuitGamePauseButton", "click BUTTON_YES", "click PlayButton", "click ContinueGameButton" })
                host.Run(line);
            var structure = Assert.Single(Object.FindObjectsOfType<Construction_STRUCTURE>());
            Assert.Equal(new[] { typeof(Construction_FOUNDATION), typeof(Construction_PANEL) }, structure.Constructions.Select(c => c.GetType()).OrderBy(t => t.Name));
            Assert.Contains("ItemNameLabel: INTERACTIVE_TYPE_BUILDING_WALL", host.Run("screen"));
        }

        [Fact]
        public void TheCraftedShelterBedPlacedOnTheBeachOpensItsDialogueOnAHeldEWhoseButtonsCancelSleepAndSave()
        {
            var host = new Host.GameHost();
            WorldTests.NewGame(host);
            // The lashing picked up; the crafting category's bed crafted, placed ahead and looked at a step closer.
            foreach (string line in new[] { "key W", "look 0 -12", "look 8 0", "key E", "look -8 12", "key C 0.1", "click PreviousCategoryButton" })
                host.Run(line);
            Assert.Contains("NameLabel: INTERACTIVE_TYPE_CRAFTING_BED_SHELTER", host.Run("screen"));
            foreach (string line in new[] { "click Button", "key Mouse0", "key W 0.6", "look 0 -8", "key E 0.6" }) host.Run(line);
            string screen = host.Run("screen");
            Assert.Contains("ItemNameLabel: INTERACTIVE_TYPE_CRAFTING_BED_SHELTER", screen);
            foreach (string button in new[] { "BED_DB_BUTTON_SLEEP", "BED_DB_BUTTON_SAVE", "BED_DB_BUTTON_CANCEL" })
                Assert.Contains("DialogueButtonPrefab(Clone)/Label: " + button, screen);
            host.Run("click BED_DB_BUTTON_CANCEL");
            Assert.DoesNotContain("BED_DB_SLEEP_TITLE", host.Run("screen"));
            Assert.Equal(1f, Time.timeScale);
            // Slept from before midnight to the morning, under a shelter bed: the sun's exposure (the watch's sleep bar) is gone.
            foreach (string line in new[] { "key E 0.6", "click BED_DB_BUTTON_SLEEP", "key F1 10", "key T" }) host.Run(line);
            screen = host.Run("screen");
            Assert.Contains("SleepBar: 100%", screen);
            Assert.Contains("DaysLabel: 1 DAYS SURVIVED", screen);
            float woke = GameTime.Instance.MilitaryTime;
            Assert.InRange(woke, 4f, 7.1f);
            foreach (string line in new[] { "key E 0.6", "click BED_DB_BUTTON_SAVE" }) host.Run(line);
            Assert.Contains("MessageLabel: BED_NTF_SAVED_DESC", host.Run("screen"));

            foreach (string line in new[] { "key Escape", "click QuitGamePauseButton", "click BUTTON_YES", "click PlayButton", "click ContinueGameButton" })
                host.Run(line);
            Assert.Single(Object.FindObjectsOfType<ConstructionObject_BED>());
            Assert.InRange(GameTime.Instance.MilitaryTime, woke, woke + 0.2f);
        }

        [Fact]
        public void TheBedAtTheWatersEdgeAnsweredOnAHeldEFromTheRaftAtSeaCantSaveFromAVehicleAndOpensNoDialogue()
        {
            var host = new Host.GameHost();
            Player player = WorldTests.NewGame(host);
            // The paddle and the lashing taken, the bed placed at the water's edge, the raft shoved off and rowed; the current carries it
            // back along the shore, bringing the bed into the operator's look 2.4 s after it, before the view turns back ahead at 3 s.
            foreach (string line in new[] { "look 30 0", "look 0 -21", "key E", "look -21 10.5", "key E", "look 51 10.5", "key C 0.1",
                "click PreviousCategoryButton", "click Button", "key Mouse0", "look -20 -21", "key Mouse1+Mouse0+W+E 1", "key W 2", "key F1 1",
                "look -30 -0.8; key F1 2.5; key E 0.6" })
                host.Run(line);
            string screen = host.Run("screen");
            Assert.Contains("MessageLabel: BED_NTF_CANT_SAVE_VEHICLE_DESC", screen);
            Assert.DoesNotContain("BED_DB_SLEEP_TITLE", screen);
            Assert.Equal(1f, Time.timeScale);
            Assert.True(player.Movement.CheckVehicle());
        }
    }
}
