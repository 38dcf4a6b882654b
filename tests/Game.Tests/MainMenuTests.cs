// Jobs of the main menu (Prinelix.UI.MainMenuPresenter with its view UMainMenuViewAdapter): it shows its buttons and each opens its menu.
using System.Collections.Generic;
using System.Reflection;
using Prinelix;
using Prinelix.AccountServices;
using Prinelix.Developer;
using Prinelix.Events;
using Prinelix.UI;
using UnityEngine;
using Object = UnityEngine.Object;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Builds the boot managers and the main menu scene by hand, then clicks each main menu button
    /// and checks which view is shown, with logged errors as the failure message.
    /// </summary>
    public class MainMenuTests : GameTest
    {
        const int Second = 60;
        /// <summary>
        /// Collects logged exceptions and errors, each with its stack trace, so that failed
        /// assertions can print them.
        /// </summary>
        readonly List<string> _errors = new List<string>();

        public MainMenuTests()
        {
            Application.logMessageReceived += (message, trace, type) => { if (type == LogType.Exception || type == LogType.Error) _errors.Add(message + "\n" + trace); };
        }

        /// <summary>
        /// Unlike HudTests.Field, this looks only at the runtime type, so it reads fields declared
        /// there and not a base class's private ones.
        /// </summary>
        static T Field<T>(object target, string name) =>
            (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);

        /// <summary>
        /// Steps a whole second after the click so that the menu transitions have finished before
        /// anything is checked.
        /// </summary>
        static void Click(object button)
        {
            ((Component)button).GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            EngineLoop.Step(Second);
        }

        /// <summary>The managers of the boot scene, then the main menu scene, as the start builds them; 5 s to load.</summary>
        MainMenuPresenter MainMenu()
        {
            Host.Scenes.RegisterData();
            // The managers of the boot scene, created before the main menu so that the menu finds
            // them as it starts.
            Host.SceneWiring.Create("Managers", null, typeof(DontDestroy), typeof(EventManager), typeof(DeveloperConsole), typeof(Prinelix.Language.SceneLocalization), typeof(Prinelix.Language.ScenePlatformLocalization),
                typeof(AudioManager), typeof(Fader), typeof(SoundtrackManager), typeof(LevelLoader), typeof(ControllerFocus));
            Host.SceneWiring.Create("UserInterface", null, typeof(PersistentUserInterfaceProvider), typeof(DialogueBox));
            Host.SceneWiring.Create("Multiplayer", null, typeof(Renmelia.MultiplayerMng));
            MainMenuPresenter menu = null;
            EngineLoop.Build(() =>
            {
                menu = Host.SceneWiring.Create("MainMenu", null, typeof(Canvas), typeof(MainMenuPresenter)).GetComponent<MainMenuPresenter>();
                // The scene holds four save slot buttons; the slot marker is part of the slots view.
                var slotsView = Field<TMPChangeSaveSlotView>(Field<ChangeSaveSlotMenuPresenter>(menu, "_changeSaveSlotPresenter"), "_view");
                var slots = Field<GameObject>(slotsView, "_slotButtonsGroup");
                // Four save slot buttons are created under the slots view's button group.
                for (int i = 0; i < 4; i++) Host.SceneWiring.Create("Slot " + i, slots.transform, typeof(TMPLabelButtonViewAdapter));
                // With false, SetParent keeps the marker's local position, rotation and scale
                // under its new parent instead of keeping its world placement.
                Field<ButtonMarker>(slotsView, "_slotButtonMarker").transform.SetParent(Field<GameObject>(slotsView, "_changeSaveSlotViewGameObject").transform, false);
                // Views that find their presenter themselves: the options panels and the world map tooltip.
                foreach (var panel in new[] { typeof(UGeneralMenuViewAdapter), typeof(UAudioMenuViewAdapter), typeof(UGraphicsMenuViewAdapter), typeof(UInputMenuViewAdapter), typeof(UCartographerWorldMapTooltipViewAdapter) })
                    Host.SceneWiring.Create(panel.Name, menu.transform, panel);
                // The world map zooms the slots' container.
                var map = Field<CartographerMenuViewAdapterBase>(Field<CartographerMenuPresenter>(menu, "_cartographerMenuPresenter"), "_view");
                // The world map's zoom acts on the map slots container, so the ZoomComponent goes
                // on that object.
                Host.SceneWiring.Add<ZoomComponent>(map.MapSlotsContainer.gameObject);
            });
            EngineLoop.Step(5 * Second);
            return menu;
        }

        [Fact]
        public void TheMainMenuShowsItsButtonsAndEachOpensItsMenu()
        {
            var menu = MainMenu();
            var view = Field<UMainMenuViewAdapter>(menu, "_view");
            Assert.True(view.Visible, string.Join("\n", _errors));
            Assert.True(view.CanvasGroup.Interactable);
            // Each button must be active in the hierarchy; its name is passed as the failure
            // message.
            foreach (var button in new object[] { view.PlayButton, view.ChangeSaveSlotButton, view.CartographerButton, view.OptionsButton, view.QuitToDesktopButton })
                Assert.True(((Component)button).gameObject.activeInHierarchy, ((Component)button).name);

            // Play, with no game saved yet, opens the new game menu; its back button returns.
            var newGame = Field<NewGameMenuViewAdapterBase>(Field<NewGameMenuPresenter>(menu, "_newGameMenuPresenter"), "_view");
            // With no game saved, Play opens the new game menu and hides the main menu object, and
            // the back button reverses both.
            Click(view.PlayButton);
            Assert.True(newGame.Visible);
            Assert.False(view.MainMenuGameObject.activeSelf);
            Click(newGame.BackButton);
            Assert.False(newGame.Visible);
            Assert.True(view.MainMenuGameObject.activeSelf);

            var slots = Field<ChangeSaveSlotViewBase>(Field<ChangeSaveSlotMenuPresenter>(menu, "_changeSaveSlotPresenter"), "_view");
            Click(view.ChangeSaveSlotButton);
            Assert.True(slots.Visible);
            Click(slots.CancelButton);
            Assert.False(slots.Visible);
            Assert.True(view.MainMenuGameObject.activeSelf);

            var options = Field<OptionsMenuViewAdapterBase>(Field<OptionsMenuPresenter>(menu, "_optionsMenuPresenter"), "_view");
            Click(view.OptionsButton);
            Assert.True(options.Visible);
            // About (the credits) is a panel of the options menu.
            var about = Field<AboutMenuView>(Field<AboutMenuPresenter>(Field<OptionsMenuPresenter>(menu, "_optionsMenuPresenter"), "_aboutMenuPresenter"), "_view");
            // About is reached from inside the options menu, and the options back button then
            // closes options and brings the main menu back.
            Click(options.AboutButton);
            Assert.True(about.Visible);
            Click(options.BackButton);
            Assert.False(options.Visible);
            Assert.True(view.MainMenuGameObject.activeSelf);

            var cartographer = Field<CartographerMenuViewAdapterBase>(Field<CartographerMenuPresenter>(menu, "_cartographerMenuPresenter"), "_view");
            Click(view.CartographerButton);
            Assert.True(cartographer.Visible);
            Click(cartographer.CancelButton);
            Assert.False(cartographer.Visible);
            Assert.True(view.MainMenuGameObject.activeSelf);

            // Quit asks first; yes quits.
            Click(view.QuitToDesktopButton);
            // Quit first raises a dialogue, so the application is not yet quitting until the
            // dialogue's first button answers yes.
            Assert.True(DialogueBox.Notifying);
            Assert.False(Application.isQuitting);
            Click(Object.FindObjectOfType<DialogueBoxViewAdapter>().GetFirstButton());
            Assert.True(Application.isQuitting);
            // The final check repeats that no error or exception was logged at any point in the
            // walk through the menus.
            Assert.True(_errors.Count == 0, string.Join("\n", _errors));
        }
    }
}
