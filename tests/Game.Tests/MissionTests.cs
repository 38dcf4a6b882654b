// Jobs of the missions: the world's mission islands are its default maps, and a boss mission runs from its start to its reward.
using System.Linq;
using Host;
using Prinelix;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class MissionTests : GameTest
    {
        public MissionTests(Xunit.Abstractions.ITestOutputHelper output) : base(output)
        {
        }

        [Fact]
        public void TheSharkMissionStartsNearItsIslandFailsWhenLeftAndItsBossKilledByTheSpearCompletesItWithItsRewardKeptAfterContinue()
        {
            Photon.Bolt.BoltNetwork.ShutdownImmediate();
            PlayerRegistry.Clear();
            var host = new GameHost();
            // The spear from the raft's storage into the hands (the radial menus toggled), as for the boar.
            Player player = WorldTests.NewGame(host, "click OptionsButton", "click InputButton", "click OPTIONS_INPUT_MENU_BUTTON_TOGGLE_RADIAL_MENUS", "click ApplyButton", "click BackButton");
            foreach (string line in new[] { "look 0 -14", "key I", "look 10 -10", "key Mouse0", "key I", "look 0 14", "key I", "look 10 0", "key Mouse0" })
                host.Run(line);
            Assert.IsType<ConstructionObject_SPEAR>(player.Holder.CurrentObject);
            // The mission tiles hold the default maps; the shark's island (INTERNAL_MISSION_0) is flown to in fly mode, 1 km
            // north-north-west, and the player dropped onto its southern shore, facing north (where the spawn island's beach faced).
            var world = Object.FindObjectOfType<StrandedWorld>();
            Assert.Equal(4, world.Zones.Count(z => z.Id.StartsWith("INTERNAL_MISSION_")));
            Vector3 island = world.Zones.Single(z => z.Id == "INTERNAL_MISSION_0").transform.position;
            foreach (string line in new[] { "dev.god", "look -7.36 0", "key W+LeftShift 13.5", "dev.god", "look 7.36 0" })
                host.Run(line);
            Assert.True((player.transform.position - (island + new Vector3(0, 3, -45))).magnitude < 5);
            Assert.Contains("MissionNameLabel: MISSIONS_MISSION_MEGALODON_NAME", host.Run("screen"));
            var boss = Assert.Single(Object.FindObjectsOfType<Boss_Shark>());
            var goal = boss.GetComponent<InteractiveObject_GOAL>();

            // Past the fail distance (80 m from the mission), on the island's northern shore, it fails: its name goes. Back, it starts again.
            player.transform.position = island + new Vector3(0, 3, 45);
            host.Run("key F1 2");
            Assert.DoesNotContain("MissionNameLabel", host.Run("screen"));
            player.transform.position = island + new Vector3(0, 3, -45);
            host.Run("key F1 2");
            Assert.Contains("MissionNameLabel: MISSIONS_MISSION_MEGALODON_NAME", host.Run("screen"));

            // The shark waits 30 m out to sea, behind the player: turned to it and thrown, the spear sticks in it and it dies.
            host.Run("look 60 0");
            host.Run("key Mouse1+Mouse0 1");
            Assert.Equal(Piscus_Creature.PiscusBehaviour.Die, boss.CurrentState);
            Assert.Same(goal, Object.FindObjectOfType<ConstructionObject_SPEAR>().GetComponentInParent<InteractiveObject_GOAL>());
            // Gone, it completes the mission: the completed screen with its reward, which is in the backpack.
            host.Run("key F1 6");
            string shown = host.Run("screen");
            Assert.Contains("RewardLabel: INTERACTIVE_TYPE_FOOD_MEAT", shown);
            Assert.Contains(player.Holder.Storage.GetStored(), o => o.CraftingType.InteractiveType == InteractiveType.FOOD_MEAT);
            host.Run("key Return");
            Assert.DoesNotContain("RewardLabel", host.Run("screen"));

            // Saved and continued, the mission stays completed: it does not start again.
            foreach (string line in new[] { "dev.save", "key Escape", "click QuitGamePauseButton", "click BUTTON_YES", "click PlayButton", "click ContinueGameButton", "key F1 2" })
                host.Run(line);
            Assert.DoesNotContain("MissionNameLabel", host.Run("screen"));
            Assert.True((PlayerRegistry.LocalPlayer.transform.position - (island + new Vector3(0, 3, -45))).magnitude < 5);
        }
    }
}
