// Jobs of the vehicles: a new game's players wake at the life raft on the beach, which, shoved into the sea, floats and moves under its
// paddle.
using Host;
using Prinelix;
using Prinelix.Crafting;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class VehicleTests : GameTest
    {
        public VehicleTests(Xunit.Abstractions.ITestOutputHelper output) : base(output)
        {
        }

        [Fact]
        public void ANewGameFromTheStartPutsTheRaftAtTheRaftPositionWithThePaddleOnItsHook()
        {
            // A fresh program has no game session or players (an earlier test's may be left).
            Photon.Bolt.BoltNetwork.ShutdownImmediate();
            PlayerRegistry.Clear();
            WorldTests.NewGame(new GameHost());

            var raft = Assert.Single(Object.FindObjectsOfType<InteractiveObject_LIFERAFT>());
            // Put there when the world loaded, it lies on the beach.
            Assert.True((raft.transform.position - SceneCallbacks.RaftPosition).magnitude < 25, raft.transform.position.ToString());
            var paddle = Assert.Single(Object.FindObjectsOfType<Interactive_PADDLE>());
            Assert.Same(paddle, raft.PaddleHook.Attached1);
            Assert.True((paddle.transform.position - raft.transform.position).magnitude < 2);
            // The starting crates (at the raft an unlocked reward, off here) lie on the beach beside the raft, on its ground.
            var crates = Object.FindObjectsOfType<Interactive_STORAGE>();
            Assert.Equal(2, crates.Length);
            Assert.All(crates, c => Assert.True((c.transform.position - SceneCallbacks.RaftPosition).magnitude < 10 && c.transform.position.y > 0, c.transform.position.ToString()));
        }

        [Fact]
        public void ThePaddleTakenFromItsHookTheRaftShovedIntoTheSeaAndGotOnIsRowedOutFromTheStart()
        {
            var host = new GameHost();
            Player player = WorldTests.NewGame(host);
            // The paddle on the deck's side, to the right; E takes it.
            foreach (string line in new[] { "look 30 0", "look 0 -21", "key E" }) host.Run(line);
            var raft = Assert.Single(Object.FindObjectsOfType<InteractiveObject_LIFERAFT>());
            Assert.IsType<Interactive_PADDLE>(player.Holder.CurrentObject);
            Assert.Contains("ITEM_INTERACTION_DESCRIPTION_OPERATE", raft.GetInteractionDescription(player.Id, player.Holder.CurrentObject));
            // The raft grabbed (the secondary button), shoved into the sea (the primary), followed (W) and got on with the paddle (E held).
            host.Run("key Mouse1+Mouse0+W+E 1");
            Assert.Same(player, raft.VehicleMovement.Operator);
            Assert.True(raft.Buoyancy.Floating);
            Vector3 start = raft.transform.position;
            // W strokes the paddle (the vehicle's map): the raft goes metres ahead, the player with it.
            host.Run("key W 2");
            Assert.True(Vector3.Dot(raft.transform.position - start, raft.transform.forward) > 2, raft.transform.position.ToString());
            Assert.True((player.transform.position - raft.transform.position).magnitude < 1);
        }
    }
}
