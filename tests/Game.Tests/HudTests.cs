// Jobs of the HUD on the player's canvas: the crosshair, the stamina bar, and the day, general and skill notifications.
using System.Reflection;
using Photon.Bolt;
using Prinelix;
using Prinelix.Events;
using Prinelix.UI;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class HudTests : GameTest
    {
        const int Second = 60;
        internal static T Field<T>(object target, string name)
        {
            for (System.Type t = target.GetType(); t != null; t = t.BaseType)
                if (t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly) is FieldInfo f) return (T)f.GetValue(target);
            throw new System.MissingFieldException(name);
        }

        /// <summary>A single-player game's player (as PlayerTests.NewPlayer makes it), with the start's PlayerUI prefab.</summary>
        internal static Player NewPlayer()
        {
            Prinelix.Game.Mode = GameMode.Singleplayer;
            Prinelix.Game.State = GameState.NewGame;
            Host.Scenes.RegisterData();
            // The user content provider is read once, when first used: this run's one.
            Host.SceneWiring.Create("UserContent", null, typeof(Prinelix.AccountServices.ModFolderContentProvider));
            typeof(Prinelix.AccountServices.GUserContentProvider).GetField("m_provider", BindingFlags.Static | BindingFlags.NonPublic)
                .SetValue(null, Prinelix.AccountServices.ModFolderContentProvider.Instance);
            Host.SceneWiring.Create("Managers", null, typeof(EventManager), typeof(Fader));
            Host.SceneWiring.Create("Localization", null, typeof(Prinelix.Language.SceneLocalization), typeof(Prinelix.Language.ScenePlatformLocalization));
            Host.SceneWiring.Create("UserInterface", null, typeof(PersistentUserInterfaceProvider), typeof(DialogueBox));
            Host.SceneWiring.Create("Ocean", null, typeof(Ceto.Ocean));
            Host.SceneWiring.Create("World", null, typeof(StrandedWorld), typeof(GameTime), typeof(GameCalendar));
            BoltLauncher.StartSinglePlayer();
            EngineLoop.Step();
            PlayerRegistry.CreateLocalPlayers();
            EngineLoop.Step();
            return (Player)PlayerRegistry.LocalPlayer;
        }

        static T Hud<T>(Player player) where T : Component => player.PlayerUI.Canvas.GetComponentInChildren<T>();

        static void SetField(object target, string name, object value) =>
            target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);

        [Fact]
        public void TheHudShowsTheCrosshairTheStaminaBarAndTheNotifications()
        {
            var player = NewPlayer();
            EngineLoop.Step(Second);

            // The crosshair, shown by the default options.
            Assert.True(Field<HudViewAdapterBase>(Hud<HudPresenter>(player), "_view").DefaultCursor.Enabled);

            // The stamina bar follows the player's stamina.
            var stamina = (TMPPlayerStaminaHudViewAdapter)Field<PlayerStaminaHudViewAdapterBase>(Hud<StaminaHUDPresenter>(player), "_view");
            SetField(player.Statistics, "_stamina", 40f);
            EngineLoop.Step();
            Assert.InRange(Field<TMPSliderViewAdapter>(stamina, "_staminaSlider").NormalizedValue, 0.39f, 0.42f);

            // A new day shows for 8 s.
            var day = Field<DayNotificationPresenter>(Hud<DayNotificationsPresenter>(player), "_notificationPresenter");
            var dayView = Field<UDayNotificationViewAdapter>(day, "_view");
            Hud<DayNotificationsPresenter>(player).NewDayNotification(3);
            EngineLoop.Step(Second);
            var dn = Hud<DayNotificationsPresenter>(player);
            Assert.True(dayView.Visible);
            Assert.Equal("3", dayView.MessageLabel.Text);
            EngineLoop.Step(9 * Second);
            Assert.False(dayView.Visible);

            // A message to the player, and a skill's new level.
            var general = Field<NotificationViewAdapterBase>(Field<GeneralNotificationPresenter>(Hud<GeneralNotificationsPresenter>(player), "_notificationPresenter"), "_view");
            LocalizedNotification.Post(player, NotificationPriority.Normal, 3f, "TEXT_WELCOME");
            EngineLoop.Step(Second);
            Assert.True(general.Visible);

            var skill = Field<NotificationViewAdapterBase>(Field<SkillNotificationPresenter>(Hud<SkillNotificationsPresenter>(player), "_notificationPresenter"), "_view");
            player.PlayerSkills.ReplicatedAddHarvesting(150f);
            EngineLoop.Step(Second);
            Assert.True(skill.Visible);
        }

        /// <summary>A notification on screen drops an Immediate one; a High one takes over, and the one it displaced
        /// comes back after it only if that was above Normal.</summary>
        [Theory]
        [InlineData(NotificationPriority.Normal, false)]
        [InlineData(NotificationPriority.High, true)]
        public void ANotificationOnScreenDropsAnImmediateOneAndYieldsToAHigherOne(NotificationPriority first, bool firstReturns)
        {
            var player = NewPlayer();
            EngineLoop.Step();
            var presenter = Hud<GeneralNotificationsPresenter>(player);
            LocalizedNotification Current() => Field<LocalizedNotification>(presenter, "_currentNotification");

            LocalizedNotification.Post(player, first, 5f, "FIRST");
            EngineLoop.Step();
            var shown = Current();
            Assert.NotNull(shown);
            LocalizedNotification.Post(player, NotificationPriority.Immediate, 5f, "IMMEDIATE");
            EngineLoop.Step();
            Assert.Same(shown, Current());

            LocalizedNotification.Post(player, NotificationPriority.High, 2f, "SECOND");
            EngineLoop.Step(Second);
            Assert.NotSame(shown, Current());
            EngineLoop.Step(3 * Second);
            Assert.Equal(firstReturns, ReferenceEquals(shown, Current()));
        }
    

        /// <summary>With the tutorial option on, the world's tutorial shows its first objective on the checklist; off, nothing.</summary>
        [Theory]
        [InlineData(Quality_OFF_ON.ON, true)]
        [InlineData(Quality_OFF_ON.OFF, false)]
        public void TheTutorialShowsItsFirstObjectiveWhileItsOptionIsOn(Quality_OFF_ON option, bool shown)
        {
            var player = NewPlayer();
            Options.GeneralSettings.Tutorial = option;
            try
            {
                Host.Scenes.TutorialObjectives(Host.SceneWiring.Create("Tutorial", null, typeof(Tutorial)).GetComponent<Tutorial>());
                EngineLoop.Step(5 * Second);
                var view = Field<NotificationViewAdapterBase>(Field<ChecklistController>(Hud<ChecklistNotificationsPresenter>(player), "_notificationPresenter"), "_view");
                Assert.Equal(shown, view.Visible);
                Assert.Equal(shown, System.Linq.Enumerable.Any(view.GetComponentsInChildren<TMPro.TextMeshProUGUI>(), t => t.text == "TUTORIAL_OBJECTIVE_0"));
            }
            finally { Options.GeneralSettings.Tutorial = Quality_OFF_ON.ON; }
        }
    }
}
