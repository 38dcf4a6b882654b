// Where the game is: the main menu, loading a new or saved game, playing, paused, and the
// special scenes (intro, cinematics, map editor...). Several names mean the same state.
namespace Prinelix
{
    /// <summary>
    /// The game's state, held in <see cref="Game.State"/>. It is sent over the network as one byte,
    /// so every value stays below 256. Names that several parts of the game use for one state
    /// share its value.
    /// </summary>
    public enum GameState
    {
        /// <summary>Boot and the main menu: no game is running.</summary>
        None = 0,
        NONE = None,
        Menu = None,
        MainMenu = None,
        MAIN_MENU = None,
        IN_MENU = None,

        /// <summary>A menu shown over the main menu's paused world.</summary>
        MenuPaused = 1,

        /// <summary>A new single player game: the world is created, not loaded; the intro scene waits in it.</summary>
        NewGame = 2,
        WORLDCREATION = NewGame,
        Loaded = NewGame,

        /// <summary>A survival game going on from its save: the world is loaded from the save. The intro's end
        /// loads the next scene in this state, so the players wake at the raft.</summary>
        ContinueGame = 3,
        LoadingNextScene = ContinueGame,
        GameSurvival = ContinueGame,
        LoadGame = ContinueGame,
        PLAYING = ContinueGame,
        Playing = ContinueGame,
        Game = ContinueGame,
        GAME = ContinueGame,
        RUNNING = ContinueGame,
        GamePlay = ContinueGame,
        Survival = ContinueGame,

        /// <summary>The game is paused in play.</summary>
        GamePaused = 4,
        PAUSED = GamePaused,

        /// <summary>A new local co-op game.</summary>
        GameSurvivalCooperative = 5,

        /// <summary>A game scene is loading.</summary>
        LOADING_GAME = 6,
        PRE_GAME = LOADING_GAME,

        /// <summary>The intro cutscene plays.</summary>
        Intro = 9,
        INTRO = Intro,

        /// <summary>A cinematic plays.</summary>
        Cinematic = 10,

        /// <summary>A power-up plays its own music.</summary>
        Powerup = 11,

        /// <summary>A scripted happening runs in the loaded scene; loading does nothing more.</summary>
        Happening = 12,

        /// <summary>The tutorial scene.</summary>
        Tutorial = 13,

        /// <summary>Joining a multiplayer game.</summary>
        Multiplayer = 14,

        /// <summary>Sandbox play.</summary>
        Sandbox = 15,

        /// <summary>Recording (no audio manager).</summary>
        Recorder = 16,

        /// <summary>A new world is registered from the cartographer.</summary>
        Registering = 17,

        /// <summary>The cartographer (world map) menu.</summary>
        CartographerMenu = 18,

        /// <summary>The map editor.</summary>
        MapEditor = 19,
    }
}
