// Jobs of the creatures: the start's boar runs at the player, bites it and flees; speared to death it leaves its ragdoll; the spear
// from the raft's storage, thrown at it from the start, kills it.
using Host;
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

        /// <summary>The start's boar 10 m from the origin on an island's flat ground.</summary>
        internal static Boar NewBoar()
        {
            // An island's flat ground above the sea; the boar walks on it without gravity pulling it into it.
            Physics.gravity = Vector3.zero;
            var ground = new GameObject("Ground") { layer = Layers.TERRAIN };
            ground.transform.position = new Vector3(0, 0.5f, 0);
            ground.AddComponent<BoxCollider>().size = new Vector3(200, 1, 200);
            var boar = PlayerTests.Spawn<InteractiveObject_BOAR>(WorldPrefabs.Boar).GetComponent<Boar>();
            boar.transform.position = new Vector3(10, 1.4f, 0);
            EngineLoop.Step(10);
            return boar;
        }

        [Fact]
        public void ABoarChasesThePlayerBitesItAndFlees()
        {
            var player = PlayerTests.NewPlayer();
            player.transform.position = Vector3.up;
            var boar = NewBoar();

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
        public void TheSpearFromTheRaftsStorageThrownAtTheBoarKillsItAndRaisesTheHuntingLevel()
        {
            var host = new GameHost();
            // The radial menus toggle open with a press, so that the storage stays open between typed lines.
            Player player = WorldTests.NewGame(host, "click OptionsButton", "click InputButton", "click OPTIONS_INPUT_MENU_BUTTON_TOGGLE_RADIAL_MENUS", "click ApplyButton", "click BackButton");
            // The raft's storage behind, its spear into the backpack, from there into the hands; west past the island's items, toward the
            // boar up the slope, aimed above it, and thrown: the secondary button held (the aim), then the primary.
            foreach (string line in new[] { "look 0 -14", "key I", "look 10 -10", "key Mouse0", "key I", "look 0 14", "key I", "look 10 0",
                "key Mouse0", "look -30 0", "key W 3", "look 33.4 2.4", "key W 7.4", "look -0.9 1" })
                host.Run(line);
            Assert.IsType<ConstructionObject_SPEAR>(player.Holder.CurrentObject);
            host.Run("key Mouse1+Mouse0 1");
            Assert.Empty(Object.FindObjectsOfType<Boar>());
            Assert.IsType<ConstructionObject_SPEAR>(Assert.Single(Object.FindObjectsOfType<InteractiveObject_RAGDOLL>()).GetComponentInChildren<ConstructionObject_SPEAR>());
            // A boar's kill is worth a hunting level: its notification shows.
            Assert.Contains("MessageLabel: PLAYER_SKILL_HUNTING", host.Run("screen"));
        }

        [Fact]
        public void ABoarSpearedToDeathLeavesItsRagdollAndGivesHuntingExperience()
        {
            var player = PlayerTests.NewPlayer();
            var boar = NewBoar();
            var spear = PlayerTests.Spawn<ConstructionObject_SPEAR>(WorldPrefabs.Spear);
            Assert.True(player.Holder.Pickup(spear, false));
            EngineLoop.Step();
            float hunting = player.PlayerSkills.HuntingDisplayedPercent;

            // Each blow of the held spear on the boar: three kill it.
            var body = boar.GetComponent<InteractiveObject_BOAR>();
            Vector3 at = boar.transform.position;
            for (int blow = 0; blow < 3; blow++) spear.UseOnObject(body);
            EngineLoop.Step(10);
            Assert.Equal(LandAnimalState.Dying, boar.CurrentState);
            var dead = Assert.Single(Object.FindObjectsOfType<InteractiveObject_RAGDOLL>());
            Assert.True((dead.transform.position - at).magnitude < 0.1f);
            Assert.True(body.IsNullOrDestroyed());
            Assert.True(player.PlayerSkills.HuntingDisplayedPercent > hunting);
        }
    }
}
