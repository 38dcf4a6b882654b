// The end game from the start: the aircraft on its island repaired at its stations, flown and crashed.
using System.Linq;
using Host;
using Prinelix;
using Prinelix.Intro;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class AircraftTests : GameTest
    {
        readonly Xunit.Abstractions.ITestOutputHelper _output;

        public AircraftTests(Xunit.Abstractions.ITestOutputHelper output) : base(output)
        {
            _output = output;
        }

        [Fact]
        public void TheAircraftIsRepairedAtItsStationsAndFlown()
        {
            Photon.Bolt.BoltNetwork.ShutdownImmediate();
            PlayerRegistry.Clear();
            var host = new GameHost();
            Player player = WorldTests.NewGame(host, "click OptionsButton", "click TutorialButton", "click ApplyButton", "click BackButton");
            var world = Object.FindObjectOfType<StrandedWorld>();
            Vector3 island = world.Zones.Single(z => z.Id == "INTERNAL_MISSION_3").transform.position;
            _output.WriteLine($"player {player.transform.position} fwd {player.transform.forward} island {island}");
            foreach (string line in new[] { "key W", "look 23 -10", "key E", "look -23 10", "dev.god", "look 13.64 0", "key W+LeftShift 31", "dev.god", "look -13.64 0" }) _output.WriteLine(line + ": " + host.Run(line));
            var objectives = Object.FindObjectOfType<AircraftObjectives>();
            foreach (string line in new[] { "look -20 0", "key E 0.6", "look 6.67 -11", "key E", "look 6.67 11", "key E 0.6", "key H", "look 6.67 -11", "key E", "look 6.67 11", "key E 0.6",
                "look 6.67 -11", "key E", "look 6.67 11", "key E 0.6", "key F1 5", "look -20 0", "key E 0.6", "click AIRCRAFT_DB_BUTTON_YES", "key F1 20" })
            {
                _output.WriteLine(line + ": " + host.Run(line) + $" holds {player.Holder.CurrentObject} looks {player.User.Controller.Raycaster.CurrentObject} done {string.Join(",", SceneWiring.Get<ObjectiveBase[]>(objectives, "_objectives").Select(o => o.IsCompleted))}");
                _output.WriteLine(string.Join(" ", host.Run("screen").Split('\n').Where(l => l.Contains("AIRCRAFT") || l.Contains("Check") || l.Contains("Title") || l.Contains("Button"))));
            }
        }
    }
}
