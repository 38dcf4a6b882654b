// Jobs of the creatures: a boar's AI runs at the player, bites it and flees.
using Photon.Bolt;
using Prinelix;
using Prinelix.Serialization;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class CreatureTests : GameTest
    {
        const uint RagdollId = 0x7A7A0002;
        readonly Vector3 _gravity = Physics.gravity;

        public override void Dispose()
        {
            Physics.gravity = _gravity;
            ((System.Collections.Generic.List<PrefabReference>)Prefabs.PrefabReferences).RemoveAll(r => r.Id == RagdollId);
            base.Dispose();
        }

        /// <summary>A boar 10 m from the origin on an island's flat ground; its prefab's ragdoll is given.</summary>
        internal Boar NewBoar(InteractiveObject ragdoll)
        {
            // An island's flat ground above the sea; the boar walks on it without gravity pulling it into it.
            Physics.gravity = Vector3.zero;
            var ground = new GameObject("Ground") { layer = Layers.TERRAIN };
            ground.transform.position = new Vector3(0, 0.5f, 0);
            ground.AddComponent<BoxCollider>().size = new Vector3(200, 1, 200);
            // The boar's prefab: a moving body that looks for the ground below it.
            GameObject prefab = Host.PlayerPrefabs.Prefab("Boar", typeof(BoltEntity), typeof(Rigidbody), typeof(Boar), typeof(InteractiveObject_BOAR));
            typeof(InteractiveObject).GetField("_nonKinematic", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(prefab.GetComponent<InteractiveObject_BOAR>(), true);
            typeof(InteractiveObject_BOAR).GetField("_ragdoll", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(prefab.GetComponent<InteractiveObject_BOAR>(), ragdoll);
            prefab.GetComponent<Boar>()._groundNormalMask = 1 << Layers.TERRAIN;
            var boar = Object.Instantiate(prefab, new Vector3(10, 1, 0), Quaternion.identity).GetComponent<Boar>();
            EngineLoop.Step(10);
            return boar;
        }

        [Fact]
        public void ABoarChasesThePlayerBitesItAndFlees()
        {
            var player = PlayerTests.NewPlayer();
            player.transform.position = Vector3.up;
            var boar = NewBoar(null);

            float health = player.Statistics.HealthPercent;
            boar.ReplicatedChangeState(LandAnimalState.Chase);
            for (int i = 0; i < 600 && !player.Statistics.HasStatusEffect(StatusEffect.BLEEDING); i++) EngineLoop.Step();
            // It ran the 9 m to the player and bit.
            Assert.True((boar.transform.position - player.transform.position).magnitude < 3);
            Assert.True(player.Statistics.HealthPercent < health);
            Assert.True(player.Statistics.HasStatusEffect(StatusEffect.BLEEDING));
            Assert.Equal(LandAnimalState.Flee, boar.CurrentState);
        }
            [Fact]
        public void AKilledBoarLeavesItsRagdollAndGivesHuntingExperience()
        {
            var player = PlayerTests.NewPlayer();
            // The ragdoll prefab as the game's prefab registry holds it, by its numeric id.
            GameObject ragdoll = Host.PlayerPrefabs.Prefab("Boar_Ragdoll", typeof(InteractiveObject_RAGDOLL));
            ragdoll.GetComponent<InteractiveObject_RAGDOLL>().PrefabId = RagdollId;
            Prefabs.PrefabReferences.Add(new PrefabReference { Id = RagdollId, Path = "Prefabs/StrandedObjects/Animals/Boar_Ragdoll", Prefab = ragdoll.GetComponent<InteractiveObject_RAGDOLL>() });
            var boar = NewBoar(ragdoll.GetComponent<InteractiveObject_RAGDOLL>());
            var spear = PlayerTests.Item<InteractiveObject>("Spear", InteractiveType.TOOLS_SPEAR);
            Assert.True(player.Holder.Pickup(spear, false));
            EngineLoop.Step();
            float hunting = player.PlayerSkills.HuntingDisplayedPercent;

            var body = boar.GetComponent<InteractiveObject_BOAR>();
            Vector3 at = boar.transform.position;
            body.Damage(body.HealthPoints + 1, spear);
            EngineLoop.Step(10);
            Assert.Equal(LandAnimalState.Dying, boar.CurrentState);
            var dead = Assert.Single(Object.FindObjectsOfType<InteractiveObject_RAGDOLL>());
            Assert.True((dead.transform.position - at).magnitude < 0.1f);
            Assert.True(body.IsNullOrDestroyed());
            Assert.True(player.PlayerSkills.HuntingDisplayedPercent > hunting);
        }
    }
}
