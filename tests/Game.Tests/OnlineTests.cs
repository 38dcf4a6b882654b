// Jobs of the online services: the account service the game starts on (offline: NoOnlineServices), the achievements and
// statistics that count and unlock through it, hosting a session from the create-session menu on the Bolt stand-in (its
// world and the quit back to the menu), and the lobby; the online check asks a listener on this machine there.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using System.Reflection;
using Photon.Bolt;
using Photon.Bolt.Matchmaking;
using Prinelix;
using Prinelix.AccountServices;
using Prinelix.Events;
using Prinelix.Obfuscated.Users;
using Prinelix.UI;
using Renmelia;
using UdpKit;
using UnityEngine;
using Xunit;
using PGame = Prinelix.Game;

namespace Game.Tests
{
    public class OnlineTests : GameTest
    {
        /// <summary>
        /// Every message that the engine logs as an error or an exception during a test lands here,
        /// from the handler that the constructor adds, so that a test can assert it empty. Such a
        /// log does not fail a test by itself.
        /// </summary>
        readonly List<string> _errors = new List<string>();

        /// <summary>
        /// xUnit makes a new instance for each test, so this runs before every test. It resets the
        /// account service, statistics, save slot, mode and state that earlier tests in the same
        /// run may have changed.
        /// </summary>
        public OnlineTests()
        {
            // The account service and its user live for the whole run: each test starts on the offline one, counting from 0.
            GAccountService.Set(NoOnlineServices.Instance);
            var stats = NoOnlineServices.Instance.LocalUser.UserStats;
            stats.SessionStats = new Stats();
            stats.Rebase();
            // The totals are replaced last, after Rebase, so they start from 0 whatever Rebase
            // carried over from the fresh session.
            stats.TotalStats = new Stats();
            // The save-slot test switches to slots 1 and 2. Statistics are kept per slot, so every
            // other test goes back to slot 0.
            Options.GeneralSettings.LastSaveSlotUsed = 0;
            PGame.Mode = GameMode.SinglePlayer;
            PGame.State = GameState.None;
            // Only Error and Exception entries are kept; warnings and plain logs are ignored.
            Application.logMessageReceived += (message, trace, type) => { if (type == LogType.Exception || type == LogType.Error) _errors.Add(message); };
        }

        public override void Dispose()
        {
            // The account-service theory installs a FailingService, so the offline service is put
            // back before the base class tears the rest down.
            GAccountService.Set(NoOnlineServices.Instance);
            base.Dispose();
        }

        /// <summary>
        /// GetField with DeclaredOnly is asked of each type from the runtime type up to object,
        /// because a private field declared on a base class is not found through the derived type.
        /// The most derived match wins. When no type declares the name, MissingFieldException is
        /// thrown; a field of another type fails at the cast.
        /// </summary>
        static T Field<T>(object target, string name)
        {
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
                if (f != null) return (T)f.GetValue(target);
            }
            throw new MissingFieldException(target.GetType().Name, name);
        }

        /// <summary>
        /// This is the message text of every dialogue box in the scene. Tests compare it with an
        /// error key, or expect it empty when no error was shown.
        /// </summary>
        static string[] Dialogs() => UnityEngine.Object.FindObjectsOfType<DialogueBoxViewAdapter>().Select(d => d.Message.Text).ToArray();

        /// <summary>The start: boot scene, a key on the title screen, the main menu.</summary>
        static Host.GameHost Start()
        {
            var host = new Host.GameHost();
            // Start boots the first scene; the Return key then passes the title screen, so the
            // main menu is up when the host is returned.
            host.Start();
            host.Run("key Return");
            return host;
        }

        static MainMenuPresenter MainMenu()
        {
            // The host is not kept; the presenter is found in the scene that the start loaded.
            Start();
            return UnityEngine.Object.FindObjectOfType<MainMenuPresenter>();
        }

        /// <summary>Steps frames until the condition holds; an await on the network goes on in real time.</summary>
        static void StepUntil(Func<bool> condition)
        {
            var clock = System.Diagnostics.Stopwatch.StartNew();
            // After 10 seconds of wall time the loop gives up without failing, and the caller's
            // assertions decide. The 2 ms sleep gives the network work time to progress between
            // frames.
            while (!condition() && clock.ElapsedMilliseconds < 10000)
            {
                EngineLoop.Step();
                System.Threading.Thread.Sleep(2);
            }
        }

