// Jobs of farming, harvesting and cooking: a seed planted in a plot grows a fruit that is harvested; the axe cuts down a
// plant, which leaves its harvest; food cooks on a fire.
using System.Collections.Generic;
using Prinelix;
using Prinelix.Crafting;
using Renmelia;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class FarmingAndCookingTests : GameTest
    {
        public FarmingAndCookingTests(Xunit.Abstractions.ITestOutputHelper output) : base(output)
        {
        }

        static IEnumerable<InteractiveObject_FOOD> Potatoes() =>
            System.Linq.Enumerable.Where(Object.FindObjectsOfType<InteractiveObject_FOOD>(), f => f.CraftingType.InteractiveType == InteractiveType.FOOD_POTATO);

        [Fact]
        public void TheSeedsPlantedInThePlotGrowAPotatoAboveItThatIsAimedAtAndTakenWithE()
        {
            var host = new Host.GameHost();
            Player player = WorldTests.NewGame(host);
            // A game hour passes in a second of play: a typed line (3 s of play at the least) lets 3 game hours pass.
            GameTime.TIME_SCALE = 3600;
            // A step left of the raft the seeds lie ahead, the plot behind them.
            foreach (string line in new[] { "key A 0.8", "look 0 -12", "key W 0.6", "key E", "key W 0.8", "key E 0.6" }) host.Run(line);
            Assert.Contains("ItemNameLabel: PLANT_TYPE_POTATO -  INTERACTIVE_TYPE_BUILDING_FARMING_PLOT", host.Run("screen"));
            Assert.True(Object.FindObjectOfType<Plot>().Growing);
            // The potato hangs on the plant 2 game hours after planting, above the plot: aimed at, E takes it.
            var potato = Assert.Single(Potatoes());
            host.Run("look 3 8");
            Assert.Contains("ItemNameLabel: INTERACTIVE_TYPE_FOOD_POTATO", host.Run("screen"));
            host.Run("key E");
            Assert.Same(potato, player.Holder.CurrentObject);
            // The harvest restarts the plant's timer: the next potato grows 2 game hours later.
            host.Run("key F1 1");
            Assert.Equal(2, System.Linq.Enumerable.Count(Potatoes()));
        }

        [Fact]
        public void TheCrudeAxeHeldAndSwungAtTheFibrePlantCutsItDownAndItsLashingIsTakenWithE()
        {
            var host = new Host.GameHost();
            // The radial menus toggle open with a press, so that the backpack stays open between typed lines.
            Player player = WorldTests.NewGame(host, "click OptionsButton", "click InputButton", "click OPTIONS_INPUT_MENU_BUTTON_TOGGLE_RADIAL_MENUS", "click ApplyButton", "click BackButton");
            // The axe crafted from the beach's rock, lashing and stick, taken from the backpack into the hands; then round the
            // beach's items (right, ahead) to the plant, looked at level.
            foreach (string line in new[] { "key W", "look 0 -12", "key E", "look 8 0", "key E", "look -20 0", "key E", "key C 0.1", "click Button", "key I", "look 0 -10", "key Mouse0",
                "look 12 12", "look 30 0", "key W 1.8", "look -30 0", "key W 1" }) host.Run(line);
            var plant = Object.FindObjectOfType<InteractiveObject_HARVESTPLANT>();
            Assert.Same(plant, player.GameInput.Raycaster.CurrentObject);
            // Held, the left button swings the axe: its blows fell the plant, which leaves its lashing and gives harvesting experience.
            host.Run("key Mouse0");
            Assert.False(plant.GetComponent<Collider>().enabled);
            Assert.True(player.PlayerSkills.HarvestingDisplayedPercent > 0);
            Assert.Contains("ItemNameLabel: INTERACTIVE_TYPE_CRAFTING_LASHING", host.Run("screen"));
            host.Run("key E");
            Assert.Contains(player.Inventory.GetSlotStorage().GetStored(), o => o.CraftingType.InteractiveType == InteractiveType.CRAFTING_LASHING);
        }

        [Fact]
        public void KindlingHeldOnTheCampfireFromTheStartLightsItWithQuickPressesOfQAndE()
        {
            var host = new Host.GameHost();
            WorldTests.NewGame(host);
            // Round the beach's items (right, ahead, left), the kindling picked up is held on the campfire beside it: a hold of E starts lighting, quick presses of Q and E in turn light it.
            foreach (string line in new[] { "look 30 0", "key W 2", "look -30 0", "key W 1.3", "look -30 0", "key W 0.6", "look 8 0", "key E", "look 8 -6", "key E 0.5" }) host.Run(line);
            Assert.Contains("FireEnergySlider: 0%", host.Run("screen"));
            host.Run("key " + string.Concat(System.Linq.Enumerable.Repeat("Q E ", 20)) + "0.05");
            Assert.True(Object.FindObjectOfType<Construction_CAMPFIRE>().IsBurning);
        }
    }
}
