// Jobs of the game's states (Prinelix.Game.State) as the menu presenters drive them: the main menu is the menu state,
// starting a game moves to its state while the level loader loads the world, and game over goes back to the main menu (GameOverPresenter, MainMenuPresenter).
using System.Collections.Generic;
using System.IO;
using Prinelix;
using Prinelix.Events;
using Prinelix.UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    public class GameStateTests : GameTest
    {
        const int Second = 60;
        readonly GameSettings _customSettings = Options.CustomSettings;

        public override void Dispose()
        {
            Options.CustomSettings = _customSettings;
            // The main menu picked slot 0 under this test's data folder: back to a cold start.
            FilePath.WORLD_FOLDER = null;
            FilePath.HEIGHTMAPS_FOLDER = null;
            base.Dispose();
        }

        /// <summary>The start's boot scene, then its main menu scene, 5 s to load.</summary>
        static MainMenuPresenter MainMenu()
        {
            Host.Scenes.Register();
            Host.Scenes.RegisterData();
            SceneManager.LoadScene(0);
            EngineLoop.Step();
            SceneManager.LoadScene(1);
            EngineLoop.Step(5 * Second);
            return Object.FindObjectOfType<MainMenuPresenter>();
        }

        /// <summary>A game going on (the main menu was left, game time runs) with the world scene's game-over screen.</summary>
        static UGameOverViewAdapter Playing()
        {
            MainMenu();
            Prinelix.Game.State = GameState.Playing;
            Time.timeScale = 1f;
            var view = Host.Scenes.GameOver(null);
            EngineLoop.Step();
            return view;
        }

        static void Die() =>
            EventManager.RaiseEvent(new GameOverEvent(new List<PlayerDeathEventData> { new PlayerDeathEventData { StatusEffects = new List<string> { "SHARK_BITE" } } }));

        [Fact]
        public void TheMainMenuIsTheMenuStateAndStartingAGameMovesToItsState()
        {
            Prinelix.Game.State = GameState.Playing;
            var menu = MainMenu();
            Assert.Equal(GameState.MainMenu, Prinelix.Game.State);
            Assert.Equal(GameState.Playing, Prinelix.Game.PreviousState);
            Assert.Equal(0f, Time.timeScale);

            menu.StartGame(GameMode.Singleplayer, GameState.NewGame, 3);
            Assert.Equal(GameState.NewGame, Prinelix.Game.State);
            Assert.Equal(GameState.MainMenu, Prinelix.Game.PreviousState);
            Assert.Equal(1f, Time.timeScale);

            // The level loader loads the world scene over the menu, and the game goes on in its new game state.
            bool loading = false;
            for (int frame = 0; frame < 20 * Second; frame++)
            {
                EngineLoop.Step();
                loading |= LevelLoader.IsLoadingScene();
            }
            Assert.True(loading);
            Assert.False(LevelLoader.IsLoadingScene());
            Assert.True(SceneManager.GetSceneByName("HomebaseV2").isLoaded);
            Assert.Equal(GameState.NewGame, Prinelix.Game.State);
        }

        [Fact]
        public void GameOverShowsItsScreenAndAKeyGoesBackToTheMainMenu()
        {
            var view = Playing();
            Die();
            EngineLoop.Step(4 * Second);
            Assert.False(view.Visible);
            EngineLoop.Step(3 * Second);
            Assert.True(view.Visible);
            Assert.False(string.IsNullOrEmpty(view.CauseOfDeathLabel.Text));

            EngineLoop.Step(5 * Second);
            Assert.Equal(GameState.Playing, Prinelix.Game.State);
            Input.Press(KeyCode.Space);
            EngineLoop.Step(5 * Second);
            Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
            Assert.Equal(GameState.MainMenu, Prinelix.Game.State);
            Assert.Equal(GameState.Playing, Prinelix.Game.PreviousState);
            Assert.True(view == null);
        }

        [Theory]
        [InlineData(EGamePermadeathMode.On, false)]
        [InlineData(EGamePermadeathMode.Off, true)]
        public void OnPermadeathGameOverDeletesTheSave(EGamePermadeathMode permadeath, bool kept)
        {
            var view = Playing();
            Options.CustomSettings = new GameSettings { Permadeath = permadeath };
            string save = SaveManager.GetSaveFilePath(Prinelix.Game.Mode);
            Directory.CreateDirectory(Path.GetDirectoryName(save));
            File.WriteAllText(save, "{}");

            Die();
            EngineLoop.Step(8 * Second);
            Assert.Equal(!kept, view.PermadeathLabel.transform.gameObject.activeSelf);
            Assert.True(File.Exists(save));
            Input.Press(KeyCode.Space);
            EngineLoop.Step();
            Assert.Equal(kept, File.Exists(save));
        }
    }
}