        /// <summary>The local player of a game in play, with the world's managers its achievements listen to.</summary>
        static Player PlayerInGame(GameState state = GameState.Survival)
        {
            PGame.Mode = GameMode.SinglePlayer;
            PGame.State = state;
            // These are the managers and world components that the achievements listen through; no
            // scene is loaded for them.
            Host.SceneWiring.Create("Managers", null, typeof(EventManager));
            Host.SceneWiring.Create("World", null, typeof(StrandedWorld), typeof(GameTime), typeof(GameCalendar));
            Host.Scenes.TutorialObjectives(Host.SceneWiring.Create("Tutorial", null, typeof(Tutorial)).GetComponent<Tutorial>());
            var player = Host.SceneWiring.Create("Player", null, typeof(Player)).GetComponent<Player>();
            // Id 0 is the id that the tests' AddStatsEvent names; an event for id 1 stands for
            // another player.
            player.Id = 0;
            // As Player.Initialize does for it.
            player.Achievements.SetPlayer(player);
            EngineLoop.Step();
            return player;
        }

        static bool Achieved(Player player, EAchievement achievement) =>
            player.Achievements.Save().GetField("achieved").Children[(int)achievement].GetValue<bool>();

        /// <summary>
        /// The service is read on each use, so this follows whatever account service is installed
        /// at the time.
        /// </summary>
        static Stats Session => GAccountService.Get().LocalUser.UserStats.SessionStats;

        // ---- the jobs ----

        [Fact]
        public void OfflineTheGameStartsOnTheLocalAccountAndOpensTheMainMenu()
        {
            var menu = MainMenu();

            Assert.IsType<NoOnlineServices>(GAccountService.Get());
            var view = Field<MainMenuViewAdapterBase>(menu, "_view");
            Assert.True(view.Visible);
            Assert.True(view.CanvasGroup.Interactable);
            // "Player 1" is the name that the offline local user shows.
            Assert.Equal("Player 1", view.UserNameLabel.Text);
            Assert.Empty(Dialogs());
            Assert.Empty(_errors);
        }

        [Fact]
        public void AchievementsAndStatisticsCountAndUnlockThroughTheAccountService()
        {
            var player = PlayerInGame();
            var trophy = new GameObject("Trophy").AddComponent<AchievementAwarder>();
            // The awarder's achievement is set through its private field, to CALL_ME_AHAB.
            typeof(AchievementAwarder).GetField("_achievement", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(trophy, EAchievement.CALL_ME_AHAB);

            // One fish for player 0 unlocks FISHING_SEASON_IS_OPEN but not THE_SEAS_HARVEST. The
            // awarder then unlocks its own achievement independently.
            EventManager.RaiseEvent(new AddStatsEvent(0, new Stats { FishFished = 1 }));
            trophy.AwardTrophy(player);
            EngineLoop.Step();

            Assert.Equal(1, Session.FishFished);
            Assert.True(Achieved(player, EAchievement.FISHING_SEASON_IS_OPEN));
            Assert.False(Achieved(player, EAchievement.THE_SEAS_HARVEST));
            Assert.True(Achieved(player, EAchievement.CALL_ME_AHAB));

            // Nine more reach the goal of ten.
            EventManager.RaiseEvent(new AddStatsEvent(0, new Stats { FishFished = 9 }));
            // The session count goes from 1 to 10 (1 + 9), which reaches THE_SEAS_HARVEST's goal.
            EngineLoop.Step();
            Assert.Equal(10, Session.FishFished);
            Assert.True(Achieved(player, EAchievement.THE_SEAS_HARVEST));
        }

        /// <summary>A stand-in for the online check's endpoint on this machine, answering 204 to every request; the check
        /// is pointed at it until the listener is disposed.</summary>
        sealed class Endpoint : IDisposable
        {
            /// <summary>
            /// Port 0 lets the system pick a free port, which is read back once the listener has
            /// started.
            /// </summary>
            readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);

            public Endpoint()
            {
                _listener.Start();
                Environment.SetEnvironmentVariable("GAME_CONNECTIVITY_URL", $"http://127.0.0.1:{((IPEndPoint)_listener.LocalEndpoint).Port}/");
                // The accept loop runs on a pool thread. When Dispose stops the listener, the
                // pending accept fails and the loop ends with it.
                Task.Run(async () =>
                {
                    while (true)
                        using (var client = await _listener.AcceptTcpClientAsync())
                        {
                            var stream = client.GetStream();
                            // One read of up to 4096 bytes takes the request without parsing it.
                            // Each client then gets the same 204 answer, and the using block
                            // closes that client's connection.
                            await stream.ReadAsync(new byte[4096]);
                            await stream.WriteAsync(System.Text.Encoding.ASCII.GetBytes("HTTP/1.1 204 No Content\r\nConnection: close\r\n\r\n"));
                        }
                });
            }

            public void Dispose()
            {
                // The variable is cleared before the listener stops. Later tests without an
                // Endpoint then find no listener, which is what the offline create test relies on.
                Environment.SetEnvironmentVariable("GAME_CONNECTIVITY_URL", null);
                _listener.Stop();
            }
        }

