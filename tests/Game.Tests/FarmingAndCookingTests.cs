// Jobs of farming and cooking: a seed planted in a plot grows a fruit that is harvested; food cooks on a fire.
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
        public void TheSeedsPickedUpAndPlantedInThePlotWithAHeldEGrowAFruitThatIsHarvested()
        {
            var host = new Host.GameHost();
            Player player = WorldTests.NewGame(host);
            // A game hour passes in a second of play.
            GameTime.TIME_SCALE = 3600;
            // A step left of the raft the seeds lie ahead, the plot behind them.
            foreach (string line in new[] { "key A 0.8", "look 0 -12", "key W 0.6", "key E", "key W 0.8", "key E 0.6" }) host.Run(line);
            Assert.Contains("ItemNameLabel: PLANT_TYPE_POTATO -  INTERACTIVE_TYPE_BUILDING_FARMING_PLOT", host.Run("screen"));
            Assert.True(Object.FindObjectOfType<Plot>().Growing);
            Assert.True(player.Holder.CurrentObject.IsNullOrDestroyed());
            // The fruit hangs on the plant after 2 game hours.
            EngineLoop.Step(60 * 2);
            var potato = Assert.Single(Potatoes());
            Assert.True(player.Holder.Pickup(potato, false));
            EngineLoop.Step();
            Assert.Same(potato, player.Holder.CurrentObject);
            // The harvest restarts the plant's timer: the next fruit grows 2 game hours later.
            EngineLoop.Step(60);
            Assert.Single(Potatoes());
            EngineLoop.Step(60 * 2);
            Assert.Equal(2, System.Linq.Enumerable.Count(Potatoes()));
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
