// Job of fishing: a rod loaded with a bobber is cast, a fish bites at the bobber, is reeled in and lands in the inventory.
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
        const uint FishId = 0x7A7A0011;

        public FishingTests(Xunit.Abstractions.ITestOutputHelper output) : base(output)
        {
        }

        public override void Dispose()
        {
            ((List<PrefabReference>)Prefabs.PrefabReferences).RemoveAll(r => r.Id == FishId);
            base.Dispose();
        }

        [Fact]
        public void ACastBobberHooksAFishThatIsReeledInToTheInventory()
        {
            var player = PlayerTests.NewPlayer();
            Host.SceneWiring.Create("Multiplayer", null, typeof(MultiplayerMng));
            // The fish item the catch makes.
            var fishItem = PlayerTests.ItemPrefab<Interactive_FISH>("Fish", InteractiveType.ANIMALS_FISH, FishId, "Prefabs/StrandedObjects/Animals/Fish");

            // The player stands still on the shore, out of the water; the bobber lands on a flat surface 1 m below.
            var ground = new GameObject("Ground") { layer = Layers.TERRAIN };
            ground.transform.position = new Vector3(0, -1.5f, 0);
            ground.AddComponent<BoxCollider>().size = new Vector3(200, 1, 200);
            player.Movement.enabled = false;
            player.Movement.InWater = false;
            var rod = PlayerTests.Item<Interacting_FISHINGROD>("FishingRod", InteractiveType.TOOLS_FISHINGROD);
            // The bobber's prefab: a light body, slowed by the water.
            GameObject bobberPrefab = EngineLoop.CreatePrefab("Bobber");
            bobberPrefab.AddComponent<SphereCollider>().radius = 0.05f;
            var bobberBody = bobberPrefab.AddComponent<Rigidbody>();
            bobberBody.mass = 0.1f;
            bobberBody.drag = 2;
            var bobberItem = bobberPrefab.AddComponent<Interacting_FISHING_BOBBER>();
            Set(bobberItem, "_rigidbody", bobberPrefab.GetComponent<Rigidbody>());
            Set(bobberItem, "_colliders", new Collider[] { bobberPrefab.GetComponent<SphereCollider>() });
            Set(bobberItem, "_nonKinematic", true);
            Set(bobberItem, "_canPickup", true);
            Set(bobberItem, "_craftingType", new CraftingType(AttributeType.None, InteractiveType.TOOLS_BOBBER));
            Host.SceneWiring.Wire(bobberItem, 0);
            var bobber = Object.Instantiate(bobberItem);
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

            // A fish swims under it: after 5 s without a catch it bites.
            GameObject fishPrefab = EngineLoop.CreatePrefab("SingleFish");
            var fishRenderer = fishPrefab.AddComponent<SingleFishRenderer>();
            Host.SceneWiring.Wire(fishRenderer, 0);
            var fish = fishPrefab.AddComponent<SingleFish>();
            Set(fish, "_fishRenderer", fishRenderer);
            Set(fish, "_fishingData", new FishingData { FishPrefab = fishItem });
            var template = new RenderableWithLods();
            Set(template, "_lods", new[] { new Renderable() });
            Set(fish, "_fishTemplate", template);
            Object.Instantiate(fishPrefab, bobber.transform.position, Quaternion.identity);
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
