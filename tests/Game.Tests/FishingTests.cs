// Job of fishing: the rod and bobber from the raft's storage are cast from the beach, a fish of the world's fish spawner bites
// at the bobber, is reeled in and lands in the backpack.
using Prinelix;
using Prinelix.Crafting;
using Xunit;

namespace Game.Tests
{
    public class FishingTests : GameTest
    {
        public FishingTests(Xunit.Abstractions.ITestOutputHelper output) : base(output)
        {
        }

        [Fact]
        public void TheRodFromTheRaftsStorageCastFromTheStartHooksAFishThatIsReeledInToTheBackpack()
        {
            var host = new Host.GameHost();
            Player player = WorldTests.NewGame(host, "click OptionsButton", "click InputButton", "click OPTIONS_INPUT_MENU_BUTTON_TOGGLE_RADIAL_MENUS", "click ApplyButton", "click BackButton");
            // The storage at the raft's bow: its bobber, then its rod into the backpack; the rod from the backpack into the hands.
            foreach (string line in new[] { "look 0 -14", "key I", "look 10 0", "key Mouse0", "look 0 10", "key Mouse0", "key I", "look 0 14", "key I", "look 10 -10", "key Mouse0" })
                host.Run(line);
            var rod = Assert.IsType<Interacting_FISHINGROD>(player.Holder.CurrentObject);
            // Facing the sea, the right button held and the left pressed cast; a fish bites within seconds; the left button held
            // reels it in.
            foreach (string line in new[] { "look 30 0", "key Mouse1+Mouse0 0.2", "", "", "" }) host.Run(line);
            Assert.True(rod.HasFish);
            host.Run("key Mouse0 5");
            Assert.Contains("MessageLabel: FISHING_ROD_NTF_CAUGHT_FISH_DESC", host.Run("screen"));
            Assert.NotNull(player.Holder.Storage.Get<Interactive_FISH>());
        }
    }
}
