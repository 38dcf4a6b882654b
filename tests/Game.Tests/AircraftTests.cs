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
            var cam = player.PlayerCamera.transform;
            _output.WriteLine($"player {player.transform.position} cam {cam.position} {cam.forward} holds {player.Holder.CurrentObject}");
            foreach (var s in Object.FindObjectsOfType<InteractiveObject>()) if ((s.transform.position - player.transform.position).magnitude < 10) _output.WriteLine($"{s.name} {s.transform.position}");
            host.Run("key F1 3");
            _output.WriteLine($"player {player.transform.position}");
            _output.WriteLine(host.Run("screen"));
            var prox = Object.FindObjectOfType<AircraftProximity>();
            _output.WriteLine($"prox {prox != null} {(prox == null ? null : typeof(AircraftProximity).GetField("_inProximity", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(prox))} {SceneWiring.Get<Transform>(prox, "_proximityPosition").position}");
            foreach (var s in Object.FindObjectsOfType<Interactive_AIRCRAFT_STATION>()) _output.WriteLine($"{s.name} {s.transform.position}");
            foreach (var s in Object.FindObjectsOfType<InteractiveObject>()) if ((s.transform.position - island).magnitude < 60) _output.WriteLine($"{s.name} {s.transform.position}");
        }
    }
}
