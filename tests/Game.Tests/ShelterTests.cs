// Jobs of the shelters: a world puts shelters on islands other than the spawn island, and a zone that holds one generates
// it, with the crate that its loot container spawner puts in front of it, when the zone loads.
using System.Collections.Generic;
using Prinelix;
using Prinelix.Crafting;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace Game.Tests
{
    public class ShelterTests : GameTest
    {
        public ShelterTests(ITestOutputHelper output) : base(output) { }

        public override void Dispose()
        {
            PlayerRegistry.Clear();   // the players linked here are gone with the engine
            base.Dispose();
        }

        [Fact]
        public void FlownToTheNearestShelterIslandThePlayerFindsItsZoneLoadedWithTheShelterAndItsCrateAndNoException()
        {
            var exceptions = new List<string>();
            var host = new Host.GameHost();
            Application.logMessageReceived += (m, st, t) => { if (t == LogType.Exception) exceptions.Add(m + "\n" + st); };
            Player player = WorldTests.NewGame(host);
            // On the world of seed 1234 the nearest shelter is type 7, on zone 25, 2 km north-west: flown to in fly mode
            // (dev.god, W with Shift held), dropped onto its beach (dev.god again) and walked to the crate in front of it.
            foreach (string line in new[] { "dev.god", "look -18.09 0", "key W+LeftShift 27.6", "dev.god", "key F1 2", "look -0.8 0", "key W 1" }) host.Run(line);
            Assert.Contains("ItemNameLabel: INTERACTIVE_TYPE_CONTAINER", host.Run("screen"));
            Zone zone = StrandedWorld.Instance.Zones[25];
            Assert.True(zone.Loaded && zone.HasShelter && zone.ShelterType == 7);
            LootContainerSpawner shelter = Assert.Single(zone.SaveContainer.GetComponentsInChildren<LootContainerSpawner>());
            Assert.Equal("SHELTER08(Clone)", shelter.name);
            var crate = Assert.IsType<Interactive_STORAGE>(player.GameInput.Raycaster.CurrentObject);
            Assert.Same(zone.SaveContainer, crate.transform.parent);
            Assert.True(Vector3.Distance(crate.transform.position, shelter.transform.position) < 3f);
            Assert.Empty(exceptions);
        }
    }
}
