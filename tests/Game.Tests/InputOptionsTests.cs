// Job of the input options (Prinelix.UI.InputMenuPresenter with Prinelix.RewiredOptions): an action is rebound from the
// options menu through Rewired's InputMapper, applied, saved with the options file and read back.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Prinelix;
using Prinelix.UI;
using Rewired;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Opens the options menu on its input panel, rebinds, removes or conflicts keyboard bindings
    /// through the dialogue, and checks the result with simulated key presses read from Rewired's
    /// player 0.
    /// </summary>
    public class InputOptionsTests : GameTest
    {
        /// <summary>
        /// The Rewired action ids that the rows are looked up by and that the presses are checked
        /// against.
        /// </summary>
        const int Jump = 4, Interact = 9;
        /// <summary>
        /// Collects every exception logged while a test runs; the first test asserts that it stays
        /// empty.
        /// </summary>
        readonly List<string> _errors = new List<string>();
        UOptionsMenuViewAdapter _view;

        public InputOptionsTests()
        {
            // xUnit makes a new instance of the class for each test, so each test gets its own
            // error list and its own reset of the options listeners and map categories.
            Application.logMessageReceived += (message, trace, type) => { if (type == LogType.Exception) _errors.Add(message); };
            // Listeners of the objects that earlier tests dropped without OnDestroy: the game's own Unload lets them go.
            typeof(Options).GetMethod("Unload", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).Invoke(null, null);
            // The game's cache of enabled map categories as on a cold start: only the gameplay maps (0) are on.
            foreach (InputMapCategory category in ReInput.mapping.MapCategories)
                RewiredUtilities.SetAndCacheMapsEnabled(ReInput.players.GetPlayer(0), category.id == 0, category.id);
        }

        /// <summary>The options menu as the main menu holds it, opened by player 0, on its input panel; the input rows' buttons.</summary>
        List<TMPInputFieldButtonViewAdapter> OpenInputMenu()
        {
            OptionsMenuPresenter options = null;
            // Everything is created inside one Build call. Creating OptionsMenu makes the panel
            // presenters, which FindObjectOfType then locates, and a view adapter is added to each
            // one so every panel has its view.
            EngineLoop.Build(() =>
            {
                options = Host.SceneWiring.Create("OptionsMenu", null, typeof(RewiredOptions), typeof(OptionsMenuPresenter)).GetComponent<OptionsMenuPresenter>();
                Host.SceneWiring.Create("UI", null, typeof(PersistentUserInterfaceProvider), typeof(DialogueBox));
                Host.SceneWiring.Add<UInputMenuViewAdapter>(Object.FindObjectOfType<InputMenuPresenter>().gameObject);
                Host.SceneWiring.Add<UGeneralMenuViewAdapter>(Object.FindObjectOfType<GeneralMenuPresenter>().gameObject);
                Host.SceneWiring.Add<UGraphicsMenuViewAdapter>(Object.FindObjectOfType<GraphicsMenuPresenter>().gameObject);
                Host.SceneWiring.Add<UAudioMenuViewAdapter>(Object.FindObjectOfType<AudioMenuPresenter>().gameObject);
            });
            // One step lets the created objects start before Show is called on them.
            EngineLoop.Step();
            options.Show(ReInput.players.GetPlayer(0));
            _view = Object.FindObjectOfType<UOptionsMenuViewAdapter>();
            // Only after the input button is clicked are the input rows present, so the rows are
            // collected afterwards.
            Click(_view.InputButton);
            return Object.FindObjectsOfType<TMPInputFieldButtonViewAdapter>().ToList();
        }

        /// <summary>
        /// Rows without Info are skipped. First throws when no keyboard row exists for the action.
        /// </summary>
        static TMPInputFieldButtonViewAdapter Row(List<TMPInputFieldButtonViewAdapter> buttons, int action) =>
            buttons.First(b => b.Info != null && b.Info.ActionId == action && b.Info.ControllerMap.controllerType == ControllerType.Keyboard);

        /// <summary>
        /// Invokes the button's onClick directly, then steps one frame so the presenter's reaction
        /// has run before the caller looks.
        /// </summary>
        static void Click(object button)
        {
            ((Component)button).GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            EngineLoop.Step();
        }

        /// <summary>Answers the open dialogue with its first button (Reassign) or its second (Remove).</summary>
        static void Answer(int button)
        {
            // Single requires exactly one dialogue under DialogueContainer and throws when there
            // is none or more than one.
            var dialogue = Object.FindObjectsOfType<DialogueBoxViewAdapter>().Single(d => d.transform.parent.name == "DialogueContainer");
            Click(dialogue.GetComponentsInChildren<UnityEngine.UI.Button>()[button]);
        }

        static void Rebind(TMPInputFieldButtonViewAdapter row, KeyCode key)
        {
            Click(row);
            Answer(0);
            Input.Press(key);
            // Two steps: the mapper needs frames to catch the pressed key and apply the new
            // binding.
            EngineLoop.Step(2);
        }

        static bool Pressed(KeyCode key, int action)
        {
            Input.Press(key);
            EngineLoop.Step();
            // GetButtonDown is true only on the frame of the press, which is why the key is
            // pressed and then exactly one step is taken.
            return ReInput.players.GetPlayer(0).GetButtonDown(action);
        }

        [Fact]
        public void AReboundActionIsSavedWithTheOptionsAndReadBack()
        {
            var jump = Row(OpenInputMenu(), Jump);
            Assert.Equal("Space", jump.Text);

            Rebind(jump, KeyCode.J);
            Assert.Equal("J", jump.Text);
            Assert.True(Pressed(KeyCode.J, Jump));
            Assert.False(Pressed(KeyCode.Space, Jump));

            // Apply writes options.json under DataPath/Data, and the file carries a "RewiredData"
            // field.
            Click(_view.ApplyButton);
            Assert.Contains("\"RewiredData\"", File.ReadAllText(Path.Combine(DataPath, "Data", "options.json")));

            // Loading the default maps puts Space back on Jump. The J that returns after
            // Options.Load must therefore come from the saved options file.
            ReInput.players.GetPlayer(0).controllers.maps.LoadDefaultMaps(ControllerType.Keyboard);
            Assert.True(Pressed(KeyCode.Space, Jump));
            Options.Load();
            Assert.True(Pressed(KeyCode.J, Jump));
            Assert.False(Pressed(KeyCode.Space, Jump));
            Assert.Empty(_errors);
        }

        [Fact]
        public void RemoveClearsTheBindingAndTheRowOffersToAddOne()
        {
            var interact = Row(OpenInputMenu(), Interact);
            Click(interact);
            // Remove leaves the row empty, shown as "..." and typed Add, and E no longer triggers
            // Interact.
            Answer(1);
            Assert.Equal("...", interact.Text);
            Assert.Equal(InputFieldButtonType.Add, interact.Type);
            Assert.False(Pressed(KeyCode.E, Interact));
        }

        [Fact]
        public void AKeyBoundToAnotherActionIsACancelledConflict()
        {
            var interact = Row(OpenInputMenu(), Interact);
            // Space already belongs to Jump, so mapping it to Interact is cancelled, and both
            // actions keep their old keys.
            Rebind(interact, KeyCode.Space);
            Assert.Equal("E", interact.Text);
            Assert.True(Pressed(KeyCode.E, Interact));
            Assert.True(Pressed(KeyCode.Space, Jump));
        }

        [Fact]
        public void MappingGivesUpAfterFiveSecondsWithoutAKey()
        {
            var interact = Row(OpenInputMenu(), Interact);
            Click(interact);
            Answer(0);
            // Six seconds pass, beyond the five the mapping waits. The dialogue is gone, and a
            // later K press binds nothing.
            EngineLoop.Step(6 * 60);
            Assert.DoesNotContain(Object.FindObjectsOfType<DialogueBoxViewAdapter>(), d => d.transform.parent.name == "DialogueContainer");
            Input.Press(KeyCode.K);
            EngineLoop.Step(2);
            Assert.Equal("E", interact.Text);
            Assert.True(Pressed(KeyCode.E, Interact));
        }
    }
}
