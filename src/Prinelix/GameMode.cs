// How the game is played: alone, in local co-op on one machine, or as the server or a client of a
// multiplayer session. Several names mean the same mode.
namespace Prinelix
{
    /// <summary>
    /// The game's mode, held in <see cref="Game.Mode"/>. It also names the save file (see
    /// <see cref="FilePath.GetSaveFileExtension"/>). Names that several parts of the game use for
    /// one mode share its value. The player-facing choice is <see cref="EGameMode"/>.
    /// </summary>
    public enum GameMode
    {
        /// <summary>One player on this machine.</summary>
        SinglePlayer = 0,
        Singleplayer = SinglePlayer,
        Single = SinglePlayer,
        STANDALONE = SinglePlayer,
        Survival = SinglePlayer,

        /// <summary>The tutorial, one player.</summary>
        TutSinglePlayer = 1,

        /// <summary>Local co-op, two players on one machine.</summary>
        LocalCoop2P = 2,
        Cooperative = LocalCoop2P,

        /// <summary>Local co-op, three players.</summary>
        LocalCoop3P = 3,

        /// <summary>Local co-op, four players.</summary>
        LocalCoop4P = 4,

        /// <summary>Co-op with creative rules, played offline.</summary>
        CoopWithCreativeMode = 5,

        /// <summary>Classic co-op, played offline.</summary>
        CoopClassic = 6,

        /// <summary>This peer hosts a multiplayer session.</summary>
        MultiplayerServer = 7,
        HostGame = MultiplayerServer,
        MULTI = MultiplayerServer,
        Multiplayer = MultiplayerServer,

        /// <summary>This peer joined a multiplayer session.</summary>
        MultiplayerClient = 8,
        Client = MultiplayerClient,
        Cooperative_LobbyHidden = MultiplayerClient,

        /// <summary>World save of the cartographer.</summary>
        World = 9,

        /// <summary>Race save.</summary>
        Race = 10,

        /// <summary>Tycoon save.</summary>
        Tycoon = 11,

        /// <summary>Campaign save.</summary>
        Campaign = 12,
    }
}
