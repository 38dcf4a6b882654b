// Jobs of crafting: the combinations the carried materials allow, crafting one (its materials used up, the item made),
// and a missing material; the full backpack, which leaves the crafted item to be placed, runs from the start (WorldTests).
using System.Linq;
using Prinelix;
using Prinelix.Crafting;
using Renmelia;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class CraftingTests : GameTest
    {
        readonly Player _player;

        public CraftingTests(Xunit.Abstractions.ITestOutputHelper output) : base(output)
        {
            Host.SceneWiring.Create("Multiplayer", null, typeof(MultiplayerMng));
            _player = PlayerTests.NewPlayer();
        }

        /// <summary>Picks up an object of each of the start's prefabs (paths under Prefabs/StrandedObjects/).</summary>
        void Carry(params string[] paths)
        {
            foreach (var path in paths)
            {
                Assert.True(_player.Holder.Pickup(PlayerTests.Spawn<InteractiveObject>(path), false));
                EngineLoop.Step();
            }
        }

        [Fact]
        public void TheCarriedMaterialsListTheirCombinationAndCraftingItUsesThemUp()
        {
            Carry("Crafting/STICK", "Crafting/ROCK", "Crafting/LASHING");
            var combinations = _player.Crafter.GetCraftingCombinations();
            // The lashing alone also makes the tool belt.
            var axe = Assert.Single(combinations, c => c.Name == "AXE_CRUDE");

            _player.Crafter.Craft(axe, MiniGuid.New());
            EngineLoop.Step(10);
            // The axe goes into the backpack; the stick, the rock and the lashing are gone.
            var made = Assert.Single(_player.Inventory.GetSlotStorage().GetStored());
            Assert.Equal(new CraftingType(AttributeType.Crude, InteractiveType.TOOLS_AXE), made.CraftingType);
            Assert.True(_player.Holder.CurrentObject.IsNullOrDestroyed());
            Assert.DoesNotContain(Object.FindObjectsOfType<InteractiveObject>(), o => o.CraftingType.InteractiveType != InteractiveType.TOOLS_AXE);
            Assert.Equal(1, axe.CraftedCount);
        }

        [Fact]
        public void AMissingMaterialLeavesTheCombinationOut()
        {
            Carry("Crafting/STICK", "Crafting/ROCK");
            // The stick alone makes the foundation; the axe wants the lashing too.
            Assert.DoesNotContain(_player.Crafter.GetCraftingCombinations(), c => c.Name == "AXE_CRUDE");
        }
    }
}
