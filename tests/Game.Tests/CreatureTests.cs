// Jobs of the creatures: a boar's AI runs at the player, bites it and flees.
using Photon.Bolt;
using Prinelix;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class CreatureTests : GameTest
    {
        readonly Vector3 _gravity = Physics.gravity;

        public override void Dispose()
        {
            Physics.gravity = _gravity;
            base.Dispose();
        }

        [Fact]
        public void ABoarChasesThePlayerBitesItAndFlees()
        {
            var player = PlayerTests.NewPlayer();
            player.transform.position = Vector3.up;
            // An island's flat ground above the sea; the boar walks on it without gravity pulling it into it.
            Physics.gravity = Vector3.zero;
            var ground = new GameObject("Ground") { layer = Layers.TERRAIN };
            ground.transform.position = new Vector3(0, 0.5f, 0);
            ground.AddComponent<BoxCollider>().size = new Vector3(200, 1, 200);
            // The boar's prefab: a moving body that looks for the ground below it.
            GameObject prefab = Host.PlayerPrefabs.Prefab("Boar", typeof(BoltEntity), typeof(Rigidbody), typeof(Boar), typeof(InteractiveObject_BOAR));
            typeof(InteractiveObject).GetField("_nonKinematic", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(prefab.GetComponent<InteractiveObject_BOAR>(), true);
            prefab.GetComponent<Boar>()._groundNormalMask = 1 << Layers.TERRAIN;
            var boar = Object.Instantiate(prefab, new Vector3(10, 1, 0), Quaternion.identity).GetComponent<Boar>();
            EngineLoop.Step(10);

            float health = player.Statistics.HealthPercent;
            boar.ReplicatedChangeState(LandAnimalState.Chase);
            for (int i = 0; i < 600 && !player.Statistics.HasStatusEffect(StatusEffect.BLEEDING); i++) EngineLoop.Step();
            // It ran the 9 m to the player and bit.
            Assert.True((boar.transform.position - player.transform.position).magnitude < 3);
            Assert.True(player.Statistics.HealthPercent < health);
            Assert.True(player.Statistics.HasStatusEffect(StatusEffect.BLEEDING));
            Assert.Equal(LandAnimalState.Flee, boar.CurrentState);
        }
    }
}
