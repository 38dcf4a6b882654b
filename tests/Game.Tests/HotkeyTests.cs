// Job of the hotkeys (HotkeyController with its view on the player's canvas): the crafted tool belt opens key 1; a long
// press puts the held object on it; a short press takes it into the hands again; the level is saved with the game.
using Prinelix;
using Xunit;

namespace Game.Tests
{
    public class HotkeyTests : GameTest
    {
        const string Key1 = "HotkeyElementPrefab(Clone)/NumberLabel: 1\n";

        [Fact]
        public void TheCraftedToolBeltOpensKey1WhereALongPressPutsTheHeldRockAndAShortPressTakesItBack()
        {
            var host = new Host.GameHost();
            Player player = WorldTests.NewGame(host);
            // The rock in the hands, the lashing in the backpack.
            foreach (string line in new[] { "key W", "look 0 -12", "key E", "look 8 0", "key E", "key C 0.1", "click SubcategoryButtonPrefab(Clone)" }) host.Run(line);
            Assert.Contains(Key1 + "HotkeyElementPrefab(Clone)/LockedIcon: image", host.Run("screen"));
            host.Run("click Button");
            string screen = host.Run("screen");
            Assert.Contains(Key1 + "HotkeyElementPrefab(Clone)/NumberLabel: 2", screen);
            Assert.Contains("MessageLabel: HOTKEYS_NTF_NEW_SLOTS_UNLOCKED_DESC", screen);
            var rock = player.Holder.CurrentObject;
            Assert.Equal(InteractiveType.CRAFTING_ROCK, rock.CraftingType.InteractiveType);

            host.Run("key Alpha1 1.5");
            Assert.Contains(Key1 + "Icon: image", host.Run("screen"));
            // The rock into the backpack, the stick into the hands.
            foreach (string line in new[] { "key H", "look -20 0", "key E" }) host.Run(line);
            Assert.Equal(InteractiveType.CRAFTING_STICK, player.Holder.CurrentObject.CraftingType.InteractiveType);
            host.Run("key Alpha1");
            Assert.Same(rock, player.Holder.CurrentObject);

            foreach (string line in new[] { "dev.save", "key Escape", "click QuitGamePauseButton", "click BUTTON_YES", "click PlayButton", "click ContinueGameButton" })
                host.Run(line);
            Assert.Contains(Key1 + "Icon: image\nHotkeyElementPrefab(Clone)/NumberLabel: 2\nHotkeyElementPrefab(Clone)/LockedIcon: image", host.Run("screen"));
            Assert.True(((Player)PlayerRegistry.LocalPlayer).Crafter.CraftingCombinations.GetCombination("TOOL_BELT_POUCH_1").Unlocked);
        }
    }
}
