// Jobs of the vehicles: a life raft floats on the sea and moves under its paddle.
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

        // A life raft floating at rest on a calm sea; extra parts (a sail...) are added to its prefab by setUp.
        static InteractiveObject_LIFERAFT NewRaft(System.Action<GameObject> setUp = null)
        {
            // The life raft's prefab: a floating body of 2 x 0.5 x 3 m, paddled with a full stroke for 1.4 s.
            GameObject prefab = EngineLoop.CreatePrefab("Liferaft");
            prefab.AddComponent<BoxCollider>().size = new Vector3(2, 0.5f, 3);
            prefab.AddComponent<Rigidbody>().mass = 100;
            var buoyancy = prefab.AddComponent<Buoyancy>();
            var liferaft = prefab.AddComponent<InteractiveObject_LIFERAFT>();
            var paddling = prefab.GetComponent<PaddleVehicleMovement>();
            var anchor = EngineLoop.CreatePrefab("SeaAnchor").AddComponent<Interactive_SEA_ANCHOR>();
            anchor.transform.SetParent(prefab.transform, false);
            var hook = EngineLoop.CreatePrefab("PaddleHook").AddComponent<Constructing_HOOK>();
            hook.transform.SetParent(prefab.transform, false);
            Host.SceneWiring.Set(anchor, "_raft", liferaft);
            Host.SceneWiring.Set(liferaft, "_vehicleMovement", paddling);
            Host.SceneWiring.Set(liferaft, "_buoyancy", buoyancy);
            Host.SceneWiring.Set(liferaft, "_raftStorage", prefab.AddComponent<Interactive_RAFT_STORAGE>());
            Host.SceneWiring.Set(liferaft, "_seaAnchor", anchor);
            Host.SceneWiring.Set(liferaft, "_paddleHook", hook);
            Host.SceneWiring.Set(buoyancy, "_rigidbody", prefab.GetComponent<Rigidbody>());
            Host.SceneWiring.Set(liferaft, "_rigidbody", prefab.GetComponent<Rigidbody>());
            Host.SceneWiring.Set(liferaft, "_colliders", new Collider[] { prefab.GetComponent<BoxCollider>() });
            Host.SceneWiring.Set(buoyancy, "_collider", prefab.GetComponent<BoxCollider>());
            typeof(InteractiveObject).GetField("_nonKinematic", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(liferaft, true);
            Host.SceneWiring.Set(paddling, "raft", buoyancy);
            Host.SceneWiring.Set(paddling, "_liferaft", liferaft);
            Host.SceneWiring.Set(paddling, "_powerCurve", AnimationCurve.Constant(0, 1, 1));
            Host.SceneWiring.Set(paddling, "_engineForce", 200f);
            setUp?.Invoke(prefab);
            foreach (Component c in prefab.GetComponentsInChildren<Component>()) Host.SceneWiring.Wire(c, 0);
            var raft = Object.Instantiate(prefab, new Vector3(20, 0, 0), Quaternion.identity).GetComponent<InteractiveObject_LIFERAFT>();
            // A calm sea: no current carries the raft, it settles where it was put.
            raft.Buoyancy.EnableWind(false);
            EngineLoop.Step(240);
            Assert.True(raft.Buoyancy.Floating);
            return raft;
        }

        [Fact]
        public void ARaftRowedWithItsPaddleMovesForward()
        {
            var player = PlayerTests.NewPlayer();
            var raft = NewRaft();
            Vector3 start = raft.transform.position;

            var paddle = PlayerTests.Item<Interactive_PADDLE>("Paddle", InteractiveType.TOOLS_PADDLE);
            Assert.True(player.Holder.Pickup(paddle, false));
            EngineLoop.Step();
            player.Movement.grounded = true;
            Assert.True(raft.InteractWithObject(player, paddle));
            Assert.Same(player, raft.VehicleMovement.Operator);
            for (int i = 0; i < 180; i++) { Input.Press(KeyCode.W); EngineLoop.Step(); }
            // Held forward, the strokes push it metres ahead.
            Assert.True(Vector3.Dot(raft.transform.position - start, raft.transform.forward) > 2);
        }

        [Fact]
        public void ARaisedSailDrivesTheRaftDownwindUntilLowered()
        {
            var player = PlayerTests.NewPlayer();
            var raft = NewRaft(prefab =>
            {
                var mast = EngineLoop.CreatePrefab("Sail");
                mast.transform.SetParent(prefab.transform, false);
                Host.SceneWiring.Set(mast.AddComponent<Constructing_SAIL>(), "_vehicleMovement", mast.AddComponent<SailVehicleMovement>());
            });
            var sail = raft.GetComponentInChildren<Constructing_SAIL>();
            // What placing the sail on a raft structure does: its movement drives the raft's body.
            sail.VehicleMovement.Rigidbody = raft.GetComponent<Rigidbody>();
            Vector3 start = raft.transform.position;

            Assert.True(sail.Interact(player));
            Assert.Same(player, sail.VehicleMovement.Operator);
            EngineLoop.Step(180);
            // The 9 km/h wind fills the sail: the raft runs ahead along the sail's heading.
            float sailed = Vector3.Dot(raft.transform.position - start, sail.transform.forward);
            Assert.True(sailed > 2, "sailed " + sailed);

            Assert.True(sail.Interact(player));
            Assert.Null(sail.VehicleMovement.Operator);
        }
    }
}
