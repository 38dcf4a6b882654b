// scratch
using System;
using System.Linq;
using System.Reflection;
using Prinelix;
using Prinelix.UI;
using Prinelix.AccountServices;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Xunit.Abstractions;

namespace Game.Tests
{
    public class OnlineTests : GameTest
    {
        readonly ITestOutputHelper _out;
        readonly System.Collections.Generic.List<string> _errors = new System.Collections.Generic.List<string>();
        public OnlineTests(ITestOutputHelper o) { _out = o; Application.logMessageReceived += (m, t, ty) => { if (ty == LogType.Exception || ty == LogType.Error) _errors.Add(m + "\n" + t); }; }

        [Fact]
        public void Scratch2()
        {
            Prinelix.Game.Mode = GameMode.SinglePlayer;
            Prinelix.Game.State = GameState.Survival;
            Host.SceneWiring.Create("Managers", null, typeof(Prinelix.Events.EventManager));
            Host.SceneWiring.Create("World", null, typeof(StrandedWorld), typeof(GameTime), typeof(GameCalendar), typeof(Atmosphere));
            Host.SceneWiring.Create("Tutorial", null, typeof(Tutorial));
            var go = Host.SceneWiring.Create("Player", null, typeof(Player));
            var player = go.GetComponent<Player>();
            _out.WriteLine("ach " + (player.Achievements != null) + " crafter " + (player.Crafter != null) + " stats " + (player.Statistics!=null));
            player.Id = 0;
            player.Achievements.SetPlayer(player);
            EngineLoop.Step();
            Prinelix.Events.EventManager.RaiseEvent(new Prinelix.Obfuscated.Users.AddStatsEvent(0, new Prinelix.Obfuscated.Users.Stats { FishFished = 1 }));
            EngineLoop.Step();
            _out.WriteLine("fish " + GAccountService.Get().LocalUser.UserStats.SessionStats.FishFished);
            var arr = player.Achievements.Save().GetField("achieved"); for (int i = 0; i < arr.Children.Count; i++) if (arr.Children[i].GetValue<bool>()) _out.WriteLine("achieved " + (EAchievement)i); _out.WriteLine("cheat " + AchievementTools.IsCheating(player.transform.position) + " enabled " + player.Achievements.enabled);
            foreach (var e in _errors) _out.WriteLine("ERR " + e);
        }

        [Fact]
        public void Scratch()
        {
            var host = new Host.GameHost();
            host.Start();
            _out.WriteLine(host.Run("key Return"));
            _out.WriteLine(SceneManager.GetActiveScene().name);
            foreach (var b in UnityEngine.Object.FindObjectsOfType<UnityEngine.UI.Button>().Where(b => b.isActiveAndEnabled)) _out.WriteLine("button " + b.name);
            foreach (var e in _errors) _out.WriteLine("ERR " + e);
        }
    }
}
