// Jobs of the player: statistics over time, status effects, skills, death and the game-over screen, the watch (held T shows its bars; a drunk coconut fills the thirst bar).
using System;
using System.Reflection;
using Photon.Bolt;
using Prinelix;
using Prinelix.Crafting;
using Prinelix.Events;
using Prinelix.Serialization;
using Prinelix.UI;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class PlayerTests : GameTest
    {
        public PlayerTests(Xunit.Abstractions.ITestOutputHelper output) : base(output)
        {
        }

        /// <summary>A single-player game's world with its player, made as PlayerRegistry.CreateLocalPlayers makes it.</summary>
        internal static Player NewPlayer()
        {
            Prinelix.Game.Mode = GameMode.Singleplayer;
            Prinelix.Game.State = GameState.NewGame;
            // The game's data files and prefabs, as the start registers them; the prefab list read from them.
            Host.Scenes.RegisterData();
            Prefabs.LoadPrefabs();
            Host.SceneWiring.Create("Managers", null, typeof(EventManager), typeof(Fader));
            Host.SceneWiring.Create("Localization", null, typeof(Prinelix.Language.SceneLocalization));
            Host.SceneWiring.Create("UserInterface", null, typeof(PersistentUserInterfaceProvider));
            Host.SceneWiring.Create("Ocean", null, typeof(Ceto.Ocean));
            Host.SceneWiring.Create("World", null, typeof(StrandedWorld), typeof(GameTime), typeof(GameCalendar));
            // No players or game over are left from an earlier run.
            PlayerRegistry.Clear();
            typeof(PlayerRegistry).GetField("_postGameOverTime", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, -10f);
            BoltLauncher.StartSinglePlayer();
            EngineLoop.Step();
            PlayerRegistry.CreateLocalPlayers();
            EngineLoop.Step();
            return (Player)PlayerRegistry.LocalPlayer;
        }

        static float Field(Statistics s, string name) => (float)typeof(Statistics).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(s);
        static void SetField(object o, string name, object value)
        {
            for (Type t = o.GetType(); t != null; t = t.BaseType)
                if (t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly) is FieldInfo f) { f.SetValue(o, value); return; }
            throw new MissingFieldException(name);
        }

        /// <summary>An object in the world made from the start's prefab at that path under Prefabs/StrandedObjects/.</summary>
        internal static T Spawn<T>(string path) where T : SaveablePrefab
        {
            var made = (T)UnityEngine.Object.Instantiate(Resources.Load<SaveablePrefab>("Prefabs/StrandedObjects/" + path));
            EngineLoop.Step();
            return made;
        }

        /// <summary>An object of the world that can be picked up, of that crafting type.</summary>
        /// <summary>A pickupable item prefab in the game's prefab registry under its numeric id, as the prefab list holds it.</summary>
        internal static T ItemPrefab<T>(string name, InteractiveType type, uint id, string path) where T : InteractiveObject
        {
            var item = EngineLoop.CreatePrefab(name).AddComponent<T>();
            Host.SceneWiring.Wire(item, 0);
            Set(item, "_canPickup", true);
            Set(item, "_craftingType", new CraftingType(AttributeType.None, type));
            item.PrefabId = id;
            Prefabs.PrefabReferences.Add(new PrefabReference { Id = id, Path = path, Prefab = item });
            return item;
        }

        internal static T Item<T>(string name, InteractiveType type) where T : InteractiveObject
        {
            GameObject go = null;
            EngineLoop.Build(() =>
            {
                go = new GameObject(name);
                var item = go.AddComponent<T>();
                SetField(item, "_canPickup", true);
                typeof(BaseObject).GetField("_craftingType", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(item, new CraftingType(AttributeType.None, type));
                Host.SceneWiring.Wire(item, 0);
            });
            EngineLoop.Step();
            return go.GetComponent<T>();
        }

        [Fact]
        public void HungerAndThirstFallAsGameTimePasses()
        {
            var stats = NewPlayer().Statistics;
            GameTime.TIME_SCALE = 3600;
            float calories = Field(stats, "_calories"), fluids = Field(stats, "_fluids");
            EngineLoop.Step(600);
            Assert.True(Field(stats, "_calories") < calories);
            Assert.True(Field(stats, "_fluids") < fluids);
        }

        [Fact]
        public void HeldTShowsTheWatchsBarsAndTheDrinkableCoconutPickedUpAndDrunkFillsItsThirstBar()
        {
            var host = new Host.GameHost();
            Player player = WorldTests.NewGame(host);
            host.Run("key T");
            Assert.Contains("HealthBar: 100%", host.Run("screen"));
            Assert.DoesNotContain("ThirstBar: 100%", host.Run("screen"));
            foreach (string line in new[] { "look 17 -11", "key E", "key Mouse0", "key T" }) host.Run(line);
            Assert.Contains("ThirstBar: 100%", host.Run("screen"));
            // The watch put away, the player walks again.
            Vector3 at = player.transform.position;
            host.Run("key W");
            Assert.NotEqual(at, player.transform.position);
        }

        [Fact]
        public void AStatusEffectHurtsUntilItsDurationEnds()
        {
            var stats = NewPlayer().Statistics;
            GameTime.Instance.MilitaryTime_NoEvents = 8;
            Assert.True(stats.ApplyStatusEffect(StatusEffect.BLEEDING));
            float health = Field(stats, "_health");
            EngineLoop.Step(60);
            Assert.True(Field(stats, "_health") < health);
            GameTime.Instance.MilitaryTime_NoEvents = 15;
            EngineLoop.Step();
            Assert.False(stats.HasStatusEffect(StatusEffect.BLEEDING));
        }

        [Fact]
        public void ExperienceRaisesASkillLevelAtItsThreshold()
        {
            var skills = NewPlayer().PlayerSkills;
            int raised = 0;
            skills.SkillLevelIncreased += (s, e) => raised++;
            skills.ReplicatedAddCraftsmanship(60);
            Assert.Equal(0, skills.CraftsmanshipLevel);
            skills.ReplicatedAddCraftsmanship(60);
            Assert.Equal(1, skills.CraftsmanshipLevel);
            Assert.Equal(1, raised);
        }

        [Fact]
        public void DeathEndsTheGameWithTheGameOverScreen()
        {
            var player = NewPlayer();
            var view = Host.Scenes.GameOver(null);
            EngineLoop.Step(60);
            GameOverEvent over = null;
            EventManager.AddListener<GameOverEvent>(e => over = e);
            player.Statistics.ApplyStatusEffect(StatusEffect.POISON);
            player.Statistics.ApplyDamage(1000f);
            EngineLoop.Step(10);
            Assert.True(player.Statistics.KnockedOut);
            Assert.NotNull(over);
            EngineLoop.Step(60 * 8);
            Assert.True(view.Visible);
            Assert.NotEqual("", view.CauseOfDeathLabel.Text);
        }

        [Fact]
        public void ANewGamesPlayerWearsTheWatchFromItsBundle()
        {
            var host = new Host.GameHost();
            Player player = WorldTests.NewGame(host);
            // The watch's controller got the 2D watch (its bars on the screen) and the 3D screen, which sits at the wrist.
            Assert.IsType<TMPBeepiWatchViewAdapter>(Host.SceneWiring.Get<WatchViewAdapterBase>(player.Watch, "_2dView"));
            Assert.Contains("HealthBar: ", host.Run("screen"));
            Assert.Same(player.Character.WatchPosition, Host.SceneWiring.Get<WatchScreenViewAdapter>(player.Watch, "_3dView").transform.parent);
        }
    }
}
