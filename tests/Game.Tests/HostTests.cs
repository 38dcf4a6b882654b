// The start: the host's scenes run in-process, as `dotnet run --project host` runs them, through boot, main menu and console,
// and the lines that look, hold keys, type and read the screen.
using System.Linq;
using Host;
using Prinelix;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Each test drives a GameHost with the same text commands a console user would type; Run
    /// returns the host's text answer, and the assertions read that text or the live objects.
    /// </summary>
    public class HostTests : GameTest
    {
        /// <summary>
        /// Boots a host and presses Return, which the first test shows moves Boot on to the
        /// MainMenu scene, so the tests that need the main menu start from here.
        /// </summary>
        static GameHost Started()
        {
            var host = new GameHost();
            host.Start();
            host.Run("key Return");
            return host;
        }

        [Fact]
        public void BootGoesToTheMainMenuOnAKeyWhoseButtonsOpenTheirMenusAndTheConsoleAnswers()
        {
            var host = new GameHost();
            host.Start();
            Assert.Equal("Boot", SceneManager.GetActiveScene().name);

            Assert.Contains("Scene: MainMenu", host.Run("key Return"));
            // A click on a name that isn't on screen is answered with the names that can be
            // clicked, so it doubles as a listing of the buttons now shown.
            Assert.Contains("OptionsButton", host.Run("click nosuch"));
            Assert.Equal("clicked OptionsButton", host.Run("click OptionsButton"));
            // Once OptionsButton has opened its menu, the same unknown click lists the options
            // buttons: HudInformationButton appears and the main menu's PlayButton no longer does.
            string shown = host.Run("click nosuch");
            Assert.Contains("HudInformationButton", shown);
            Assert.DoesNotContain("PlayButton", shown);

            string help = host.Run("help list");
            Assert.Contains("fps [bool [i]state[/i]] show frames per second counter", help);
            Assert.Contains("Unrecognized command: nosuch", host.Run("nosuch"));

            // Quit does not end the process; it only sets host.Quit, which the test then reads.
            host.Run("quit");
            Assert.True(host.Quit);
        }

        [Fact]
        public void TheScreenShowsAnOfflineDialoguesMessageAndAnOptionsNewValue()
        {
            var host = Started();
            host.Run("click PlayOnlineButton");
            // With no network the online menu fails to create a session, and "screen" prints the
            // resulting dialogue as a "Message:" line.
            Assert.Contains("Message: PLAY_ONLINE_MENU_CREATE_SESSION_CREATING_ERROR_CONNECTING", host.Run("screen"));
            host.Run("click BUTTON_OK");
            // Escape answers an Ok dialogue as its one button does.
            host.Run("click PlayOnlineButton");
            host.Run("key Escape");
            Assert.DoesNotContain("Message: PLAY_ONLINE_MENU_CREATE_SESSION_CREATING_ERROR_CONNECTING", host.Run("screen"));
            host.Run("click OptionsButton");
            // The HUD information option starts at ITEM_NAMES, and one click on its button steps
            // it to OFF.
            Assert.Contains("HudInformationButton/SelectionLabel: QUALITY_HUD_INFORMATION_ITEM_NAMES", host.Run("screen"));
            host.Run("click HudInformationButton");
            Assert.Contains("HudInformationButton/SelectionLabel: QUALITY_HUD_INFORMATION_OFF", host.Run("screen"));
        }

        [Fact]
        public void AMapSavedUnderATypedNameIsListedByTheCartographer()
        {
            var host = Started();
            // Escape brings up the editor's menu that holds SaveButton; the save panel then needs
            // its fields filled before a second SaveButton click stores the map.
            foreach (string line in new[] { "click CartographerButton", "click CreateIslandButton", "key Escape", "click SaveButton" }) host.Run(line);
            // Typing is refused until a field has been selected by a click, which is why the next
            // lines click each input field before typing into it.
            Assert.StartsWith("no input field selected", host.Run("type Driftwood Reef"));
            foreach (string line in new[] { "click NameInputField", "type Driftwood Reef", "click DescriptionInputField", "type Two coves", "click SaveButton" })
                host.Run(line);
            Assert.Contains("MapTitleLabel: Driftwood Reef", host.Run("screen"));
            // The editor's menu stays open under the save panel.
            foreach (string line in new[] { "click QuitButton", "click BUTTON_YES", "click CartographerButton" }) host.Run(line);
            // After quitting the editor and confirming with BUTTON_YES, the cartographer lists the
            // saved map with both the typed name and the description.
            string screen = host.Run("screen");
            Assert.Contains("NameLabel: Driftwood Reef", screen);
            Assert.Contains("DescriptionLabel: Two coves", screen);
        }

        [Fact]
        public void InANewGameLookTurnsTheViewAndAHeldKeyWalks()
        {
            var host = new GameHost();
            var player = WorldTests.NewGame(host);
            host.Run("look 30 0");
            // Turned by 90 degrees (30 at the default sensitivity 3), the player walks the way it faces.
            Assert.Equal(90f, player.transform.eulerAngles.y, 1);

            // The second argument of "key W 2" is how long W is held. After a yaw of 90 degrees,
            // forward points along +x, so the walk shows up as x growing by more than 2.
            Vector3 start = player.transform.position;
            host.Run("key W 2");
            Assert.True(player.transform.position.x - start.x > 2f, start + " " + player.transform.position);
        }
    }
}