        [Fact]
        public void HostingFromTheCreateSessionMenusCreateButtonStartsTheOnePeerSessionWhoseWorldQuitsBackToTheMenu()
        {
            // "using var" keeps the listener and the URL in place until the method returns.
            using var endpoint = new Endpoint();
            var host = Start();
            var menu = UnityEngine.Object.FindObjectOfType<MainMenuPresenter>();
            var create = Field<CreateSessionMenuPresenter>(menu, "_createSessionMenuPresenter");
            var lobby = Field<LobbyMenuPresenter>(menu, "_lobbyMenuPresenter");
            var view = Field<CreateSessionMenuViewAdapterBase>(create, "_view");

            // Play Online, Host (no multiplayer save: straight to a new game's session), a name, Create.
            Assert.Equal("clicked PlayOnlineButton", host.Run("click PlayOnlineButton"));
            Assert.Equal("clicked PlayOnlineHostButton", host.Run("click PlayOnlineHostButton"));
            Assert.True(view.Visible);
            host.Run("type Castaways");
            Assert.Equal("clicked CreateButton", host.Run("click CreateButton"));

            // This process is the server of a multiplayer session, not a single-player Bolt run.
            Assert.True(BoltNetwork.IsServer);
            Assert.False(BoltNetwork.IsSinglePlayer);
            Assert.Equal(GameMode.MultiplayerServer, PGame.Mode);
            var token = MultiplayerMng.GetSessionToken();
            // The name is the text that was typed, and the session id is the one the game recorded
            // for its session.
            Assert.Equal("Castaways", token.Name);
            Assert.Equal(PGame.MultiplayerSessionName, token.SessionId);
            Assert.NotNull(PlayerRegistry.LocalPeer);
            // The hosting peer is the local one, with id 0.
            Assert.Equal(0, PlayerRegistry.LocalPeer.Id);
            Assert.False(view.Visible);
            Assert.Empty(Dialogs());

            // The lobby is a Bolt listener too: the session list reached it, and its filter lists the session.
            var received = Field<Map<Guid, UdpSession>>(lobby, "_phothonSessionList");
            var listed = lobby.FilterSessionList(received);
            Assert.Equal("Castaways", Assert.Single(listed).GetToken().Name);
            Assert.Empty(_errors);

            // Start (without the other players) loads the world with this process as its host; the pause menu's quit
            // goes back to the menu and ends the session.
            host.Run("click StartButton");
            // OK on the dialog after Start loads the intro. Escape then skips it to the home base,
            // while the process stays the server.
            Assert.Contains("Scene: Intro", host.Run("click BUTTON_OK"));
            Assert.Contains("Scene: HomebaseV2", host.Run("key Escape"));
            Assert.True(BoltNetwork.IsServer);
            host.Run("key Escape");
            host.Run("click QuitGamePauseButton");
            // Confirming the quit returns to the main menu, and Bolt is no longer running.
            Assert.Contains("Scene: MainMenu", host.Run("click BUTTON_YES"));
            Assert.False(BoltNetwork.IsRunning);
        }

