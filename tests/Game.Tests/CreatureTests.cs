// Jobs of the creatures: a boar's AI runs at the player, bites it and flees, and dies when its health is gone.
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
        public void ABoarChasesThePlayerBitesItFleesAndDiesOfItsWounds()
        {
            var errs = new System.Collections.Generic.List<string>();
            Application.logMessageReceived += (c, st, t) => { if (t == LogType.Exception) errs.Add(c + " @ " + st.Split('\n')[0]); };
            var player = PlayerTests.NewPlayer();
            player.transform.position = Vector3.zero;
            // Flat ground: the stand-in's rigidbodies do not land on colliders, so the boar walks without falling.
            Physics.gravity = Vector3.zero;
            GameObject prefab = Host.PlayerPrefabs.Prefab("Boar", typeof(BoltEntity), typeof(Rigidbody), typeof(Boar), typeof(InteractiveObject_BOAR));
            var boar = Object.Instantiate(prefab, new Vector3(10, 0, 0), Quaternion.identity).GetComponent<Boar>();
            EngineLoop.Step(10);

            float health = player.Statistics.HealthPercent;
            boar.ReplicatedChangeState(LandAnimalState.Chase);
            for (int i = 0; i < 600 && !player.Statistics.HasStatusEffect(StatusEffect.BLEEDING); i++) EngineLoop.Step();
            Assert.True(player.Statistics.HealthPercent < health, boar.transform.position + " " + boar.CurrentState + " " + boar.GetComponent<Rigidbody>().velocity + " " + boar.enabled + string.Join("\n", errs));
            Assert.True(player.Statistics.HasStatusEffect(StatusEffect.BLEEDING));
            Assert.Equal(LandAnimalState.Flee, boar.CurrentState);

            bool killed = false;
            boar.Killed += () => killed = true;
            var body = boar.GetComponent<InteractiveObject_BOAR>();
            body.Damage(body.HealthPoints + 1, null);
            EngineLoop.Step(10);
            Assert.True(killed);
            Assert.Equal(LandAnimalState.Dying, boar.CurrentState);
        }
    }
}
