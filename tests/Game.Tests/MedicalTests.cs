// Jobs of the medical items: the bandage from a starting crate stops the bleeding of the boar's bite, and is refused without it.
using Host;
using Prinelix;
using Xunit;

namespace Game.Tests
{
    public class MedicalTests : GameTest
    {
        [Fact]
        public void TheBandageFromTheStartingCrateStopsTheBleedingOfTheBoarsBiteAndIsRefusedWhenNotBleeding()
        {
            var host = new GameHost();
            // The radial menus toggle open with a press, so that the crate stays open between typed lines.
            Player player = WorldTests.NewGame(host, "click OptionsButton", "click InputButton", "click OPTIONS_INPUT_MENU_BUTTON_TOGGLE_RADIAL_MENUS", "click ApplyButton", "click BackButton");
            // The second crate, west of the raft: its bandage into the backpack, from there into the hands.
            foreach (string line in new[] { "look -30 0", "key W 1.8", "look 30 -4", "key I", "look 10 0", "key Mouse0", "key I", "look 0 10", "key I", "look 10 0", "key Mouse0" })
                host.Run(line);
            var bandage = Assert.IsType<InteractiveObject_MEDICAL>(player.Holder.CurrentObject);
            // Past the crate, north up the slope at the boar, sprinting: it flees, is caught up with, turns and bites.
            // The watch raised, turned twice (the period key) to its page of status effects, lists the bleeding.
            foreach (string line in new[] { "look -30 -6", "key W 0.8", "look 33 0", "key LeftShift+W 8", "key T+Period", "key T+Period" }) host.Run(line);
            Assert.True(player.Statistics.HasStatusEffect(StatusEffect.BLEEDING));
            string screen = host.Run("screen");
            Assert.Contains("HealthBar: 89%", screen);
            Assert.Contains("StatusLabelPrefab(Clone): - PLAYER_STATUS_EFFECT_BLEEDING", screen);

            // Used, it stops the bleeding and gives its 200 health points (the bite's 75 back, and the rest up to the maximum), for a dose.
            host.Run("key Mouse0");
            Assert.False(player.Statistics.HasStatusEffect(StatusEffect.BLEEDING));
            Assert.Equal(1f, player.Statistics.HealthPercent);
            Assert.Equal(1f, bandage.DurabilityPoints);
            host.Run("key T");
            screen = host.Run("screen");
            Assert.Contains("HealthBar: 100%", screen);
            Assert.DoesNotContain("PLAYER_STATUS_EFFECT_BLEEDING", screen);

            // Not bleeding, it is refused: no dose is used.
            host.Run("key Mouse0");
            Assert.Equal(1f, bandage.DurabilityPoints);
            Assert.Same(bandage, player.Holder.CurrentObject);
        }
    }
}
