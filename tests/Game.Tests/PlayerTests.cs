// Jobs of the player: statistics over time, food and drink, status effects, inventory, skills, death.
using System;
using System.Collections.Generic;
using Photon.Bolt;
using Prinelix;
using Prinelix.UI;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace Game.Tests
{
    public class PlayerTests : GameTest
    {
        readonly ITestOutputHelper _out;
        public PlayerTests(ITestOutputHelper o) { _out = o; }

        [Fact]
        public void Experiment()
        {
            var errors = new List<string>();
            Application.logMessageReceived += (c, s, t) => { if (t != LogType.Log && t != LogType.Warning) errors.Add(c + "\n" + s); };
            Prinelix.Game.Mode = GameMode.Singleplayer;
            Prinelix.Game.State = GameState.NewGame;
            Host.SceneWiring.Create("UserInterface", null, typeof(PersistentUserInterfaceProvider));
            WorldTests.BuildWorld();
            BoltLauncher.StartSinglePlayer();
            Host.PlayerPrefabs.Register();
            EngineLoop.Step();
            PlayerRegistry.CreateLocalPlayers();
            EngineLoop.Step(60);
            foreach (var e in errors) { var l = e.Split('\n'); _out.WriteLine(l[0] + " @ " + (l.Length > 1 ? l[1].Trim() : "")); }
            Assert.Empty(errors);
        }
    }
}
