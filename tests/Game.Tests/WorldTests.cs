// Jobs of the world: a new game creates and loads its world of zones; the player's position picks the zone; streaming loads and unloads zones.
using System.Collections.Generic;
using System.Reflection;
using Renmelia;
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
            var root = new GameObject("World");
            var world = root.AddComponent<StrandedWorld>();
            var zones = new Zone[StrandedWorld.WORLD_ZONES_SQUARED + 1];
            for (int i = 0; i < zones.Length; i++)
            {
                var z = new GameObject(i < StrandedWorld.WORLD_ZONES_SQUARED ? "Zone " + i : "NmlZone");
                z.transform.SetParent(root.transform, false);
                zones[i] = z.AddComponent<Zone>();
            }
            Set(world, "_zones", zones[..StrandedWorld.WORLD_ZONES_SQUARED]);
            Set(world, "_nmlZone", zones[^1]);
            Set(world, "_zonePrefab", zones[^1]);
            Host.SceneWiring.Wire(world, 0);
            Host.SceneWiring.Wire(root.AddComponent<GameTime>(), 0);
            Host.SceneWiring.Wire(root.AddComponent<GameCalendar>(), 0);
            return world;
        }

        static void Set(object target, string field, object value) =>
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);

        /// <summary>A new single player game: the world is created and saved as the cartographer does, then the scene's
        /// StrandedWorld generates it around the player, who stands at the origin.</summary>
        internal static StrandedWorld NewGameWorld(List<string> log, out Player player)
        {
            PlayerRegistry.Clear();
            Prinelix.Game.Mode = GameMode.Singleplayer;
            Prinelix.Game.State = GameState.NewGame;
            StrandedWorld.SetWorldSeed(1234);
            World.CreateWorld();
            LoadingResult saved = default;
            World.SaveWorld(r => saved = r);
            Assert.True(saved.Succeeded, saved.Message);
            Application.logMessageReceived += (m, st, t) => { if (t == LogType.Error || t == LogType.Exception) log.Add(m + "\n" + st); };
            player = new GameObject("Player").AddComponent<Player>();
            PlayerRegistry.Link(player);
            var world = BuildWorld();
            world.CreateWorld();
            EngineLoop.Step(60);
            return world;
        }

        [Fact]
        public void ANewGameCreatesItsWorldAndLoadsTheStartingZone()
        {
            var log = new List<string>();
            var world = NewGameWorld(log, out _);
            Zone start = world.Zones[0];
            Assert.True(start.Loaded, string.Join("\n", log));
            Assert.True(start.IsStartingIsland);
            Assert.Equal(Zone.BiomeType.ISLAND_SMALL, start.Biome);
            Assert.Equal(World.MapList[7].EditorData.Name, world.Zones[7].ZoneName);
            Assert.False(world.Zones[7].Loaded);
            Assert.Empty(log);
        }

        [Fact]
        public void ThePlayersPositionPicksTheZoneAndStreamsZonesInAndOut()
        {
            var log = new List<string>();
            var world = NewGameWorld(log, out Player player);
            Zone start = world.Zones[0], next = world.Zones[1];
            player.transform.position = next.transform.position + new Vector3(20, 0, 0);
            Assert.Same(next, StrandedWorld.GetZone(player.transform.position));
            EngineLoop.Step(120);
            Assert.True(next.Loaded, string.Join("\n", log));
            Assert.False(start.Loaded);
        }
    }
}
