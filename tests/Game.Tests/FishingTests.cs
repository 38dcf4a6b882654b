// Job of fishing: the start's rod loaded with its bobber is cast, a fish of the world's fish spawner bites at the bobber, is
// reeled in and lands in the inventory.
using System.Collections.Generic;
using System.Reflection;
using Prinelix;
using Prinelix.Crafting;
using Prinelix.Serialization;
using Renmelia;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class FishingTests : GameTest
    {
        public FishingTests(Xunit.Abstractions.ITestOutputHelper output) : base(output)
        {
        }

        [Fact]
        public void ACastBobberHooksAFishThatIsReeledInToTheInventory()
        {
            var player = PlayerTests.NewPlayer();
            Host.SceneWiring.Create("Multiplayer", null, typeof(MultiplayerMng));
            // The player stands still on the shore, out of the water; the bobber lands on a flat surface 1 m below.
            var ground = new GameObject("Ground") { layer = Layers.TERRAIN };
            ground.transform.position = new Vector3(0, -1.5f, 0);
            ground.AddComponent<BoxCollider>().size = new Vector3(200, 1, 200);
            player.Movement.enabled = false;
            player.Movement.InWater = false;
            var rod = PlayerTests.Spawn<Interacting_FISHINGROD>(Host.WorldPrefabs.FishingRod);
            var bobber = PlayerTests.Spawn<Interacting_FISHING_BOBBER>(Host.WorldPrefabs.Bobber);
            EngineLoop.Step();
            Assert.True(player.Holder.Storage.Push(bobber));
            Assert.True(player.Holder.Pickup(rod, false));
            EngineLoop.Step();
            rod.Reload(null);
            Assert.True(rod.Reloaded);
            rod.UseSecondary();
            Assert.Same(bobber, rod.ActiveBobber);
            // The bobber flies out and comes to rest far from the player.
            EngineLoop.Step(120);
            Assert.False(rod.Casting);
            Assert.True((bobber.transform.position - player.transform.position).magnitude > 5);

            // A fish of the world's fish spawner swims under it: after 5 s without a catch it bites.
            var scene = Host.SceneWiring.Create("SceneCallbacks", null, typeof(SceneCallbacks));
            Host.WorldPrefabs.Place(scene);
            var spawner = (FishSpawner)Object.FindObjectOfType<PlayerDetailSpawnerManager>().Fish_Spawner;
            Object.Instantiate(spawner.CellObjectsSettings[0].Prefab, bobber.transform.position, Quaternion.identity);
            bool bit = false;
            rod.FishCaught += () => bit = true;
            for (int i = 0; i < 600 && !bit; i++) EngineLoop.Step();
            Assert.True(bit);
            Assert.True(rod.HasFish);

            // Reeled in (Rewired action 7, the left mouse button) while the fish rests, line given while it pulls:
            // it comes to the player and the caught fish goes into the inventory.
            for (int i = 0; i < 1800 && rod.ActiveBobber != null; i++)
            {
                if (!rod.FishPulling) Input.Press(KeyCode.Mouse0);
                EngineLoop.Step();
            }
            Assert.Null(rod.ActiveBobber);
            Assert.NotNull(player.Holder.Storage.Get<Interactive_FISH>());
        }
    }
}
