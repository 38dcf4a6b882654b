// Jobs of the vehicles: a new game's players wake at the life raft, which floats on the sea and moves under its paddle.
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
            // Put there when the world loaded, it floats off with the wind (2.5 m/s) while the load ends.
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
        public void ARaftRowedWithItsPaddleMovesForward()
        {
            var player = PlayerTests.NewPlayer();
            var raft = PlayerTests.Spawn<InteractiveObject_LIFERAFT>(WorldPrefabs.Raft);
            raft.transform.position = new Vector3(20, 0, 0);
            // A calm sea: no current carries the raft, it settles where it was put.
            raft.Buoyancy.EnableWind(false);
            EngineLoop.Step(240);
            Assert.True(raft.Buoyancy.Floating);
            Vector3 start = raft.transform.position;

            var paddle = PlayerTests.Spawn<Interactive_PADDLE>(WorldPrefabs.Paddle);
            Assert.True(player.Holder.Pickup(paddle, false));
            EngineLoop.Step();
            player.Movement.grounded = true;
            Assert.True(raft.InteractWithObject(player, paddle));
            Assert.Same(player, raft.VehicleMovement.Operator);
            for (int i = 0; i < 180; i++) { Input.Press(KeyCode.W); EngineLoop.Step(); }
            // Held forward, the strokes push it metres ahead.
            Assert.True(Vector3.Dot(raft.transform.position - start, raft.transform.forward) > 2);
        }
    }
}