        [Fact]
        public void JoinOpensTheLobbyWhichListsNoSessionAndAWrongCodeAnswersItsError()
        {
            using var endpoint = new Endpoint();
            var host = Start();
            var lobby = Field<LobbyMenuPresenter>(UnityEngine.Object.FindObjectOfType<MainMenuPresenter>(), "_lobbyMenuPresenter");

            host.Run("click PlayOnlineButton");
            host.Run("click PlayOnlineJoinButton");
            Assert.True(Field<ULobbyMenuViewAdapter>(lobby, "_view").Visible);
            // This process is the only peer: no session reached the lobby.
            Assert.Empty(lobby.FilterSessionList(Field<Map<Guid, UdpSession>>(lobby, "_phothonSessionList")));

            host.Run("click EnterCodeButton");
            host.Run("type 0wrongcode");
            host.Run("click BUTTON_OK");
            // The code entry's OK shows the wrong-code message, and nothing is logged as an error.
            Assert.Contains("Message: WRONG_CODE_MESSAGE", host.Run("screen"));
            Assert.Empty(_errors);

            // Back, and Join again: a connection lost on this visit (Bolt's callback) is answered with the error too.
            host.Run("click BUTTON_OK");
            host.Run("click BackButton");
            host.Run("click PlayOnlineJoinButton");
            // Bolt's disconnect callback is invoked directly, with no connection behind it. The
            // lobby answers it with the connecting error.
            UnityEngine.Object.FindObjectOfType<MultiplayerMng>().Disconnected(null);
            Assert.Contains("PLAY_ONLINE_MENU_CREATE_SESSION_CREATING_ERROR_CONNECTING", Dialogs());
        }

        // ---- the rules they rest on ----

        [Fact]
        public void OfflineTheCreateButtonShowsTheConnectionErrorAndStartsNoSession()
        {
            var menu = MainMenu();
            var create = Field<CreateSessionMenuPresenter>(menu, "_createSessionMenuPresenter");
            var view = Field<CreateSessionMenuViewAdapterBase>(create, "_view");
            // The menu is shown for player 0 without the Play Online clicks. No Endpoint is
            // created, so the online check finds no listener.
            create.Show(Rewired.ReInput.players.GetPlayer(0));

            view.CreateButton.PerformClick();
            // StepUntil waits for the error dialog. The 60 further frames give any session start a
            // chance to begin, so the assertions below show that none did.
            StepUntil(() => DialogueBox.Notifying);
            EngineLoop.Step(60);

            // Exactly one dialog is shown, with the connecting error.
            Assert.Equal(new[] { "PLAY_ONLINE_MENU_CREATE_SESSION_CREATING_ERROR_CONNECTING" }, Dialogs());
            Assert.False(BoltNetwork.IsRunning);
            Assert.Null(BoltMatchmaking.CurrentSession);
            // The create-session menu stays open behind the error.
            Assert.True(view.Visible);
        }

        /// <summary>An account service that is not ready, or whose login fails.</summary>
        class FailingService : IAccountService, IAuthenticationHandler
        {
            public bool Initialized { get; set; }
            /// <summary>
            /// The value handed to the login callback.
            /// </summary>
            public int LoginResult;
            public string Name => "Test service";
            public AccountUser LocalUser { get; } = new SimpleAccountUser("Someone");
            /// <summary>
            /// LoggedIn is false whatever Initialized and LoginResult are.
            /// </summary>
            public bool LoggedIn => false;
            /// <summary>
            /// The callback is called at once, on the caller's thread, with LoginResult.
            /// </summary>
            public void Login(Action<AuthCallbackInfo> callback) => callback(new AuthCallbackInfo { Result = LoginResult });
            public IAuthenticationHandler GetAuthenticationHandler() => this;
            public IAchievementsHandler GetAchievementsHandler() => NoAchievementsHandler.Instance;
            public ILeaderboardHandler GetLeaderboardsHandler() => NoLeaderboardHandler.Instance;
        }

        /// <summary>
        /// The first case is a service that is not initialized. The second is initialized, but its
        /// login reports 0x2A. StartsWith allows more text after the error key.
        /// </summary>
        [Theory]
        [InlineData(false, 0, "MAIN_MENU_DB_ERROR_INITIALIZE_DRM_DESC")]
        [InlineData(true, 0x2A, "MAIN_MENU_DB_ERROR_AUTHENTICATE_DESC")]
        public void AnAccountServiceThatIsNotReadyOrRefusesTheLoginStopsTheStartWithAnError(bool initialized, int loginResult, string error)
        {
            GAccountService.Set(new FailingService { Initialized = initialized, LoginResult = loginResult });

            var menu = MainMenu();

            Assert.StartsWith(error, Assert.Single(Dialogs()));
            // The start stops at the dialog: the main menu's view is never shown.
            Assert.False(Field<MainMenuViewAdapterBase>(menu, "_view").Visible);
        }

