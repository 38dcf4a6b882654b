// Jobs of the options: the options menu opens, a change in its audio, general and graphics panels is applied to the engine (the
// audio mixer, QualitySettings through PostEffectsManager) and saved, and the saved options come back after a restart;
// a wrong or missing options file gives the defaults; a built-in language chosen from the start keeps a new game and the way
// back to the main menu.
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Prinelix;
using Prinelix.Events;
using Prinelix.UI;
using Prinelix.Utilities;
using Rewired;
using UnityEngine;
using UnityEngine.Audio;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// xUnit makes a new instance for each test, so each test starts from reset options and gets
    /// its own _errors list.
    /// </summary>
    public class OptionsTests : GameTest
    {
        /// <summary>
        /// Holds only exceptions, each with its stack trace; the default-options theory expects
        /// none, and the restart test allows only those raised in CetoSettings.Update.
        /// </summary>
        readonly List<string> _errors = new List<string>();

        public OptionsTests()
        {
            Application.logMessageReceived += (m, st, t) => { if (t == LogType.Exception) _errors.Add(m + "\n" + st); };
            // Resets Options before each test, so values left by another test or by an earlier
            // load do not carry over.
            FreshOptions();
        }

        /// <summary>The options as a new run of the program holds them before it reads the options file.</summary>
        static void FreshOptions()
        {
            // Writes a private static field of Options through reflection; if no field has that
            // name, GetField returns null and the call throws.
            void Set(string field, object value) => typeof(Options).GetField(field, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, value);
            Set("_generalSettings", new GeneralSettings());
            // Graphics start from the MEDIUM preset, which the default-options theory compares
            // shadow quality against.
            Set("_graphicsSettings", GraphicsPreset.MEDIUM);
            Set("_audioSettings", new AudioSettings());
            Set("_inputSettings", new InputSettings());
        }

        /// <summary>
        /// Takes object because the view adapters expose their buttons as other types; the button
        /// must be a Component whose GameObject has a UnityEngine.UI.Button, or the cast or
        /// GetComponent fails.
        /// </summary>
        static void Click(object button)
        {
            ((Component)button).GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            // One step after the listeners run lets the menu's reaction happen before the test
            // reads anything.
            EngineLoop.Step();
        }

        /// <summary>The managers of the boot scene that apply options, and the options menu as the main menu holds it, opened.</summary>
        static UOptionsMenuViewAdapter OpenOptionsMenu()
        {
            OptionsMenuPresenter options = null;
            EngineLoop.Build(() =>
            {
                // AudioManager holds the mixer that Mixer reads; EventManager sits on the same
                // GameObject.
                Host.SceneWiring.Create("Managers", null, typeof(EventManager), typeof(AudioManager));
                // Creating the options menu is what brings the four panel presenters into the
                // scene, so the lines below can find them.
                options = Host.SceneWiring.Create("OptionsMenu", null, typeof(RewiredOptions), typeof(OptionsMenuPresenter)).GetComponent<OptionsMenuPresenter>();
                Host.SceneWiring.Create("UI", null, typeof(PersistentUserInterfaceProvider), typeof(DialogueBox));
                // Must come after the options menu is created: otherwise FindObjectOfType returns
                // null and .gameObject throws; each panel's view adapter is added on its
                // presenter's GameObject.
                Host.SceneWiring.Add<UInputMenuViewAdapter>(Object.FindObjectOfType<InputMenuPresenter>().gameObject);
                Host.SceneWiring.Add<UGeneralMenuViewAdapter>(Object.FindObjectOfType<GeneralMenuPresenter>().gameObject);
                Host.SceneWiring.Add<UGraphicsMenuViewAdapter>(Object.FindObjectOfType<GraphicsMenuPresenter>().gameObject);
                Host.SceneWiring.Add<UAudioMenuViewAdapter>(Object.FindObjectOfType<AudioMenuPresenter>().gameObject);
            });
            // The player camera: its post effects manager over the camera with the effect layers.
            Host.SceneWiring.Create("Ocean", null, typeof(Ceto.Ocean), typeof(CetoSettings));
            // An empty parent that will carry PostEffectsManager, with the camera as its child.
            var effects = Host.SceneWiring.Create("PlayerCamera", null);
            var camera = Host.SceneWiring.Create("Camera", effects.transform, typeof(Camera), typeof(Prinelix.PostEffects.PrinelixPfxLayer), typeof(SSAOPro));
            // The MainCamera tag makes the camera the one Unity returns as Camera.main.
            camera.tag = "MainCamera";
            // Adds highlighter settings to the layer's profile, so Highlighting's TryGetSettings
            // can find them.
            camera.GetComponent<Prinelix.PostEffects.PrinelixPfxLayer>().Profile.settings.Add(ScriptableObject.CreateInstance<Prinelix.PostEffects.HighlighterSettings>());
            // Added to the parent and initialized only after its child camera and effect layers
            // exist.
            Host.SceneWiring.Add<PostEffectsManager>(effects).Initialize();
            EngineLoop.Step();
            // Opens the menu for Rewired player 0; the view adapter is then looked up in the
            // scene.
            options.Show(ReInput.players.GetPlayer(0));
            return Object.FindObjectOfType<UOptionsMenuViewAdapter>();
        }

        static bool Highlighting()
        {
            // Fails the test if the profile has no highlighter settings, rather than returning a
            // default.
            Assert.True(Object.FindObjectOfType<Prinelix.PostEffects.PrinelixPfxLayer>().Profile.TryGetSettings(out Prinelix.PostEffects.HighlighterSettings highlighter));
            return highlighter.enabled.value;
        }

        static float Mixer(string parameter)
        {
            // GetFloat returns false when the mixer exposes no parameter of that name, which fails
            // the test.
            Assert.True(Object.FindObjectOfType<AudioManager>().AudioMixer.GetFloat(parameter, out float value));
            return value;
        }

        [Fact]
        public void ChangesInTheMenusAreAppliedSavedAndComeBackAfterARestart()
        {
            var view = OpenOptionsMenu();
            // Highlighting is on before any change, so the later false reading comes from the
            // General panel.
            Assert.True(Highlighting());
            Click(view.AudioButton);
            var audio = Object.FindObjectOfType<UAudioMenuViewAdapter>();
            audio.MusicVolumeSlider.Value = 0.25f;
            audio.UiVolumeSlider.Value = 0f;
            // Each panel's changes are applied before moving to the next panel.
            Click(view.ApplyButton);

            Click(view.GeneralButton);
            var general = Object.FindObjectOfType<UGeneralMenuViewAdapter>();
            // SelectedIndex takes the enum's numeric value, so the enum and the button's entries
            // must keep the same order.
            general.HighlightingButton.SelectedIndex = (int)Quality_OFF_ON.OFF;
            general.TemperatureUnitsButton.SelectedIndex = (int)Temperature.CELSIUS;
            Click(view.ApplyButton);

            Click(view.GraphicsButton);
            var graphics = Object.FindObjectOfType<UGraphicsMenuViewAdapter>();
            graphics.PresetButton.SelectedIndex = (int)Quality_Preset.HIGH;
            // Choosing one quality after the HIGH preset turns the preset into CUSTOM but keeps
            // HIGH's other values, as the draw distance check below shows.
            graphics.ShadowQualityButton.SelectedIndex = (int)Quality_Shadows.LOW;
            Click(view.ApplyButton);
            // Water reflections alone make the settings ready to apply.
            graphics.WaterReflectionsButton.SelectedIndex = (int)Quality_OFF_HIGH.OFF;
            Assert.True(view.ApplyButton.Enabled);
            Click(view.ApplyButton);

            // The mixer holds decibels derived from the linear slider value, not the slider value
            // itself.
            Assert.Equal(BravaNia.LinearToDecibel(0.25f), Mixer("MusicVolume"));
            Assert.Equal(BravaNia.LinearToDecibel(0f), Mixer("UIVolume"));
            Assert.Equal(Quality_Preset.CUSTOM, Options.GraphicsSettings.Preset);
            Assert.Equal(GraphicsPreset.HIGH.DrawDistance, Options.GraphicsSettings.DrawDistance);
            Assert.Equal(Quality_Shadows.LOW, Options.GraphicsSettings.ShadowQuality);
            // The LOW shadow option reaches Unity's QualitySettings as ShadowResolution.Low.
            Assert.Equal(ShadowResolution.Low, QualitySettings.shadowResolution);
            Assert.False(Highlighting());
            Assert.True(File.Exists(FilePath.OPTIONS_FILE));

            // Acts as a restart: the engine is reset and Options is reset to defaults, so the
            // values read below can only come from the options file.
            EngineLoop.Reset();
            FreshOptions();
            Options.Load();
            Assert.Equal(0.25f, Options.AudioSettings.MusicVolume);
            Assert.Equal(0f, Options.AudioSettings.UIVolume);
            Assert.Equal(Quality_Preset.CUSTOM, Options.GraphicsSettings.Preset);
            Assert.Equal(Quality_Shadows.LOW, Options.GraphicsSettings.ShadowQuality);
            Assert.Equal(Temperature.CELSIUS, Options.GeneralSettings.Temperature);
            Assert.Equal(Quality_OFF_ON.OFF, Options.GeneralSettings.ShowHighlighting);
            // Opening the menu again applies the loaded options to the mixer, QualitySettings and
            // highlighting.
            OpenOptionsMenu();
            Assert.Equal(BravaNia.LinearToDecibel(0.25f), Mixer("MusicVolume"));
            Assert.Equal(ShadowResolution.Low, QualitySettings.shadowResolution);
            Assert.False(Highlighting());
            // The sea's settings follow the world's clock and sky, which this menu scene does not hold.
            Assert.DoesNotContain(_errors, e => !e.Contains("CetoSettings.Update"));
        }

        /// <summary>A language other than English, chosen and applied from the start, keeps a new game and the way back to the main menu.</summary>
        [Fact]
        public void ALanguageChosenAndAppliedKeepsANewGameAndTheWayBackToTheMainMenu()
        {
            var host = new Host.GameHost();
            // The language is changed from the main menu before the new game starts; the file
            // checked below records fr-DEFAULT.
            WorldTests.NewGame(host, "click OptionsButton", "click LanguageButton", "click ApplyButton", "click BackButton");
            foreach (string line in new[] { "key Escape", "click QuitGamePauseButton", "click BUTTON_YES" }) host.Run(line);
            string screen = host.Run("screen");
            Assert.Contains("Label: MAIN_MENU_BUTTON_PLAY_DESC", screen);
            Assert.DoesNotContain("SubheaderLabel", screen);
            // Clicking a name that matches no button returns text that must list OptionsButton and
            // PlayButton, which shows the main menu's buttons are reachable.
            Assert.Contains("OptionsButton, PlayButton", host.Run("click nosuch"));
            Assert.Contains("\"LangPath\": \"fr-DEFAULT\"", File.ReadAllText(FilePath.OPTIONS_FILE));
        }
    
        /// <summary>
        /// Cases: no file written, an empty file, truncated JSON, text that is not JSON, and the
        /// right keys holding values of the wrong types.
        /// </summary>
        [Theory]
        [InlineData(null)]
        [InlineData("")]
        [InlineData("{\"Version\": \"1.00.00\", \"Audio\": {\"MusicVolume\": 0.1")]
        [InlineData("not json")]
        [InlineData("{\"Version\": \"x\", \"General\": 3, \"Graphics\": \"LOW\", \"Audio\": [], \"Input\": null}")]
        public void AWrongOrMissingOptionsFileGivesTheDefaults(string text)
        {
            // For null nothing is written, so the existing state of the options file is used.
            if (text != null)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(FilePath.OPTIONS_FILE));
                File.WriteAllText(FilePath.OPTIONS_FILE, text);
            }
            Options.Load();
            Assert.Equal(new AudioSettings().MusicVolume, Options.AudioSettings.MusicVolume);
            Assert.Equal(new GeneralSettings().LastSaveSlotUsed, Options.GeneralSettings.LastSaveSlotUsed);
            Assert.Equal(new InputSettings().MouseSensitivity, Options.InputSettings.MouseSensitivity);
            Assert.Equal(GraphicsPreset.MEDIUM.ShadowQuality, Options.GraphicsSettings.ShadowQuality);
            // Any of these inputs must give the defaults without a logged exception.
            Assert.Empty(_errors);
        }

        /// <summary>
        /// Pairs each preset choice with the settings that preset is expected to give.
        /// </summary>
        public static readonly TheoryData<Quality_Preset, GraphicsSettings> Presets = new TheoryData<Quality_Preset, GraphicsSettings>
        {
            { Quality_Preset.LAPTOP, GraphicsPreset.LAPTOP },
            { Quality_Preset.LOW, GraphicsPreset.LOW },
            { Quality_Preset.MEDIUM, GraphicsPreset.MEDIUM },
            { Quality_Preset.HIGH, GraphicsPreset.HIGH },
            { Quality_Preset.ULTRA, GraphicsPreset.ULTRA },
        };

        /// <summary>Choosing a preset in the graphics panel sets every single quality control to that preset's value.</summary>
        [Theory]
        [MemberData(nameof(Presets))]
        public void APresetSetsTheSingleQualities(Quality_Preset preset, GraphicsSettings expected)
        {
            var view = OpenOptionsMenu();
            Click(view.GraphicsButton);
            var graphics = Object.FindObjectOfType<UGraphicsMenuViewAdapter>();
            // Selects a different preset first so that choosing the tested one is a change: for
            // HIGH it goes LAPTOP then HIGH, and for LAPTOP it goes ULTRA then LAPTOP.
            graphics.PresetButton.SelectedIndex = (int)(preset == Quality_Preset.LAPTOP ? Quality_Preset.ULTRA : Quality_Preset.LAPTOP);
            graphics.PresetButton.SelectedIndex = (int)preset;
            Click(view.ApplyButton);
            GraphicsSettings s = Options.GraphicsSettings;
            Assert.Equal(preset, s.Preset);
            // Water quality uses the same names as the presets, so HIGH gives the water quality
            // named HIGH.
            Assert.Equal(preset.ToString(), s.WaterQuality.ToString());
            // Compares twelve settings as one tuple, so a failure shows every value side by side.
            Assert.Equal(
                (expected.DrawDistance, expected.TextureQuality, expected.ShadowQuality, expected.BillboardDensity, expected.Grass, expected.Clouds,
                 expected.WaterQuality, expected.WaterReflections, expected.Caustics, expected.AmbientOcclusion, expected.Antialiasing, expected.Bloom),
                (s.DrawDistance, s.TextureQuality, s.ShadowQuality, s.BillboardDensity, s.Grass, s.Clouds,
                 s.WaterQuality, s.WaterReflections, s.Caustics, s.AmbientOcclusion, s.Antialiasing, s.Bloom));
        }
    }
}
