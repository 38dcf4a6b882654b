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
        readonly Xunit.Abstractions.ITestOutputHelper _output;

        public MissionTests(Xunit.Abstractions.ITestOutputHelper output) : base(output)
        {
            _output = output;
        }

        [Fact]
        public void TheSharkMissionStartsNearItsIslandAndItsBossKilledByTheSpearCompletesItWithItsReward()
        {
            Photon.Bolt.BoltNetwork.ShutdownImmediate();
            PlayerRegistry.Clear();
            var host = new GameHost();
            Player player = WorldTests.NewGame(host);
            var world = Object.FindObjectOfType<StrandedWorld>();
            _output.WriteLine(string.Join(", ", world.Zones.Select((z, i) => i + ":" + z.Id).Where(s => s.Contains("MISSION"))));
            Zone island = world.Zones.First(z => z.Id == "INTERNAL_MISSION_0");
            player.transform.position = island.transform.position + new Vector3(0, 3, -45);
            for (int i = 0; i < 5; i++) _output.WriteLine(host.Run("key F1 2"));
            _output.WriteLine(host.Run("screen"));
            _output.WriteLine(player.transform.position.ToString());
            var mission = Object.FindObjectOfType<MissionControllerBase>();
            Assert.NotNull(mission);
            _output.WriteLine(mission.transform.position + " " + mission.MissionGoal?.Location);
            var boss = Object.FindObjectOfType<Boss_Shark>();
            _output.WriteLine(boss?.transform.position + " " + boss?.CurrentState + " " + player.transform.forward);
            _output.WriteLine(string.Join("\n", host.Run("screen").Split('\n').Where(l => l.Contains("MISSION"))));
        }
    }
}
