// Jobs of farming and cooking: a seed planted in a plot grows a fruit that is harvested; food cooks on a fire.
using System.Collections.Generic;
using System.Reflection;
using Prinelix;
using Prinelix.Crafting;
using Prinelix.Serialization;
using Renmelia;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class FarmingAndCookingTests : GameTest
    {
        const uint FruitId = 0x7A7A0001;
        readonly int _timeScale = GameTime.TIME_SCALE;

        public FarmingAndCookingTests(Xunit.Abstractions.ITestOutputHelper output) : base(output)
        {
        }

        public override void Dispose()
        {
            GameTime.TIME_SCALE = _timeScale;
            ((List<PrefabReference>)Prefabs.PrefabReferences).RemoveAll(r => r.Id == FruitId);
            base.Dispose();
        }

        static IEnumerable<InteractiveObject_FOOD> Potatoes() =>
            System.Linq.Enumerable.Where(Object.FindObjectsOfType<InteractiveObject_FOOD>(), f => f.CraftingType.InteractiveType == InteractiveType.FOOD_POTATO);

        [Fact]
        public void ASeedPlantedInAPlotGrowsAFruitThatIsHarvested()
        {
            var player = PlayerTests.NewPlayer();
            Host.SceneWiring.Create("Multiplayer", null, typeof(MultiplayerMng));
            // The farming data of the scene: a potato plant that bears a fruit every 2 game hours.
            var food = PlayerTests.ItemPrefab<InteractiveObject_FOOD>("Potato", InteractiveType.FOOD_POTATO, FruitId, "Prefabs/StrandedObjects/Food/Potato");
            GameObject plantPrefab = EngineLoop.CreatePrefab("PotatoPlant");
            var plant = plantPrefab.AddComponent<Plant>();
            Host.SceneWiring.Wire(plant, 0);
            var stages = new GameObject[4];
            for (int i = 0; i < stages.Length; i++) { stages[i] = new GameObject("Stage" + i); stages[i].transform.SetParent(plantPrefab.transform, false); }
            Set(plant, "_plantStages", stages);
            Host.WorldPrefabs.Plants[PlantType.Potato] = new PlantData { HarvestTime = 2, PlantPrefab = plant, HarvestedPrefab = food };
            Host.Scenes.WorldManagers(null);
            Farming_PLOT plot = null;
            EngineLoop.Build(() =>
            {
                plot = new GameObject("Plot").AddComponent<Farming_PLOT>();
                Set(plot, "_plot", plot.GetComponent<Plot>());
                Host.SceneWiring.Wire(plot, 0);
                Host.SceneWiring.Wire(plot.GetComponent<Plot>(), 0);
            });
            var seed = PlayerTests.Item<InteractiveObject>("Seeds", InteractiveType.FOOD_POTATO);
            Set(seed.gameObject.AddComponent<Plantable>(), "_plantType", PlantType.Potato);
            Assert.True(player.Holder.Pickup(seed, false));
            EngineLoop.Step();

            GameTime.TIME_SCALE = 3600;
            Assert.True(plot.InteractWithObject(player, seed));
            EngineLoop.Step();
            Assert.True(plot.GetComponent<Plot>().Growing);
            Assert.True(seed.IsNullOrDestroyed());
            // A game hour passes in a second of play: the fruit hangs on the plant after 2.
            EngineLoop.Step(60 * 4);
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
        public void RawMeatOnABurningCampfireCooksAndTheCookGainsExperience()
        {
            var player = PlayerTests.NewPlayer();
            var fire = Host.SceneWiring.Create("Campfire", null, typeof(Construction_CAMPFIRE)).GetComponent<Construction_CAMPFIRE>();
            // Raw meat that takes one game hour on the fire.
            InteractiveObject_FOOD meat = null;
            EngineLoop.Build(() =>
            {
                var go = new GameObject("Meat");
                var cooking = go.AddComponent<Cooking>();
                meat = go.AddComponent<InteractiveObject_FOOD>();
                Set(meat, "_cooking", cooking);
                Set(cooking, "_food", meat);
                Set(cooking, "_hasToBeCooked", true);
                Set(cooking, "_cookingHours", 1f);
                Set(cooking, "_originalCookingHours", 1f);
                Set(meat, "_canPickup", true);
                Set(meat, "_canAttach", true);
                Set(meat, "_craftingType", new CraftingType(AttributeType.None, InteractiveType.FOOD_MEAT));
                Host.SceneWiring.Wire(meat, 0);
            });
            EngineLoop.Step();
            Assert.True(player.Holder.Pickup(meat, false));
            EngineLoop.Step();

            GameTime.TIME_SCALE = 3600;
            fire.Ignite(player);
            Assert.True(fire.InteractWithObject(player, meat));
            EngineLoop.Step();
            Assert.Same(meat, fire.Food);
            Assert.True(player.Holder.CurrentObject.IsNullOrDestroyed());
            Assert.False(meat.Cooking.IsCooked);
            float experience = player.PlayerSkills.CookingDisplayedPercent;
            EngineLoop.Step(90);
            Assert.True(meat.Cooking.IsCooked);
            Assert.True(player.PlayerSkills.CookingDisplayedPercent > experience);
        }
    }
}
