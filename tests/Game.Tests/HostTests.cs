// The start: the host's scenes run in-process, as `dotnet run --project host` runs them, through boot, main menu and console.
using Host;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    public class HostTests : GameTest
    {
        [Fact]
        public void BootGoesToTheMainMenuOnAKeyWhoseButtonsOpenTheirMenusAndTheConsoleAnswers()
        {
            var host = new GameHost();
            host.Start();
            Assert.Equal("Boot", SceneManager.GetActiveScene().name);

            Assert.Contains("Scene: MainMenu", host.Run("key Return"));
            Assert.Contains("OptionsButton", host.Run("click nosuch"));
            Assert.Equal("clicked OptionsButton", host.Run("click OptionsButton"));
            string shown = host.Run("click nosuch");
            Assert.Contains("HudInformationButton", shown);
            Assert.DoesNotContain("PlayButton", shown);

            string help = host.Run("help list");
            Assert.Contains("fps [bool [i]state[/i]] show frames per second counter", help);
            Assert.Contains("Unrecognized command: nosuch", host.Run("nosuch"));

            host.Run("quit");
            Assert.True(host.Quit);
        }
    }
}
