// Jobs of the developer console: its command table answers through Prinelix.Developer.
using System.Collections.Generic;
using Prinelix.Developer;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Drives a console added to a fresh GameObject through Run, which gathers each log message
    /// raised during one Execute, passed through GameHost.Plain, into a list of answers. The tests
    /// check that help lists visible commands but leaves hidden ones out, and that unknown or empty
    /// lines draw error answers.
    /// </summary>
    public class DeveloperConsoleTests : GameTest
    {
        static List<string> Run(DeveloperConsole console, string line)
        {
            var answers = new List<string>();
            DeveloperConsole.LoggingEventHandler h = log => answers.Add(Host.GameHost.Plain(log.Message));
            // Subscribed only around Execute, so a list holds just that line's answers; keeping
            // the handler in h lets the same delegate be removed.
            console.Log += h;
            console.Execute(line);
            console.Log -= h;
            return answers;
        }

        [Fact]
        public void HelpListsTheVisibleCommandsAndHidesTheHiddenOnes()
        {
            var console = new GameObject("Console").AddComponent<DeveloperConsole>();
            string answer = string.Join("\n", Run(console, "help list"));
            Assert.Contains("fps", answer);
            Assert.Contains("system", answer);
            Assert.DoesNotContain("dev.god", answer);
        }

        [Fact]
        public void UnknownAndEmptyCommandsTakeTheErrorAnswers()
        {
            var console = new GameObject("Console").AddComponent<DeveloperConsole>();
            Assert.Contains("Unrecognized command: nosuch", Run(console, "nosuch 1")[0]);
            Assert.Contains("Invalid Command!", Run(console, "")[0]);
        }
    }
}
