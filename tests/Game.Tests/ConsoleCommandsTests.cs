// Jobs of the developer console's commands (Prinelix.Developer): each answers through the game's own objects,
// and their argument parsing and error answers.
using System;
using System.Collections.Generic;
using System.IO;
using Prinelix;
using Prinelix.Developer;
using Prinelix.Developer.UI;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class ConsoleCommandsTests : GameTest
    {
        /// <summary>
        /// HOME and XDG_CONFIG_HOME are saved when the test is built because the log dump tests
        /// change these process-wide variables; Dispose puts them back before the base clean-up.
        /// </summary>
        readonly DeveloperConsole _console;
        readonly string _home = Environment.GetEnvironmentVariable("HOME");
        readonly string _xdgConfig = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");

        public ConsoleCommandsTests()
        {
            // The registry is cleared so that no player is registered unless a test adds one;
            // DevGodAndDevInvincibleAnswerWithNoPlayers relies on this.
            Prinelix.Game.State = GameState.MainMenu;
            PlayerRegistry.Clear();
            _console = Host.SceneWiring.Create("Managers", null, typeof(DeveloperConsole)).GetComponent<DeveloperConsole>();
        }

        public override void Dispose()
        {
            Environment.SetEnvironmentVariable("HOME", _home);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", _xdgConfig);
            base.Dispose();
        }

        /// <summary>The console's answer to a line, without the echo of the line and the rich text tags.</summary>
        string Run(string line)
        {
            var answers = new List<string>();
            // The handler is removed right after Execute, so log lines from other calls never
            // reach this answer.
            DeveloperConsole.LoggingEventHandler h = log => answers.Add(Host.GameHost.Plain(log.Message));
            _console.Log += h;
            _console.Execute(line);
            _console.Log -= h;
            string answer = string.Join("\n", answers);
            // The first line is the echo and is dropped. For example, an echo line followed by
            // "Success." leaves "Success."; an answer with only the echo and no newline leaves "".
            int echo = answer.IndexOf('\n');
            return echo < 0 ? "" : answer.Substring(echo + 1);
        }

        /// <summary>Builds objects as a scene load does: their fields are set before they wake.</summary>
        static T Build<T>(string name, params Type[] more) where T : Component
        {
            GameObject go = null;
            var types = new List<Type> { typeof(T) };
            types.AddRange(more);
            // The build wraps the creation and is followed by one step, so the components have
            // woken before the console command runs.
            EngineLoop.Build(() => go = Host.SceneWiring.Create(name, null, types.ToArray()));
            EngineLoop.Step();
            return go.GetComponent<T>();
        }

        [Fact]
        public void SystemAnswersWithTheMachineAndItsGraphicsDevice()
        {
            string answer = Run("system");
            Assert.Contains("Operating System:", answer);
            Assert.Contains("Processor Count: " + SystemInfo.processorCount, answer);
            Assert.Contains("Device:       " + SystemInfo.graphicsDeviceName, answer);
        }

        [Fact]
        public void OptionsListPrintsTheCurrentGraphicsSettings()
        {
            Assert.Contains("Invalid parameter. Use list.", Run("options"));
            string answer = Run("options list");
            Assert.Contains("Graphics Settings:", answer);
            Assert.Contains("Field Of View:          [" + Options.GraphicsSettings.FieldOfView + "]", answer);
        }

        [Fact]
        public void FpsTurnsTheCounterOnAndOff()
        {
            var counter = Build<FPSCounter>("FPS");
            Assert.False(counter.enabled);
            // The counter starts off and is turned on by the command.
            Assert.Equal("Success.", Run("fps true"));
            Assert.True(counter.enabled);
            EngineLoop.Step(40);
            // After 40 steps the counter's private text field reads 60.00 FPS.
            Assert.Contains("60.00 FPS", ((UnityEngine.UI.Text)typeof(FPSCounter).GetField("_text",
                System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(counter)).text);
            // The argument is accepted with extra spaces and in capitals, while the command name
            // is matched by case: "FPS true" is unrecognized.
            Assert.Equal("Success.", Run("fps  FALSE "));
            Assert.False(counter.enabled);
        }

        /// <summary>
        /// "fps true" and "dev.time 12" fail here because this test builds no FPS counter or
        /// Atmosphere. "dev.log.view" with no argument answers only its echo. "dev.timescale"
        /// refuses both 0 and 1.5 with the same message.
        /// </summary>
        [Theory]
        [InlineData("fps maybe", "Invalid parameter. Use true or false.")]
        [InlineData("fps", "Invalid parameter. Use true or false.")]
        [InlineData("fps true", "Failed. No FPS counter component found.")]
        [InlineData("dev.time 12", "Failed. No Atmosphere component found.")]
        [InlineData("dev.log.view", "")]
        [InlineData("dev.timescale", "Invalid parameter. Enter a number greater than 0.")]
        [InlineData("dev.timescale 0", "Invalid parameter. Enter a number greater than 0.")]
        [InlineData("dev.timescale 1.5", "Invalid parameter. Enter a number greater than 0.")]
        [InlineData("dev.capturemode yes", "Invalid parameter. Use true or false.")]
        [InlineData("help nosuch", "Failed. Help not found for nosuch")]
        [InlineData("FPS true", "Unrecognized command: FPS")]
        public void ABadArgumentOrAMissingPartTakesItsErrorAnswer(string line, string answer)
        {
            Assert.Equal(answer, Run(line));
        }

        [Fact]
        public void HelpOnACommandShowsItsParameters()
        {
            // The answer is compared whole, square-bracket markers included.
            Assert.Equal("fps [bool [i]state[/i]] show frames per second counter", Run("help fps"));
        }

        [Fact]
        public void DevTimeSetsTheClockOfTheWorld()
        {
            // The clock is built as a scene would hold it: an Atmosphere with GameTime and
            // GameCalendar on the same object.
            Build<Atmosphere>("World", typeof(GameTime), typeof(GameCalendar));
            Assert.Equal("Success.", Run("dev.time 18.5"));
            Assert.Equal(18.5f, GameTime.Instance.MilitaryTime, 2);
            // Both 0 and 24 are accepted; 24.5 and a word are refused.
            Assert.Equal("Success.", Run("dev.time 0"));
            Assert.Equal("Success.", Run("dev.time 24"));
            Assert.Contains("Invalid parameter. Enter a number between 0 and 24", Run("dev.time 24.5"));
            Assert.Contains("Invalid parameter. Enter a number between 0 and 24", Run("dev.time noon"));
        }

        [Fact]
        public void DevTimescaleChangesTheDayLengthOnlyAtTheMainMenu()
        {
            // At the main menu the scale is set to 72. Once the state is Playing, 36 is refused
            // and the scale stays at 72.
            Assert.Equal("Success.", Run("dev.timescale 72"));
            Assert.Equal(72, GameTime.TIME_SCALE);
            Prinelix.Game.State = GameState.Playing;
            Assert.Equal("Failed. Time scale can only be set at main menu.", Run("dev.timescale 36"));
            Assert.Equal(72, GameTime.TIME_SCALE);
        }

        [Fact]
        public void DevLogViewShowsTheCapturedLogsAndClearEmptiesThem()
        {
            var presenter = Build<DeveloperConsolePresenter>("DeveloperConsole", typeof(TMPDeveloperConsoleViewAdapter));
            Debug.LogWarning("the raft is leaking");
            // The captured warning has to show in the presenter's output label.
            Assert.Equal("Success.", Run("dev.log.view false"));
            string output = Host.GameHost.Plain(presenter.GetComponent<TMPDeveloperConsoleViewAdapter>().OutputLabel.Text);
            Assert.Contains("Warning: the raft is leaking", output);
            Assert.Contains("Invalid parameter", Run("dev.log.view sometimes"));
            Assert.Equal("Success.", Run("dev.log.clear"));
            Assert.Empty(_console.CachedLogs);
        }

        [Fact]
        public void DevLogDumpWritesTheLogToTheDesktopUnderAFreeName()
        {
            // HOME points into DataPath, so the dump resolves the desktop to DataPath/Desktop.
            string desktop = Path.Combine(DataPath, "Desktop");
            Directory.CreateDirectory(desktop);
            Environment.SetEnvironmentVariable("HOME", DataPath);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(DataPath, ".config"));
            Debug.Log("day one on the island");

            Assert.Equal("Success. Log file saved to: " + desktop + "/Log.txt", Run("dev.log.dump"));
            // Log.txt already exists from the first dump, so the second one is written to
            // Log(0).txt.
            Assert.Equal("Success. Log file saved to: " + desktop + "/Log(0).txt", Run("dev.log.dump"));
            string text = File.ReadAllText(Path.Combine(desktop, "Log.txt"));
            Assert.Contains("Operating System:", text);
            Assert.Contains("Log: day one on the island", Host.GameHost.Plain(text));
        }

        [Fact]
        public void DevLogDumpReportsAFailureWhenTheDesktopCannotBeWritten()
        {
            // The desktop is a file here, so the log file cannot be made in it (and nothing is written elsewhere).
            Directory.CreateDirectory(DataPath);
            // Desktop is an empty file rather than a folder, so the dump has to report a failure.
            File.WriteAllText(Path.Combine(DataPath, "Desktop"), "");
            Environment.SetEnvironmentVariable("HOME", DataPath);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(DataPath, ".config"));

            Assert.Equal("Failed. Error writing log file to desktop.", Run("dev.log.dump"));
        }

        [Fact]
        public void DevGodTogglesFlyingAndDevDieKnocksOutTheLocalPlayer()
        {
            var player = PlayerTests.NewPlayer();
            Assert.Equal("Success.", Run("dev.god"));
            Assert.True(player.DeveloperMode.InFlyMode);
            Assert.Equal("Success.", Run("dev.god"));
            Assert.False(player.DeveloperMode.InFlyMode);
            Assert.Equal("Success.", Run("dev.invincible"));
            Assert.True(player.Statistics.Invincible);
            // While invincible, dev.die still answers Success but does not knock the player out.
            // The second dev.invincible turns that off, and the next dev.die knocks the player
            // out.
            Assert.Equal("Success.", Run("dev.die"));
            Assert.False(player.Statistics.KnockedOut);
            Run("dev.invincible");
            Assert.Equal("Success.", Run("dev.die"));
            Assert.True(player.Statistics.KnockedOut);
        }

        [Fact]
        public void DevGodAndDevInvincibleAnswerWithNoPlayers()
        {
            // No player is registered here, yet both commands still answer Success.
            Assert.Equal("Success.", Run("dev.god"));
            Assert.Equal("Success.", Run("dev.invincible"));
        }
    }
}
