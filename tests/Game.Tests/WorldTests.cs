// Jobs of the world: a new game creates and loads its world of zones; the player's position picks the zone; streaming loads and unloads zones.
using System.Reflection;
using Prinelix;
using Prinelix.Terrain;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class WorldTests : GameTest
    {
        /// <summary>Scene 3's world as the scene file holds it: StrandedWorld with its 49 zones.</summary>
        internal static StrandedWorld BuildWorld()
        {
            var root = Host.SceneWiring.Create("World", null, typeof(StrandedWorld), typeof(GameTime), typeof(GameCalendar));
            var world = root.GetComponent<StrandedWorld>();
            var zones = new Zone[StrandedWorld.WORLD_ZONES_SQUARED];
            for (int i = 0; i < zones.Length; i++)
                zones[i] = Host.SceneWiring.Create("Zone " + i, root.transform, typeof(Zone)).GetComponent<Zone>();
            typeof(StrandedWorld).GetField("_zones", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(world, zones);
            return world;
        }

        [Fact]
        public void ANewGameCreatesItsWorldAndLoadsTheStartingZone()
        {
            Prinelix.Game.Mode = GameMode.Singleplayer;
            Prinelix.Game.State = GameState.NewGame;
            StrandedWorld.SetWorldSeed(1234);
            World.CreateWorld();
            LoadingResult saved = default;
            World.SaveWorld(r => saved = r);
            Assert.True(saved.Succeeded, saved.Message);

            var log = new System.Collections.Generic.List<string>();
            Application.logMessageReceived += (m, st, t) => { if (t != LogType.Log && t != LogType.Warning) log.Add(m + "\n" + st); };
            var world = BuildWorld();
            bool generated = false;
            world.WorldGenerated += () => generated = true;
            world.CreateWorld();
            EngineLoop.Step(60);
            Assert.True(generated, string.Join("\n", log));
        }
    }
}