        [Theory]
        [InlineData(1, GameState.Survival, false)]   // another player's stats
        [InlineData(0, GameState.Survival, true)]    // on an island of a user's map: cheating
        [InlineData(0, GameState.NewGame, false)]    // not in play: the achievements do not listen
        public void StatsAreNotCountedForAnotherPlayerWhenCheatingOrOutOfPlay(int playerId, GameState state, bool onUserMap)
        {
            var player = PlayerInGame(state);
            if (onUserMap)
            {
                // The only zone of the world becomes a user-map island at the player's position,
                // which replaces the world's private zone array.
                var zone = new GameObject("UserIsland").AddComponent<Zone>();
                zone.IsUserMap = true;
                zone.transform.position = player.transform.position;
                typeof(StrandedWorld).GetField("_zones", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(StrandedWorld.Instance, new[] { zone });
            }

            // In each case neither statistic is counted, and neither achievement unlocks.
            EventManager.RaiseEvent(new AddStatsEvent(playerId, new Stats { FishFished = 1, IslandsHopped = 1 }));
            EngineLoop.Step();

            Assert.Equal(0, Session.FishFished);
            Assert.Equal(0, Session.IslandsHopped);
            Assert.False(Achieved(player, EAchievement.FISHING_SEASON_IS_OPEN));
            Assert.False(Achieved(player, EAchievement.ISLAND_HOPPER));
        }

        [Theory]
        [InlineData(GameMode.SinglePlayer, 1)]       // any call counts offline, even without a player
        [InlineData(GameMode.MultiplayerServer, 0)]  // online only the owning player's call counts
        public void ATrophyAwardsItsAchievementOnceAndOnlineOnlyForItsOwner(GameMode mode, int unlocks)
        {
            // The mode is set before the event manager and the awarder exist.
            PGame.Mode = mode;
            new GameObject("Managers").AddComponent<EventManager>();
            var trophy = new GameObject("Trophy").AddComponent<AchievementAwarder>();
            int raised = 0;
            // Each AchievementUnlockEvent raised is counted.
            EventManager.EventDelegate<AchievementUnlockEvent> count = e => raised++;
            EventManager.AddListener(count);

            trophy.AwardTrophy(null);
            // A second award on the same awarder is made, so an offline count of 1 shows that it
            // awards once. Online, a null player is not the owner, so nothing is raised.
            trophy.AwardTrophy(null);

            // The listener is removed before the assertion, so a failure does not leave it
            // registered for later tests.
            EventManager.RemoveListener(count);
            Assert.Equal(unlocks, raised);
        }

        [Fact]
        public void SessionGainsReachTheTotalsOnceAndStayWithTheirSaveSlot()
        {
            var stats = GAccountService.Get().LocalUser.UserStats;
            // Slot 1 is used, so that slot 2 can be shown to start empty.
            Options.GeneralSettings.LastSaveSlotUsed = 1;
            stats.SessionStats.FishFished = 3;

            // What a save does (RemoteStatsEventsListener on SaveManager.PreSave): save, rebase, push (rebases again).
            RemoteStatsEventsListener.SaveSessionStats();
            RemoteStatsEventsListener.SaveGlobalStats();
            RemoteStatsEventsListener.PushGlobalStatsToRemotes();
            // The 3 session fish reach the totals once, although both the save and the push
            // rebase.
            Assert.Equal(3, stats.TotalStats.FishFished);

            // The next run loads the slot: the loaded session is not added to the totals again.
            var next = new AccountUserStats();
            next.Load();
            next.SessionStats.FishFished += 2;
            // The loaded slot holds 3 in its session and 3 in its totals. Adding 2 and rebasing
            // gives 5, not 8, because the loaded 3 is not counted again.
            next.Rebase();
            Assert.Equal(5, next.TotalStats.FishFished);

            Options.GeneralSettings.LastSaveSlotUsed = 2;
            var otherSlot = new AccountUserStats();
            otherSlot.Load();
            // Nothing was saved to slot 2, so both its totals and its session read 0.
            Assert.Equal(0, otherSlot.TotalStats.FishFished);
            Assert.Equal(0, otherSlot.SessionStats.FishFished);
        }

        /// <summary>Hosts a session with this token, as the create-session menu does after its online check.</summary>
        static void HostSession(MultiplayerTokens.Session token)
        {
            // The multiplayer manager is created as a bare object; the mode must be server before
            // connecting.
            Host.SceneWiring.Create("Multiplayer", null, typeof(MultiplayerMng));
            PGame.Mode = GameMode.MultiplayerServer;
            // The session is joined only from the cloud connection's callback, with region 0. The
            // 10 frames let both steps finish.
            MultiplayerMng.ConnectToCloud(0, () => MultiplayerMng.ConnectToSession(token.SessionId, token));
            EngineLoop.Step(10);
        }

        [Fact]
        public void TheSessionTokenComesBackFromTheSessionAsTheHostWroteIt()
        {
            // Every field is given a value that differs from its default, so that the JSON
            // comparison below covers them all.
            var token = new MultiplayerTokens.Session
            {
                SessionId = "4f1d", RegionIndex = 5, Name = "Castaways", IsPrivate = true, IsBusy = true, IsOccupied = false,
                TimePlayed = 125.5f, DaysSurvived = 12, IslandsHopped = 3, IslandsExplored = 4, FishFished = 9, EnemiesKilled = 2,
                ItemsCrafted = 40, QuickestScape = 7.25f, AnimalsTrapped = 1, HasUgc = true
            };

            HostSession(token);

            var read = BoltMatchmaking.CurrentSession.GetToken();
            // The token read back is a separate object. Equal JSON means that every serialized
            // field survived the trip through the session.
            Assert.NotSame(token, read);
            Assert.Equal(Newtonsoft.Json.JsonConvert.SerializeObject(token), Newtonsoft.Json.JsonConvert.SerializeObject(read));
            // With IsBusy set, the token is not joinable.
            Assert.False(read.IsJoinable());
        }

        [Fact]
        public void AHostInItsQuitDialogStaysListedAsBusyAndCannotBeJoined()
        {
            HostSession(new MultiplayerTokens.Session { SessionId = "4f1d", Name = "Castaways" });
            var session = BoltMatchmaking.CurrentSession;
            var lobby = Host.SceneWiring.Create("Lobby", null, typeof(LobbyMenuPresenter)).GetComponent<LobbyMenuPresenter>();

            // What the pause menu's quit button does while its dialog is open.
            MultiplayerMng.UpdateSessionToken_IsBusy(true);
            EngineLoop.Step();

            // A one-entry map holding this session is passed to the filter, so the lobby still
            // lists it.
            var token = Assert.Single(lobby.FilterSessionList(new Map<Guid, UdpSession>().Add(session.Id, session))).GetToken();
            Assert.True(token.IsBusy);
            Assert.False(token.IsJoinable());
            Assert.StartsWith("[", token.GetCosmeticName());
            // The cosmetic name keeps the session's name after a bracketed prefix.
            Assert.EndsWith("]Castaways", token.GetCosmeticName());
        }

        [Theory]
        [InlineData(1, MultiplayerTokens.Session.SessionPlatform.PC)]    // another version of the game
        [InlineData(0, MultiplayerTokens.Session.SessionPlatform.PS4)]   // another platform
        public void TheLobbyLeavesOutSessionsOfAnotherVersionOrPlatform(int versionStep, MultiplayerTokens.Session.SessionPlatform platform)
        {
            HostSession(new MultiplayerTokens.Session
            {
                SessionId = "4f1d", Name = "Castaways", Platform = platform, Version = (ushort)(BuildInformation.MultiplayerVersion + versionStep)
            });
            var session = BoltMatchmaking.CurrentSession;
            var lobby = Host.SceneWiring.Create("Lobby", null, typeof(LobbyMenuPresenter)).GetComponent<LobbyMenuPresenter>();

            Assert.Null(session.GetToken());
            // With no readable token, the lobby filter leaves the session out.
            Assert.Empty(lobby.FilterSessionList(new Map<Guid, UdpSession>().Add(session.Id, session)));
        }
    }
}
