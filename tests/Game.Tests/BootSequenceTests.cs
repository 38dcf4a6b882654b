// Job of the boot sequence (Prinelix.UI.BootSequence): its MEC coroutine plays the intro screens, shows the title
// screen, and on a key press (Rewired's UI confirm) fades out with LeanTween and loads the main menu scene.
using System.Reflection;
using Prinelix.UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Each test loads the boot scene through Boot, then advances time by 60-step seconds and
    /// presses keys.
    /// </summary>
    public class BootSequenceTests : GameTest
    {
        const int Second = 60;
        /// <summary>
        /// _menuLoaded is set by scene 1's builder; _intro and _title are filled in by Boot;
        /// _errors gathers the messages of logged errors and exceptions.
        /// </summary>
        bool _menuLoaded;
        GameObject _intro, _title;
        readonly System.Collections.Generic.List<string> _errors = new System.Collections.Generic.List<string>();

        public BootSequenceTests()
        {
            // The first test asserts that no error or exception was logged over the whole boot.
            Application.logMessageReceived += (message, trace, type) => { if (type == LogType.Exception || type == LogType.Error) _errors.Add(message); };
        }

        static object Field(object target, string name) =>
            target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);

        static void SetField(object target, string name, object value) =>
            target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);

        /// <summary>The boot scene as the start builds it, with one intro screen shown for 10 s; scene 1 is a blank main menu.</summary>
        void Boot()
        {
            SceneManager.RegisterScene(0, "Boot", () =>
            {
                Host.SceneWiring.Create("Managers", null, typeof(Fader));
                var boot = Host.SceneWiring.Create("BootSequence", null, typeof(BootSequence)).GetComponent<BootSequence>();
                // The boot sequence's private intro player is given a single sequence, whose
                // container is the new _intro object shown for 10 s.
                var player = (IntroPlayer)Field(boot, "m_player");
                var screen = new IntroPlayer.IntroSequence();
                _intro = new GameObject("IntroScreen");
                // Both containers start inactive, so that an active one shows that the sequence
                // turned it on.
                _intro.SetActive(false);
                SetField(screen, "m_container", _intro);
                SetField(screen, "m_displayTime", 10f);
                SetField(player, "m_sequences", new[] { screen });
                _title = (GameObject)Field(boot, "m_container");
                _title.SetActive(false);
            });
            // Loading scene 1 only raises the flag, and the first test uses that flag to check
            // that the main menu was loaded.
            SceneManager.RegisterScene(1, "MainMenu", () => _menuLoaded = true);
            SceneManager.LoadScene(0);
            EngineLoop.Step();
        }

        [Fact]
        public void TheIntroPlaysThenTheTitleWaitsForAKeyAndTheMainMenuLoads()
        {
            Boot();
            EngineLoop.Step(3 * Second);
            Assert.True(_intro.activeSelf);
            Assert.False(_title.activeSelf);

            // 13 s in, the 10 s intro is over, the title is shown and the fader is running.
            EngineLoop.Step(10 * Second);
            Assert.False(_intro.activeSelf);
            Assert.True(_title.activeSelf);
            Assert.True(Fader.Instance.IsFading);

            // With no key pressed the title waits: 10 s later there is no main menu and the
            // listener volume is still 1.
            EngineLoop.Step(10 * Second);
            Assert.False(_menuLoaded);
            Assert.Equal(1f, AudioListener.volume, 3);

            Input.Press(KeyCode.Return);
            EngineLoop.Step(Second);
            // One second after Return the listener volume is partway down; 3 s after that the menu
            // is loaded and the volume is at 0.
            Assert.InRange(AudioListener.volume, 0.4f, 0.9f);
            EngineLoop.Step(3 * Second);
            Assert.True(_menuLoaded);
            Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
            Assert.Equal(0f, AudioListener.volume);
            Assert.Empty(_errors);
        }

        [Fact]
        public void AKeyPressSkipsTheIntroScreen()
        {
            Boot();
            EngineLoop.Step(Second);
            Input.Press(KeyCode.Return);
            // 5 steps after Return the intro screen is gone and the title is up, well before its
            // 10 s are over.
            EngineLoop.Step(5);
            Assert.False(_intro.activeSelf);
            Assert.True(_title.activeSelf);
        }

        [Fact]
        public void KeysOutsideTheMenuMapDoNotMoveTheTitleOn()
        {
            Boot();
            // By 15 s the title is up. W and E leave it waiting, while Escape moves on to the main
            // menu.
            EngineLoop.Step(15 * Second);
            Input.Press(KeyCode.W);
            EngineLoop.Step();
            Input.Press(KeyCode.E);
            EngineLoop.Step(5 * Second);
            Assert.False(_menuLoaded);
            Input.Press(KeyCode.Escape);
            EngineLoop.Step(4 * Second);
            Assert.True(_menuLoaded);
        }
    }
}
