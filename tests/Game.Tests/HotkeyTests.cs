// Job of the hotkeys (HotkeyController with its view on the player's canvas): a long press puts the held object on a
// number key; a short press of that key takes it into the hands again.
using Prinelix;
using Prinelix.Crafting;
using Prinelix.UI;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class HotkeyTests : GameTest
    {
        /// <summary>Key 1 is locked until the first toolbelt is made (toolbelt level 1): a locked key assigns nothing.</summary>
        [Theory]
        [InlineData(0, false)]
        [InlineData(1, true)]
        public void ALongPressAssignsTheHeldObjectAndAShortPressTakesItBack(int toolbelt, bool assigned)
        {
            var player = HudTests.NewPlayer();
            var rock = PlayerTests.Spawn<InteractiveObject>("Crafting/ROCK");
            var stick = PlayerTests.Spawn<InteractiveObject>("Crafting/STICK");
            Assert.True(player.Holder.Pickup(rock, false));
            Assert.True(player.Holder.Pickup(stick, false));
            EngineLoop.Step();
            Assert.Same(rock, player.Holder.CurrentObject);

            Prinelix.Events.EventManager.RaiseEvent(new QuickAccessSlotUnlockedEvent(player.Id, toolbelt));
            Input.Hold(KeyCode.Alpha1);
            EngineLoop.Step(90);
            Input.Release(KeyCode.Alpha1);
            EngineLoop.Step(10);

            player.Holder.ReplicatedSelect(stick);
            EngineLoop.Step(10);
            Assert.Same(stick, player.Holder.CurrentObject);

            Input.Press(KeyCode.Alpha1);
            EngineLoop.Step(10);
            Assert.Same(assigned ? rock : stick, player.Holder.CurrentObject);
        }
    }
}

