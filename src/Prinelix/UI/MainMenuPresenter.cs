/*
 * Runs both the title screen and the in-game pause menu from one MonoBehaviour. Awake wires the
 * child menu presenters, button clicks and Rewired events, then starts Initialize_Sequence. That
 * sequence checks file permissions, waits for the account service to initialize, log in and return
 * user info, loads options and runs Load_Sequence, which selects the save slot, loads or creates
 * the world and shows the menu. Show and Hide undo each other's steps: time scale, controller
 * maps, the player's busy count and the PlayerConnectedEvent listener. Starting a game ends in
 * StartGame, posted to peers first by ReplicatedStartGame when hosting; quitting ends in
 * QuitToMenu, which closes the session.
 */
using System.Collections.Generic;
using UnityEngine;
using MEC;
using Prinelix.AccountServices;
using Prinelix.Language;
using Steamworks;
using Newtonsoft.Json;
using Prinelix.Events;
using System.IO;
using Selectable = UnityEngine.UI.Selectable;
using Prinelix.Serialization;
using Prinelix.Terrain;
using Prinelix.Utilities;
using Prinelix.Obfuscated.Users;
using System.Linq;
using System;
using BinaryEncoding = System.Text.Encoding;
using UnityTexture = UnityEngine.Texture2D;
using UnityTextureFormat = UnityEngine.TextureFormat;
using UInput = UnityEngine.Input;
using Prinelix.UI;
using Rewired;
using Renmelia;

namespace Prinelix.UI
{
	using Player = global::Rewired.Player;
	/// <summary>
	/// Main menu presenter.
	/// </summary>
	public class MainMenuPresenter : MonoBehaviour
	{
		#region Fields
		
		/// <summary>
		/// Assigned by Show and read by the nested replication messages, which call StartGame and
		/// QuitToMenu on the presenter through Instance.
		/// </summary>
		private static MainMenuPresenter		_Instance;
		
		/// <summary>
		/// Static, so it outlives the scene loads that follow a game start; set when the
		/// cartographer makes a new world, read by StartNewGame to skip the randomize dialog, and
		/// cleared only by QuitToMenu.
		/// </summary>
		private static bool						NEW_RANDOM_WORLD_CREATED;
		
		/// <summary>
		/// The loading screen presenter.
		/// </summary>
		[SerializeField]
		private LoadingScreenPresenter			_loadingScreenPresenter;
		
		/// <summary>
		/// The new game menu presenter.
		/// </summary>
		[SerializeField]
		private NewGameMenuPresenter			_newGameMenuPresenter;
		
		/// <summary>
		/// The change save slot menu presenter.
		/// </summary>
		[SerializeField]
		private ChangeSaveSlotMenuPresenter		_changeSaveSlotPresenter;
		
		/// <summary>
		/// The options menu presenter.
		/// </summary>
		[SerializeField]
		private OptionsMenuPresenter			_optionsMenuPresenter;
		
		/// <summary>
		/// The cartographer menu presenter.
		/// </summary>
		[SerializeField]
		private CartographerMenuPresenter		_cartographerMenuPresenter;
		
		/// <summary>
		/// The leaderboards menu presenter.
		/// </summary>
		[SerializeField]
		private LeaderboardsMenuPresenter	 	_leaderboardsMenuPresenter;
		
		/// <summary>
		/// The create session menu presenter.
		/// </summary>
		[SerializeField]
		private CreateSessionMenuPresenter		_createSessionMenuPresenter;
		
		/// <summary>
		/// The lobby menu presenter.
		/// </summary>
		[SerializeField]
		private LobbyMenuPresenter				_lobbyMenuPresenter;
		
		/// <summary>
		/// The main menu track.
		/// </summary>
		[SerializeField]
		private AudioSource						_mainMenuTrack;
		
		/// <summary>
		/// The pause menu track.
		/// </summary>
		[SerializeField]
		private AudioSource						_pauseMenuTrack;
		
		//HIDDEN
		/// <summary>
		/// The current sub screen.
		/// </summary>
		private MainMenuScreen					_currentSubScreen;
		/// <summary>
		/// The view.
		/// </summary>
		[SerializeField]
		private MainMenuViewAdapterBase			_view;
		
		/// <summary>
		/// The current player input.
		/// </summary>
		private Player							_currentPlayerInput;
		
		/// <summary>
		/// Set by QuitToMenu and never cleared here; while true the escape delegate ignores every
		/// press, so the menu can't be reopened during the quit fade.
		/// </summary>
		private bool							_suspend;
		/// <summary>
		/// True between a child presenter's ShowView and HideView events; it blocks escape from
		/// toggling the pause menu under an open sub-panel.
		/// </summary>
		private bool							_childPanelOpen;
		/// <summary>
		/// Read only by StartScene, where it must be true, along with the GameSurvival state, for
		/// the custom-texture fade to be used.
		/// </summary>
		private bool							_customBgd;
		/// <summary>
		/// Map id the player had active when the pause menu opened; Hide re-enables it, except that
		/// 9 is replaced with 0.
		/// </summary>
		private int								_mapBeforePaused;
		/// <summary>
		/// Seconds TimeOut_Sequence waits before it invokes the join dialog's timeout callback.
		/// </summary>
		private const float						SESSION_TIMEOUT = 30f;
		#endregion

		#region In-game Use
		
		/// <summary>
		/// True only while the menu is open over a running game (Game.State not None); Show sets it
		/// and Hide clears it, and Show uses it to decide whether the lobby code group appears.
		/// </summary>
		private bool	_isGamePaused;
		/// <summary>
		/// The player wants to continue a multiplayer game. The host is required to load the same save before the guest is presented with a list of actions.
		/// The host is obligated to continue a game.
		/// </summary>
		[HideInInspector] public bool ContinuingMultiplayerGame;
		
		#endregion
		
		#region Properties
		
		/// <summary>
		/// Show assigns the live presenter here; the replication messages rely on it being set
		/// before they arrive.
		/// </summary>
		public static MainMenuPresenter Instance { get { return _Instance != null ? _Instance : _Instance = new MainMenuPresenter(); } set { _Instance = value; } }
		
		public LoadingScreenPresenter LoadingScreenPresenter { get { return _loadingScreenPresenter; } }
		
		public bool IsGamePaused { get { return _isGamePaused; } }
		
		#endregion
		
		#region Unity Methods
		
		/// <summary>
		/// Awake this instance.
		/// </summary>
		void Awake()
		{
			//Version label
			Debug.Log("Stranded Deep Version: " + BuildInformation.GetPrettyString());
		
			//reset the world
			Game.State = GameState.None;
			// Caps the frame rate at 60 for the menu; Initialize_Sequence later applies the fixed
			// frame rate and vsync from the loaded options.
			Application.targetFrameRate = 60;
			QualitySettings.SetQualityLevel(QualitySettings.names.Length);

			// The view stays hidden until Load_Sequence calls Show, so no button can be used
			// during startup.
			_view.Hide();
			
			// Each child presenter receives the shared view before any of its events are
			// subscribed; the leaderboards and lobby presenters are only subscribed, not
			// initialized here.
			_newGameMenuPresenter.Initialize(_view);
			_changeSaveSlotPresenter.Initialize(_view);
			_optionsMenuPresenter.Initialize(_view);
			_cartographerMenuPresenter.Initialize(_view);
			_createSessionMenuPresenter.Initialize(_view);
			
			// Every child menu's ShowView and HideView route to the same pair of handlers, which
			// hide the main buttons and set _childPanelOpen while any child is open.
			_newGameMenuPresenter.ShowView 				+= MenuPresenter_ShowView;
			_newGameMenuPresenter.HideView 				+= MenuPresenter_HideView;
			_newGameMenuPresenter.StartCallback 		+= StartNewGame;
			_newGameMenuPresenter.StartMultiplayerContinueCallback += StartContinueGame;
			_changeSaveSlotPresenter.ShowView 			+= MenuPresenter_ShowView;
			_changeSaveSlotPresenter.HideView 			+= MenuPresenter_HideView;
			_changeSaveSlotPresenter.SlotChanged		+= ChangeSaveSlotMenuPresenter_SlotChanged;
			_optionsMenuPresenter.ShowView 				+= MenuPresenter_ShowView;
			_optionsMenuPresenter.HideView 				+= MenuPresenter_HideView;
			_cartographerMenuPresenter.ShowView		 	+= MenuPresenter_ShowView;
			_cartographerMenuPresenter.HideView 		+= MenuPresenter_HideView;
			_cartographerMenuPresenter.CreatedNewWorld 	+= CartographerMenuPresenter_CreatedNewWorld;
			_leaderboardsMenuPresenter.ShowView 		+= MenuPresenter_ShowView;
			_leaderboardsMenuPresenter.HideView 		+= MenuPresenter_HideView;
			_createSessionMenuPresenter.ShowView 		+= MenuPresenter_ShowView;
			_createSessionMenuPresenter.HideView 		+= MenuPresenter_HideView;
			_lobbyMenuPresenter.ShowView 				+= MenuPresenter_ShowView;
			_lobbyMenuPresenter.HideView 				+= MenuPresenter_HideView;
			
			// Lets a disconnect of the second controller in cooperative mode hand the open menu
			// back to player 0.
			ReInput.ControllerDisconnectedEvent 		+= Rewired_OnControllerDisconnected;
			
			// Deleting a save changes which continue buttons appear and what stats show, so both
			// are refreshed.
			SaveManager.DeletedSaveFile 				+= SaveManager_DeletedSaveFile;

			CheckBuildVersion();
			
			SetControlEvents();
			SubscribeToInputEvents();
			// The leaderboards button is always hidden here, so its click handler is reached only
			// if something re-activates it.
			_view.LeaderboardsButton.transform.gameObject.SetActive(false);

			// Game mode is reset to single player on every load of this presenter, before the
			// startup sequence runs.
			Game.Mode = GameMode.Singleplayer;
			Timing.RunCoroutine(Initialize_Sequence());
			
			// Sub-screen tracking starts at the root menu; AttemptToGoToPreviousScreen reads it to
			// decide what Back does.
			_currentSubScreen = MainMenuScreen.MAIN;
		}

		void Start()
		{
			// Registered in Start rather than Awake, and removed again in OnDestroy; the
			// null-conditional skips it when no ControllerFocus instance exists.
			ControllerFocus.Instance?.Subscribe(_view);
		}
		
		/// <summary>
		/// Initialize_s the sequence.
		/// </summary>
		IEnumerator<float> Initialize_Sequence()
		{
			// Input is blocked for the whole startup; Load_Sequence turns it back on only after
			// the world has loaded and the menu is shown.
			_view.CanvasGroup.Interactable = false;
			
			// Only on a cold start (no previous state) is the fade colour forced to black; a
			// return from a game keeps its colour.
			if (Game.PreviousState == GameState.None)
				Singleton<Fader>.Instance.SetFadeColor(Color.black);
			
			// Zero duration, so the screen is covered immediately while loading runs behind it.
			Singleton<Fader>.Instance.FadeOut(0f, FadeMode.Solid);
			
			_view.Hide();
			
			_loadingScreenPresenter.Show("TEXT_SCREEN_LABEL_LOADING");
			
			// Startup always treats Rewired player 0 as the menu owner; it is the input used for
			// dialogs until Show is called.
			var input = ReInput.players.GetPlayer(0);
			
			_currentPlayerInput = input;
			
			// Directories are created only when the permission check passes, because the &&
			// short-circuits.
			bool filePermissionsGood = FilePath.CheckFilePermissions() && FilePath.CreateDirectories();
			
			// On failure the loading screen is hidden so the warning dialog is visible; both
			// dialog buttons end in a 3 second fade and quit to desktop.
			if (!filePermissionsGood)
			{
				_loadingScreenPresenter.Hide();
				// The localized description has the save folder path inserted so the player can
				// see which folder failed.
				var _fileDialog = DialogueBox.Show(_currentPlayerInput, "MAIN_MENU_DB_WARNING_TITLE", Localization.GetLanguageHandler().Localize("MAIN_MENU_DB_FILE_PERMISSIONS_DESC", FilePath.SAVE_FOLDER), "MAIN_MENU_DB_BUTTON_VISIT", "MAIN_MENU_BUTTON_QUIT", "", DialogueIcon.Warning);
				_fileDialog.Accept += () =>
				{
					// The accept button opens a support page first and then quits exactly as
					// decline does.
					Application.OpenURL("https://forums.support.example");
					Singleton<Fader>.Instance.FadeOut(3f, FadeMode.Solid, QuitToDesktop);
				};
				_fileDialog.Decline += () =>
				{
					Singleton<Fader>.Instance.FadeOut(3f, FadeMode.Solid, QuitToDesktop);
				};
			}
			
			//wait for results
			while (!filePermissionsGood) yield return 0f;
			
			// The same account service object is polled below for initialization, authentication
			// and the local user.
			var accountService = GAccountService.Get();
			
			// The service name is appended to the localization key text shown by the loading
			// screen.
			EventManager.RaiseEvent(new LoadingProgressChangedEvent("LOADING_PROGRESS_TEXT_INITIALIZING " + accountService.Name));
			
			yield return 0f;
			
			//check drm platform initializations and callbacks
			CheckAccountServicesInitialized();
			
			// Polls once per frame; if initialization never completes, the dialog raised just
			// above quits the game instead.
			while (!accountService.Initialized)
				yield return 0f;
			
			EventManager.RaiseEvent(new LoadingProgressChangedEvent("LOADING_PROGRESS_TEXT_AUTHENTICATING " + accountService.Name));
			
			yield return 0f;
			
			//login to the account service
			var authentication = accountService.GetAuthenticationHandler();
			// Authentication_OnLoginCallback only reacts to failures; success is detected by the
			// LoggedIn poll below.
			authentication.Login(Authentication_OnLoginCallback);
			
			while (!authentication.LoggedIn)
				yield return 0f;
			
			EventManager.RaiseEvent(new LoadingProgressChangedEvent("LOADING_PROGRESS_TEXT_RETRIEVING_USER_INFO"));
			
			yield return 0f;
			
			// UserInfo arrives through the account callbacks, so it is polled until it is non-null
			// before the display name is read from it.
			var localUser = accountService.LocalUser;
			
			while (localUser.UserInfo == null)
				yield return 0f;
			
			//update static data with stuff we got back through the callbacks
			UpdateUserName(localUser.UserInfo.DisplayName);
			
			//options
			Options.Load();
			// Options.Load must run before these two reads, which apply the stored frame-rate and
			// vsync settings.
			GraphicsUtilities.SetFixedFrameRate(Options.GraphicsSettings.FixedFrameRate);
			GraphicsUtilities.SetVSync(Options.GraphicsSettings.VerticalSync);
			
			//load world & player prefab (done in seperate method so we can reuse this code multiple times)
			yield return Timing.WaitUntilDone(Timing.RunCoroutine(Load_Sequence()));

			// Runs after Load_Sequence has finished, so the cursor appears only once the menu is
			// shown.
			RewiredUtilities.SetCursorEnabled(input, true);
		}
		
		/// <summary>
		/// Used when the save slot changes: it covers the screen, hides the menu and reruns the
		/// shared load without repeating the account checks.
		/// </summary>
		IEnumerator<float> Reload_Sequence()
		{
			_view.CanvasGroup.Interactable = false;
			
			// Awaited here, unlike the non-awaited fade in Initialize_Sequence, so the screen is
			// fully covered before the view is hidden.
			yield return Singleton<Fader>.Instance.FadeOut_Async(0f, FadeMode.Solid);
			
			_view.Hide();
			
			_loadingScreenPresenter.Show("TEXT_SCREEN_LABEL_LOADING");
			
			yield return Timing.WaitUntilDone(Timing.RunCoroutine(Load_Sequence()));
		}
		
		/// <summary>
		/// Load_s the sequence.
		/// </summary>
		IEnumerator<float> Load_Sequence()
		{
			// The last used slot is selected before any save files are validated, so LoadWorld
			// checks the right slot.
			SaveManager.ChangeCurrentSlot(Options.GeneralSettings.LastSaveSlotUsed);
			
			EventManager.RaiseEvent(new LoadingProgressChangedEvent("LOADING_PROGRESS_TEXT_LOADING_WORLD"));
			
			yield return 0f;
			
			// The prefab map is loaded before LoadWorld so world loading or creation can find its
			// prefabs.
			Prefabs.LoadPrefabMap();

			yield return Timing.WaitUntilDone(Timing.RunCoroutine(LoadWorld()));
			
			// Show runs after the loading screen is hidden; it also freezes time scale to 0 and
			// starts the menu track.
			_loadingScreenPresenter.Hide();

			Show(_currentPlayerInput);
			
			//fade in game
			if (Game.PreviousState == GameState.CartographerMenu)
			{
				// Coming back from the cartographer keeps the screen faded out and reopens that
				// menu instead of fading the title screen in.
				Singleton<Fader>.Instance.ResetFade(FadeMode.Solid, FadeDirection.Out);
				CartographerButton_Click(null);
			}
			else
			{
				//not all scenes have an alarm clock
				LeanTween.value(gameObject, 0f, 1f, 1f).setOnUpdate((float value) => { AudioListener.volume = Mathf.Clamp01(value); }).setIgnoreTimeScale(true);
				
				// Awaited so input is re-enabled below only after the 1 second fade-in ends.
				yield return Singleton<Fader>.Instance.FadeIn_Async(1f, FadeMode.Solid);
				
				Singleton<Fader>.Instance.ResetColor();
			}
				
			// Re-enabled in both branches; no first button is selected on the cartographer path
			// because that menu has its own selection.
			_view.CanvasGroup.Interactable = true;
			if (Game.PreviousState != GameState.CartographerMenu)
				_view.SelectFirstButton();
		}
		
		/// <summary>
		/// Loads the world.
		/// </summary>
		IEnumerator<float> LoadWorld()
		{
			// Read before the save checks so one value covers both branches of the decision below.
			bool seedFileExists = World.CheckWorldSeedFileExists();
			
			//check for saved files
			if (!SaveManager.ValidateSaveFile(GameMode.Singleplayer) && !SaveManager.ValidateSaveFile(GameMode.Cooperative) && !SaveManager.ValidateSaveFile(GameMode.HostGame) && !seedFileExists)
			{
				// A random world is made only when none of the single player, cooperative or host
				// saves is valid and no seed file exists; any one of them sends control to the
				// load branch.
				EventManager.RaiseEvent(new LoadingProgressChangedEvent("LOADING_PROGRESS_TEXT_CREATING_WORLD"));
				
				yield return 0f;
				
				// On this path the view isn't touched; whether the new-game button gets enabled
				// depends on the CreatedNewWorld event.
				_cartographerMenuPresenter.CreateRandomWorld();
			}
			else
			{
				EventManager.RaiseEvent(new LoadingProgressChangedEvent("LOADING_PROGRESS_TEXT_LOADING_WORLD"));
				
				yield return 0f;
				
				//load map scene
				var worldError = World.LoadWorld();
				// A failed load leaves New Game disabled and opens the cartographer once the error
				// dialog is accepted; CartographerMenuPresenter_CreatedNewWorld re-enables it.
				if (!worldError.Succeeded)
				{
					DialogueBox.Show(_currentPlayerInput, "MAIN_MENU_DB_ERROR_TITLE", "MAIN_MENU_DB_ERROR_LOAD_WORLD_DESC", DialogueButton.Ok, DialogueIcon.Warning)
						.Accept += () =>
						{
							//disable new game since no world can be loaded
							_view.NewGameButton.Enabled = false;
							_cartographerMenuPresenter.Show();
						};
				}
			}
		}
			
		/// <summary>
		/// Shows a quit dialog when the account service isn't initialized; the caller keeps polling
		/// Initialized afterwards regardless of the returned value.
		/// </summary>
		bool CheckAccountServicesInitialized()
		{
			var drmService = GAccountService.Get();
			bool initialized = drmService.Initialized;
			
			//uhoh couldn't init drm
			if (!initialized)
			{
				// The loading screen is hidden first so the error dialog is not drawn behind it.
				_loadingScreenPresenter.Hide();
				
				// The service name is inserted into the localized error so the message names the
				// service that failed.
				string initializeError = Localization.GetLanguageHandler().Localize("MAIN_MENU_DB_ERROR_INITIALIZE_DRM_DESC", drmService.Name);
				DialogueBox.Show(_currentPlayerInput, "TEXT_ERROR", initializeError, DialogueButton.Ok, DialogueIcon.Warning)
					.Accept += () =>
					{
						Singleton<Fader>.Instance.FadeOut(3f, FadeMode.Solid, QuitToDesktop);
					};
			}
			return initialized;
		}
		
		/// <summary>
		/// Authentications the on login callback.
		/// </summary>
		void Authentication_OnLoginCallback(AuthCallbackInfo callbackInfo)
		{
			// Success needs no action because Initialize_Sequence polls LoggedIn; every other
			// result shows an error and quits.
			if (callbackInfo.Result == ECallbackResult.E_CALLBACK_RESULT_OK) return;
			
			//Uhoh couldn't login
			
			_loadingScreenPresenter.Hide();
			
			// The result code is formatted as 8 hex digits, so an underlying value of 26 shows as
			// 0000001A.
			string loginError = Localization.GetLanguageHandler().Localize("MAIN_MENU_DB_ERROR_AUTHENTICATE_DESC", GAccountService.Get().Name, callbackInfo.Result.ToString("X8"));
			DialogueBox.Show(_currentPlayerInput, "MAIN_MENU_DB_ERROR_TITLE", loginError, DialogueButton.Ok, DialogueIcon.Warning)
					.Accept += () =>
					{
						Singleton<Fader>.Instance.FadeOut(3f, FadeMode.Solid, QuitToDesktop);
					};
		}
		
		void CheckSystemSpecs()
		{
		}
		void CheckBuildVersion()
		{
			// Shows the same pretty build string that Awake writes to the log.
			_view.VersionNumberLabel.Text = BuildInformation.GetPrettyString();
		}
		
		/// <summary>
		/// Raises the destroy event.
		/// </summary>
		void OnDestroy()
		{
			// Mirrors Start's subscription so the focus system holds no reference to a destroyed
			// view.
			ControllerFocus.Instance?.Unsubscribe(_view);
			
			_view.HideView							-= _newGameMenuPresenter.Hide;
			_view.HideView 							-= _changeSaveSlotPresenter.Hide;
			_view.HideView 							-= _optionsMenuPresenter.Hide;
			_view.HideView 							-= _cartographerMenuPresenter.Hide;
			_view.HideView 							-= _createSessionMenuPresenter.Hide;
			_newGameMenuPresenter.ShowView 			-= MenuPresenter_ShowView;
			_newGameMenuPresenter.HideView 			-= MenuPresenter_HideView;
			_changeSaveSlotPresenter.ShowView 		-= MenuPresenter_ShowView;
			_changeSaveSlotPresenter.HideView 		-= MenuPresenter_HideView;
			_changeSaveSlotPresenter.SlotChanged	-= ChangeSaveSlotMenuPresenter_SlotChanged;
			_optionsMenuPresenter.ShowView 			-= MenuPresenter_ShowView;
			_optionsMenuPresenter.HideView 			-= MenuPresenter_HideView;
			_cartographerMenuPresenter.ShowView	 	-= MenuPresenter_ShowView;
			_cartographerMenuPresenter.HideView 	-= MenuPresenter_HideView;
			_leaderboardsMenuPresenter.ShowView 	-= MenuPresenter_ShowView;
			_leaderboardsMenuPresenter.HideView 	-= MenuPresenter_HideView;
			_createSessionMenuPresenter.ShowView 	-= MenuPresenter_ShowView;
			_createSessionMenuPresenter.HideView 	-= MenuPresenter_HideView;
			_lobbyMenuPresenter.ShowView 			-= MenuPresenter_ShowView;
			_lobbyMenuPresenter.HideView 			-= MenuPresenter_HideView;
			
			// Removes each handler Awake added, plus the player-connected listener Show may have
			// added.
			_cartographerMenuPresenter.CreatedNewWorld -= CartographerMenuPresenter_CreatedNewWorld;
			
			// Rewired's static event would otherwise keep calling into this destroyed object.
			ReInput.ControllerDisconnectedEvent -= Rewired_OnControllerDisconnected;
			
			SaveManager.DeletedSaveFile -= SaveManager_DeletedSaveFile;
			
			UnsubscribeFromInputEvents();
			
			// Safe to call when no listener was added, as Hide also removes it unconditionally.
			EventManager.RemoveListener<PlayerConnectedEvent>(OnPlayerConnected);
		}
		
		#endregion

		#region Methods
		
		/// <summary>
		/// Sets the control events.
		/// </summary>
		void SetControlEvents()
		{			
			//base
			_view.PlayButton.Click += PlayButton_Click;
			// Play's back button and the online back buttons each restore one level of the
			// sub-menu stack and reset _currentSubScreen.
			_view.PlaySubMenuBackButton.Click += PlayBackButton_Click;
			_view.PlayOnlineButton.Click += PlayOnlineButton_Click;
			_view.PlayOnlineContinueButton.Click += PlayOnlineContinueButton_Click;
			_view.PlayOnlineNewGameButton.Click += PlayOnlineNewGameButton_Click;
			_view.PlayOnlineHostButton.Click += PlayOnlineHostButton_Click;
			_view.PlayOnlineJoinButton.Click += PlayOnlineJoinButton_Click;
			_view.PlayOnlineBackButton.Click += PlayOnlineBackButton_Click;
			_view.PlayOnlineHostBackButton.Click += PlayOnlineHostBackButton_Click;
			//play
			_view.NewGameButton.Click += NewGameButton_Click;
			_view.ContinueButton.Click += ContinueButton_Click;
			_view.ContinueCoopButton.Click += ContinueCoopButton_Click;
			//options
			_view.ChangeSaveSlotButton.Click += ChangeSaveSlotButton_Click;
			_view.CartographerButton.Click += CartographerButton_Click;
			_view.LeaderboardsButton.Click += LeaderboardsButton_Click;
			_view.OptionsButton.Click += OptionsButton_Click;
			//quit
			_view.QuitToDesktopButton.Click += QuitToDesktopButton_Click;
			//pause
			_view.ResumePauseButton.Click += ResumePauseButton_Click;
			// The pause menu's options button shares the title screen handler, which opens options
			// for the current menu owner.
			_view.OptionsPauseButton.Click += OptionsButton_Click;
			_view.QuitGamePauseButton.Click += QuitGamePauseButton_Click;
			_view.QuitToDesktopPauseButton.Click += QuitToDesktopPauseButton_Click;
			//online
			_view.CopyLobbyCodeButton.Click += CopyLobbyCodeButton_Click;
		}

		/// <summary>
		/// Copies the code that Show writes into LobbyCodeLabel when the game is multiplayer.
		/// </summary>
		void CopyLobbyCodeButton_Click(object sender)
		{
			// CopyToClipboard is called on the label's current text; if Show never filled it,
			// whatever the label holds is copied.
			_view.LobbyCodeLabel.Text.CopyToClipboard();
		}

		/// <summary>
		/// Subscribes to input events.
		/// </summary>
		void SubscribeToInputEvents()
		{
			//rewired - global
			for (int i = 0; i < RewiredUtilities.Players.Count; i++) RewiredUtilities.Players[i].AddInputEventDelegate(RewiredPlayer_EscapeButtonDown, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, 39);
		}

		/// <summary>
		/// Unsubscribes from input events.
		/// </summary>
		void UnsubscribeFromInputEvents()
		{
			// Skips removal when Rewired isn't ready, since its players can't be accessed then.
			if (!ReInput.isReady) return;
			
			//rewired - global
			for (int i = 0; i < RewiredUtilities.Players.Count; i++) RewiredUtilities.Players[i].RemoveInputEventDelegate(RewiredPlayer_EscapeButtonDown, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, 39);
		}
		
		/// <summary>
		/// Update this instance.
		/// </summary>
		void Update()
		{
			// Set every frame from real time, so shaders keep animating while Show holds timeScale
			// at 0; at 40 s the vector is (2, 40, 80, 120).
			Shader.SetGlobalVector("_UnscaledTime", new Vector4(Time.realtimeSinceStartup / 20f, Time.realtimeSinceStartup, Time.realtimeSinceStartup * 2f, Time.realtimeSinceStartup * 3f));
		
			// Only player 0 drives the Back handling here; the escape delegates cover the other
			// players.
			var p = ReInput.players.GetPlayer(0);
			
			//if in a menu that requires an escape
			if (p.GetButtonDown(RewiredAction.UI_Escape) || p.GetButtonDown(RewiredAction.UI_Cancel))
			{
				// Back is handled only while the menu is shown; AttemptToGoToPreviousScreen also
				// returns while a dialog is notifying.
				if (_view.Visible)
				{
					AttemptToGoToPreviousScreen();
				}
			}
		}
		#endregion

		#region Event Handlers
		
		/// <summary>
		/// Shows the main menu.
		/// </summary>
		/// <param name="input">Input.</param>
		void Show(Player input)
		{
			// Runs before the visibility check, so even a repeated Show call makes this the
			// presenter reached through Instance.
			Instance = this;
			
			//check if already showing
			if (_view.Visible) return;
			else
			{
				// Other soundtrack playback is paused while one of the two menu tracks plays; Hide
				// stops both tracks and resumes the soundtrack.
				Singleton<SoundtrackManager>.Instance?.PauseTracks();
				
				// Title screen (state None) plays the main track, any in-game state plays the
				// pause track.
				var track = Game.State == GameState.None ? _mainMenuTrack : _pauseMenuTrack;
				if (!track.isPlaying)
					track.Play();
			
				// Freezes gameplay while the menu is open; Hide sets it back to 1.
				Time.timeScale = 0f;
			}
			
			_currentPlayerInput = input;
			
			//capture the player's current map so we can resume the proper one when the options menu is closed
			if (Game.State != GameState.None)
			{
				// Must be read before the maps are changed below, otherwise Hide would restore the
				// menu map instead of the gameplay one.
				_mapBeforePaused = _currentPlayerInput.GetCurrentMapId();
				// This extra delegate for the owner is removed in Hide under the same state
				// condition, so add and remove stay paired.
				_currentPlayerInput.AddInputEventDelegate(RewiredPlayer_EscapeButtonDown, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, 31);
				_isGamePaused = true;
			}
			
			// Other players' maps are disabled here and restored in Hide, so only the owner can
			// drive the menu.
			RewiredUtilities.DisableMaps(RewiredUtilities.GetOtherPlayers(_currentPlayerInput));
			// Map 0 off and map 8 on for the owner; Hide reverses both.
			RewiredUtilities.SetAndCacheMapsEnabled(_currentPlayerInput, false, 0);
			RewiredUtilities.SetAndCacheMapsEnabled(_currentPlayerInput, true, 8);
			
			RewiredUtilities.SetCursorEnabled(_currentPlayerInput, true);
			
			// Reports the game player's Id when the input maps to a live player, else the Rewired
			// input id.
			EventManager.RaiseEvent(new MainMenuOpenedEvent((input.GetPlayerFromInput()?.Id) ?? input.id, true));
			
			var player = _currentPlayerInput.GetPlayerFromInput();
			if (!player.IsNullOrDestroyed())
			{
				// Incremented here and decremented in Hide; the pair must stay balanced or
				// movement stays blocked.
				player.Movement.IsBusy++;
				player.Interacter.IsInPauseMenu = true;
				player.PlayerCamera.MouseLook.enabled = false;
			}
			
			// Refresh must run before the view is shown so the right control group and stats are
			// visible on the first frame.
			Refresh();
			// The lobby code group only appears over a running game the local peer is serving.
			_view.LobbyCodeGroup.transform.gameObject.SetActive(_isGamePaused && Game.Mode.IsServer());
			if (Game.Mode.IsMultiplayer())
			{
				// The session name is turned into a code using the cloud region index.
				_view.LobbyCodeLabel.Text = Game.MultiplayerSessionName.ToCode(MultiplayerMng.GetCloudRegionIndex());
			}
			_view.SetInput(_currentPlayerInput);
			_view.Show();
			_view.SelectFirstButton();
			
			// When serving, a newly connected player closes the menu through OnPlayerConnected.
			if (Game.Mode.IsServer())
			{
				// Subscribe
				EventManager.AddListener<PlayerConnectedEvent>(OnPlayerConnected);
			}
		}

		void OnPlayerConnected(PlayerConnectedEvent @event)
		{
			// Hide also removes this listener, so it fires at most once per Show.
			Hide();
		}

		/// <summary>
		/// Refresh this instance.
		/// </summary>
		void Refresh()
		{	
			// Controls first: InitializeStats calls IsContinueButtonAvailable, which reads button
			// visibility set by ValidateContinueButtons inside InitializeControls.
			InitializeControls();
			InitializeStats();
		}

		/// <summary>
		/// Hides the main menu.
		/// </summary>
		void Hide()
		{
			// Removed before the visibility check so the listener never survives Hide, even when
			// the view is already hidden.
			EventManager.RemoveListener<PlayerConnectedEvent>(OnPlayerConnected);
			
			//check if already hidden
			if (!_view.Visible) return;
			
			_mainMenuTrack.Stop();
			_pauseMenuTrack.Stop();
			
			Singleton<SoundtrackManager>.Instance?.ResumeTracks();
			
			// Restores the time scale that Show set to 0.
			Time.timeScale = 1f;
			
			// Raised before _currentPlayerInput is cleared below, because both the event and the
			// player lookup read it.
			EventManager.RaiseEvent(new MainMenuOpenedEvent((_currentPlayerInput.GetPlayerFromInput()?.Id) ?? _currentPlayerInput.id, false));
			
			var player = _currentPlayerInput.GetPlayerFromInput();
			if (!player.IsNullOrDestroyed())
			{
				player.Movement.IsBusy--;
				player.Interacter.IsInPauseMenu = false;
				player.PlayerCamera.MouseLook.enabled = true;
			}
			
			// Over a running game the owner's escape delegate is removed and the captured map
			// restored; on the title screen map 0 is restored instead.
			if (Game.State != GameState.None)
			{
				_currentPlayerInput.RemoveInputEventDelegate(RewiredPlayer_EscapeButtonDown, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, 31);
				_isGamePaused = false;
				if (_mapBeforePaused == 9) _mapBeforePaused = 0; //don't resume crafting
				RewiredUtilities.SetAndCacheMapsEnabled(_currentPlayerInput, true, _mapBeforePaused);
			}
			else
				RewiredUtilities.SetAndCacheMapsEnabled(_currentPlayerInput, true, 0);
				
			RewiredUtilities.RestoreMapsEnabled(RewiredUtilities.GetOtherPlayers(_currentPlayerInput));
			// Map 8 is turned off for the owner only after other players' maps have been restored.
			RewiredUtilities.SetAndCacheMapsEnabled(_currentPlayerInput, false, 8);
									
			RewiredUtilities.SetCursorEnabled(_currentPlayerInput, false);

			// Cleared so the escape delegate lets the next player who presses escape open the
			// menu.
			_currentPlayerInput = null;
			
			_view.Hide();
		}
		
		/// <summary>
		/// Initializes the controls.
		/// </summary>
		void InitializeControls()
		{
			// Both play sub-menus start closed and the stats panel visible each time the menu is
			// refreshed.
			_view.PlaySubMenu.SetActive(false);
			_view.PlayOnlineSubMenu.SetActive(false);
			_view.UserDetailsGroup.SetActive(true);

			// Game state None means the title screen; any other state shows the pause controls
			// instead.
			if (Game.State == GameState.None)
			{
				//this is the main menu
				_view.MainMenuControlGroup.SetActive(true);
				_view.PauseMenuControlGroup.SetActive(false);
			
				//toggle continue buttons based on save file data	
				ValidateContinueButtons();
			}
			else
			{
				//this is the pause menu
				_view.MainMenuControlGroup.SetActive(false);
				_view.PauseMenuControlGroup.SetActive(true);
			}
			
			// Navigation is rebuilt after the groups are toggled, so it only links buttons that
			// are active.
			_view.SetNavigation();
		}
		
		/// <summary>
		/// Initializes the stats.
		/// </summary>
		void InitializeStats()
		{
			//this is the main menu
			if (Game.State == GameState.None)
			{
				//try to load the stats
				if (IsContinueButtonAvailable())
				{
					// Stats are loaded from storage only when a continue button is visible,
					// meaning a valid save exists.
					var usr = GAccountService.Get().LocalUser.UserStats;
					usr.Load();
					UpdateUserStats(usr.SessionStats);
				}
				//set to zero/null values
				else
				{
					// With no save, both labels show "---" rather than zero values.
					UpdateUserStats("---", "---");
				}
			}
			else if (Game.State == GameState.GameSurvivalCooperative || Game.State == GameState.GameSurvival)
			{
				// Other in-game states leave the labels as they were.
				UpdateUserStats(Singleton<GameCalendar>.Instance.DaysAlive, Mathf.FloorToInt(Singleton<GameTime>.Instance.SessionDuration));
			}
		}
		
		/// <summary>
		/// Validates the continue buttons.
		/// </summary>
		void ValidateContinueButtons()
		{
			// Each continue button is shown only when a valid save exists for its mode.
			if (SaveManager.ValidateSaveFile(GameMode.Singleplayer))
				_view.ContinueButton.Show();
			else
				_view.ContinueButton.Hide();
			
			if (SaveManager.ValidateSaveFile(GameMode.Cooperative))
			{
				_view.ContinueCoopButton.Show();
                // The cooperative button is visible with a co-op save but enabled only when
                // Rewired has exactly two players.
                _view.ContinueCoopButton.Enabled = ReInput.players.playerCount == 2;
			}
			else
				_view.ContinueCoopButton.Hide();
		}
		
		/// <summary>
		/// Updates the name of the user.
		/// </summary>
		void UpdateUserName(string name)
		{
			_view.UserNameLabel.Text = name;
		}
		
		/// <summary>
		/// Updates the user stats.
		/// </summary>
		void UpdateUserStats(Stats stats)
		{
			// Adds 1 to the stored days, so a save with 0 days survived shows day 1.
			UpdateUserStats(stats.DaysSurvived + 1, stats.TimePlayed);
		}
		
		/// <summary>
		/// Updates the user stats. <param days="days"> amount to show </param> <param seconds="seconds"> amount to show </param>
		/// </summary>
		void UpdateUserStats(int days, int seconds)
		{
			// TimeSpan splits the seconds; 93784 s becomes 1 day 2 h 3 m 4 s and is shown as "1d
			// 02h 03m", with the seconds dropped.
			var timespan = TimeSpan.FromSeconds(seconds);
			UpdateUserStats(days.ToString(), string.Format("{0:0}d {1:00}h {2:00}m", timespan.Days, timespan.Hours, timespan.Minutes));
		}
		
		/// <summary>
		/// Updates the user stats.
		/// </summary>
		void UpdateUserStats(string days, string seconds)
		{
			// Final overload that writes both labels; the numeric overloads format their values
			// and end here.
			_view.UserDetailsDaysLabel.Text = days;
			_view.UserDetailsHoursLabel.Text = seconds;
		}
		#endregion
		
		/// <summary>
		/// Rewireds the player _escape button down.
		/// </summary>
		void RewiredPlayer_EscapeButtonDown(InputActionEventData eventData)
		{
			//don't allow pausing the game from the escape button if in the treestump ending, or else we can crash the movement when save loading.
			if (_suspend || _childPanelOpen || Game.State == GameState.None || Game.State == GameState.NewGame || Singleton<Fader>.Instance.IsFading || LevelLoader.IsLoading() || LevelLoader.IsServerJoinInProgress || DialogueBox.Notifying || eventData.player.GetPlayerFromInput().IsNullOrDestroyed() || eventData.player.GetPlayerFromInput().Lighter.IsLightingFire || eventData.player.GetPlayerFromInput().Movement.IsInEndGameScene) return;
			
			// Only the player who opened the menu can close it, and a closed menu opens only when
			// nobody owns it.
			if (_view.Visible && _currentPlayerInput == eventData.player) Hide();
			else if (!_view.Visible && _currentPlayerInput == null)		 Show(eventData.player);
		}
		
		/// <summary>
		/// Menu presenter_s the show view.
		/// </summary>
		void MenuPresenter_ShowView()
		{
			// Hides the main buttons so only the child panel's controls are navigable.
			_childPanelOpen = true;
			
			_view.MainMenuGameObject.SetActive(false);
		}
		
		/// <summary>
		/// Menu presenter_s the hide view.
		/// </summary>
		void MenuPresenter_HideView()
		{
			_childPanelOpen = false;
			
			// Restores the main buttons and reselects the first one so controller focus isn't
			// lost.
			_view.MainMenuGameObject.SetActive(true);
			
			_view.SelectFirstButton();
		}

		void ChangeSaveSlotMenuPresenter_SlotChanged()
		{
			// A different slot may hold a different world or save, so the whole world load is
			// rerun.
			Timing.RunCoroutine(Reload_Sequence());
		}
		
		/// <summary>
		/// Cartographer menu presenter_s created new world.
		/// </summary>
		void CartographerMenuPresenter_CreatedNewWorld()
		{
			// Lets StartNewGame skip the randomize dialog, and undoes the disable applied when
			// loading the world failed.
			NEW_RANDOM_WORLD_CREATED = true;
			_view.NewGameButton.Enabled = true;
		}
		
		void SaveManager_DeletedSaveFile()
		{
			// Buttons are validated before stats, because InitializeStats reads their visibility.
			ValidateContinueButtons();
			InitializeStats();
		}
		
		/// <summary>
		/// Plaies the button_ click.
		/// </summary>
		void PlayButton_Click(object sender)
		{
			// Resets any earlier online choice so a single-player start isn't treated as
			// multiplayer.
			Game.Mode = GameMode.Singleplayer;
			ContinuingMultiplayerGame = false;
			
			// With no save to continue, the Play sub-menu is skipped and the new-game menu opens
			// straight away.
			if (!IsContinueButtonAvailable())
			{
				NewGameButton_Click(null);
				return;
			}
			
			// Opens the Play sub-menu and records PLAY so Back returns to the root menu.
			_view.MainMenuControlGroup.SetActive(false);
			_view.PlaySubMenu.SetActive(true);
			_view.UserDetailsGroup.SetActive(false);
			
			_currentSubScreen = MainMenuScreen.PLAY;
			_view.SelectFirstButton();
		}
		
		/// <summary>
		/// Plaies the back button_ click.
		/// </summary>
		void PlayBackButton_Click(object sender)
		{
			_view.PlaySubMenu.SetActive(false);
			_view.MainMenuControlGroup.SetActive(true);
			_view.UserDetailsGroup.SetActive(true);
			
			_currentSubScreen = MainMenuScreen.MAIN;
			_view.SelectFirstButton();
		}
		
		/// <summary>
		/// Plaies the online button_ click.
		/// </summary>
		void PlayOnlineButton_Click(object sender)
		{
			// Each online button waits for a connectivity check; on failure, dismissing the error
			// dialog reselects the first button.
			CheckOnlineAvailable(() =>
			{
				_view.MainMenuControlGroup.SetActive(false);
				_view.PlayOnlineSubMenu.SetActive(true);
				_view.UserDetailsGroup.SetActive(false);
				
				_currentSubScreen = MainMenuScreen.PLAY_ONLINE;
				_view.SelectFirstButton();
			}, () =>
			{
				_view.SelectFirstButton();
			});
		}
		
		/// <summary>
		/// Plaies the online continue button_ click.
		/// </summary>
		void PlayOnlineContinueButton_Click(object sender)
		{
			CheckOnlineAvailable(() =>
			{
				// Marks a continued session; the host screen tracking is set before the
				// create-session menu opens.
				ContinuingMultiplayerGame = true;
				_currentSubScreen = MainMenuScreen.HOST_CONTINUE_GAME;
				_createSessionMenuPresenter.Show(_currentPlayerInput);
			}, () =>
			{
				_view.SelectFirstButton();
			});
		}
		
		/// <summary>
		/// Plaies the online new game button_ click.
		/// </summary>
		void PlayOnlineNewGameButton_Click(object sender)
		{
			CheckOnlineAvailable(() =>
			{
				_currentSubScreen = MainMenuScreen.HOST_NEW_GAME;
				ContinuingMultiplayerGame = false;
				_createSessionMenuPresenter.Show(_currentPlayerInput);
			}, () =>
			{
				_view.SelectFirstButton();
			});
		}
		
		/// <summary>
		/// Plaies the online host button_ click.
		/// </summary>
		void PlayOnlineHostButton_Click(object sender)
		{
			CheckOnlineAvailable(() =>
			{
				// Recorded as HOST even when there is no host save and the new-game path below
				// runs instead.
				_currentSubScreen = MainMenuScreen.HOST;

				//toggle host buttons based on save file data	
				if (SaveManager.ValidateSaveFile(GameMode.HostGame))
				{
					_view.PlayOnlineSubMenu.SetActive(false);
					_view.PlayOnlineHostSubMenu.SetActive(true);
					_view.SelectFirstButton();
				}
				//create a new game by default
				else
				{
					PlayOnlineNewGameButton_Click(null);
				}
			}, () =>
			{
				_view.SelectFirstButton();
			});
		}
		
		/// <summary>
		/// Plaies the online join button_ click.
		/// </summary>
		void PlayOnlineJoinButton_Click(object sender)
		{
			CheckOnlineAvailable(() =>
			{
				_currentSubScreen = MainMenuScreen.JOIN;
				_lobbyMenuPresenter.Show(_currentPlayerInput);
			}, () =>
			{
				_view.SelectFirstButton();
			});
		}
		
		/// <summary>
		/// Plaies the online back button_ click.
		/// </summary>
		void PlayOnlineBackButton_Click(object sender)
		{
			_view.PlayOnlineSubMenu.SetActive(false);
			_view.MainMenuControlGroup.SetActive(true);
			_view.UserDetailsGroup.SetActive(true);
			
			_currentSubScreen = MainMenuScreen.MAIN;
			_view.SelectFirstButton();
		}

		/// <summary>
		/// Plaies the host back button_ click.
		/// </summary>
		void PlayOnlineHostBackButton_Click(object sender)
		{
			// Returns from the host sub-menu to the online sub-menu, one level up.
			_view.PlayOnlineSubMenu.SetActive(true);
			_view.PlayOnlineHostSubMenu.SetActive(false);
			
			_currentSubScreen = MainMenuScreen.PLAY_ONLINE;
			_view.SelectFirstButton();
		}
		
		/// <summary>
		/// News the game button_ click.
		/// </summary>
		void NewGameButton_Click(object sender)
		{
			_newGameMenuPresenter.Show();
		}

		/// <summary>
		/// Continues the button_ click.
		/// </summary>
		void ContinueButton_Click(object sender)
		{
			// Continue always loads scene index 3 in GameSurvival state.
			StartGame(GameMode.Singleplayer, GameState.GameSurvival, 3);
		}
		
		/// <summary>
		/// Continues the button_ click.
		/// </summary>
		void ContinueCoopButton_Click(object sender)
		{
			// Counts connected controllers, separate from the two-player configuration check that
			// enables the button.
			if (RewiredUtilities.ConnectedPlayers.Count() < 2)
			{
				DialogueBox.Show(_currentPlayerInput, "MAIN_MENU_DB_WARNING_TITLE", "MAIN_MENU_DB_WARNING_DESC_NO_CONTROLLERS_ASSIGNED", DialogueButton.Ok, DialogueIcon.Warning);
				return;
			}
			
			StartGame(GameMode.Cooperative, GameState.GameSurvival, 3);
		}
		
		/// <summary>
		/// Rewireds the on controller disconnected.
		/// </summary>
		void Rewired_OnControllerDisconnected(ControllerStatusChangedEventArgs args)
		{
			// Acts only when the cooperative menu is open and owned by player id 1; control then
			// passes to player 0.
			if (Game.Mode == GameMode.Cooperative && _currentPlayerInput != null && _currentPlayerInput.id == 1 && _view.Visible)
			{
				// Puts player 1's maps back to gameplay settings before disabling them all.
				RewiredUtilities.SetAndCacheMapsEnabled(_currentPlayerInput, true, 0);
				RewiredUtilities.SetAndCacheMapsEnabled(_currentPlayerInput, false, 8);
				RewiredUtilities.DisableMaps(_currentPlayerInput);
				
				
				// Player 0 becomes the owner so the menu can still be operated.
				_currentPlayerInput = ReInput.players.GetPlayer(0);
				
				RewiredUtilities.RestoreMapsEnabled(_currentPlayerInput);
				
				
				foreach (var player in PlayerRegistry.AllPlayers)
				{
					// Players without input are skipped; the later steps below still run.
					if (player.Input.IsNullOrDestroyed()) continue;
					
					// Only the new owner's UI event system stays active; selections are cleared on
					// all of them.
					player.PlayerUI.UserInterface.EventSystem.Suspend(player.Input.id != _currentPlayerInput.id);
					player.PlayerUI.UserInterface.EventSystem.SetSelectedGameObject(null);
				}
				
				
				
				// Gives player 0 the same menu map setup Show applies.
				RewiredUtilities.SetAndCacheMapsEnabled(_currentPlayerInput, false, 0);
				RewiredUtilities.SetAndCacheMapsEnabled(_currentPlayerInput, true, 8);
				RewiredUtilities.SetCursorEnabled(_currentPlayerInput, true);

				_view.SetInput(_currentPlayerInput);
				
				// With no options panel open the main button is reselected; otherwise the options
				// controls are rebuilt for the new input.
				if (_optionsMenuPresenter.CurrentPanel == null)
					_view.SelectFirstButton();
				else
				{
					_optionsMenuPresenter.ResetControls(_currentPlayerInput);
				}
			}
		}
		
		/// <summary>
		/// Changes the save slot button_ click.
		/// </summary>
		void ChangeSaveSlotButton_Click(object sender)
		{
			// Save slots and the cartographer are single-player actions, so the mode is reset
			// before opening them.
			Game.Mode = GameMode.Singleplayer;
			_changeSaveSlotPresenter.Show();
		}
		
		/// <summary>
		/// Cartographers the button_ click.
		/// </summary>
		void CartographerButton_Click(object sender)
		{
			Game.Mode = GameMode.Singleplayer;
			_cartographerMenuPresenter.Show();
		}

		/// <summary>
		/// Clicked on the LeaderBoards
		/// </summary>
		void LeaderboardsButton_Click(object sender)
		{
			// Ignored while a dialog is notifying, so no second dialog or panel opens over it.
			if (DialogueBox.Notifying) return;
		
			Game.Mode = GameMode.Singleplayer;
			
			//internet access only required if steam
			if (SteamUser.BLoggedOn())
			{
				_leaderboardsMenuPresenter.Show(_currentPlayerInput);
			}
			//not connected to steam!
			else
			{
				string title = "TEXT_ERROR";
				string desc = Localization.GetLanguageHandler().Localize("LEADERBOARDS_MENU_DB_NO_INTERNET_DESC");
				DialogueBox.Show(ReInput.players.GetPlayer(0), title, desc, DialogueButton.Ok, DialogueIcon.Information);
			}
		}

		/// <summary>
		/// Options the button_ click.
		/// </summary>
		void OptionsButton_Click(object sender)
		{
			// Options open for whoever owns the menu, used by both the title and pause buttons.
			_optionsMenuPresenter.Show(_currentPlayerInput);
		}

		/// <summary>
		/// Quits to desktop_ button clicked.
		/// </summary>
		void QuitToDesktopButton_Click(object sender)
		{
			var _dialog = DialogueBox.Show(_currentPlayerInput, "MAIN_MENU_DB_QUIT_TO_DESKTOP_TITLE", "MAIN_MENU_DB_QUIT_TO_DESKTOP_DESC", DialogueButton.YesNo);
			_dialog.Accept += QuitToDesktop;
			// Declining returns focus to the first menu button.
			_dialog.Decline += _view.SelectFirstButton;
		}
		#region In-Game Use
		
		void QuitGamePauseButton_Click(object sender)
		{
			// The session is marked busy while the quit dialog is open; each dialog outcome clears
			// it, accept through MPFriendlyQuit.
			MultiplayerMng.UpdateSessionToken_IsBusy(true);
			var _dialog = DialogueBox.Show(_currentPlayerInput, "MAIN_MENU_DB_QUIT_TITLE", "MAIN_MENU_DB_QUIT_DESC", DialogueButton.YesNo);
			_dialog.Accept += MPFriendlyQuit;
			_dialog.Decline += () => MultiplayerMng.UpdateSessionToken_IsBusy(false);
			_dialog.Cancel += () => MultiplayerMng.UpdateSessionToken_IsBusy(false);
		}



		/// <summary>
		/// Quits to desktop_ button clicked.
		/// </summary>
		void QuitToDesktopPauseButton_Click(object sender)
		{
			// Unlike the title screen version, declining here doesn't reselect a button.
			var _dialog = DialogueBox.Show(_currentPlayerInput, "MAIN_MENU_DB_QUIT_TO_DESKTOP_TITLE", "MAIN_MENU_DB_QUIT_TO_DESKTOP_DESC", DialogueButton.YesNo);
			_dialog.Accept += QuitToDesktop;
		}
		
		void AttemptToGoToPreviousScreen()
		{
			// Back does nothing while the view is hidden, a dialog is notifying, or a game is
			// running.
			if (_view.Visible == false || DialogueBox.Notifying) return;
			else if (Game.State == GameState.None)
			{
				switch (_currentSubScreen)
				{
					case MainMenuScreen.PLAY:
						PlayBackButton_Click(null);
						break;
						
					case MainMenuScreen.PLAY_ONLINE:
						PlayOnlineBackButton_Click(null);
						break;
						
					case MainMenuScreen.HOST:
						PlayOnlineHostBackButton_Click(null);
						break;
						
					// For the host and join sub-screens only the tracked screen changes; the view
					// is left as it is.
					case MainMenuScreen.HOST_CONTINUE_GAME:
						_currentSubScreen = MainMenuScreen.HOST;
						break; 
						
					case MainMenuScreen.HOST_NEW_GAME:
						_currentSubScreen = MainMenuScreen.HOST;
						break;
						
					case MainMenuScreen.JOIN:
						_currentSubScreen = MainMenuScreen.PLAY_ONLINE;
						break;
				}
			}
		}
		
		/// <summary>
		/// Network message the host posts so each peer starts the same game; the enums travel as
		/// ints.
		/// </summary>
		class ReplicateStartGame : MultiplayerMessage
		{
			[Replicate] public int Mode;
			[Replicate] public int State;
			[Replicate] public int Scene;
			
			public override void OnPeer()
			{
				// Calls StartGame directly, not ReplicatedStartGame, so a receiving peer doesn't
				// post the message again.
				MainMenuPresenter.Instance.StartGame((GameMode)Mode, (GameState)State, Scene);
			}
		}
		
		/// <summary>
		/// Sent by a quitting host; each peer shows a notice and returns to the menu.
		/// </summary>
		class ReplicateQuitToMenu : MultiplayerMessage
		{
			public override void OnPeer()
			{
				string title = "TEXT_ERROR";
				string desc = Localization.GetLanguageHandler().Localize("DISCONNECTED_INTERNAL", "HOST_QUIT");
				// The notice has no buttons; it stays up during the 8 second fade started below.
				DialogueBox.Show(ReInput.players.GetPlayer(0), title, desc, DialogueButton.None, DialogueIcon.Information);
				
				// A longer fade than the host's 3 seconds gives the player time to read the
				// notice.
				MainMenuPresenter.Instance.QuitToMenu(8f);
			}
		}
		
		/// <summary>
		/// Resume simply closes the pause menu, restoring time scale and maps.
		/// </summary>
		void ResumePauseButton_Click(object sender)
		{
			Hide();
		}
		
		/// <summary>
		/// Starts a brand new game.
		/// </summary>
		void StartNewGame(GameSettings settings)
		{
			// Stats are reset and rebased before any world choice, so even a new game that waits
			// on the dialog starts from clean stats.
			var usr = GAccountService.Get().LocalUser.UserStats;
			usr.SessionStats.Reset();
			usr.Rebase();
			
			// Default is the current mode, state NewGame and scene index 2; cooperative switches
			// to GameSurvivalCooperative and scene 3.
			var mode = Game.Mode;
			var state = GameState.NewGame;
			var scene = 2;
			
			if (settings.Mode == EGameMode.Cooperative)
			{
				mode = GameMode.Cooperative;
				state = GameState.GameSurvivalCooperative;
				scene = 3;
			}
			
			// Stored before any start path runs, so the game reads the chosen settings.
			Options.CustomSettings = settings;
			
			// An existing world, or a random world already made here, starts directly; any other random world
			// needs the dialog first.
			if (settings.World == EGameWorldMode.Existing || (settings.World == EGameWorldMode.Random && NEW_RANDOM_WORLD_CREATED))
				ReplicatedStartGame(mode, state, scene);
			
			else if (settings.World == EGameWorldMode.Random)
			{
				// Returns at once; the game starts later from the dialog callback in
				// CreateRandomWorld_Sequence.
				Timing.RunCoroutine(CreateRandomWorld_Sequence(mode, state, scene));
				
				return;
			}
		}

		/// <summary>
		/// Shows the randomize-world dialog and starts the game from its accept callback; both
		/// outcomes unsuspend the new-game menu.
		/// </summary>
		IEnumerator<float> CreateRandomWorld_Sequence(GameMode mode, GameState state, int scene)
		{
			// When serving, the peer's timeout is set to the session timeout before the dialog,
			// and the dialog waits for that call.
			if (mode.IsServer())
				yield return PlayerRegistry.LocalPeer.SetTimeout_Async(Peer.GetSessionTimeout());
			
			_cartographerMenuPresenter.ShowRandomizeWorldDialogue_NoInput(() =>
			{
				// The host's peer is given the local world seed so clients can receive the same
				// seed.
				if (mode.IsServer())
					PlayerRegistry.LocalPeer.WorldSeed = StrandedWorld.LOCAL_WORLD_SEED;
				
				ReplicatedStartGame(mode, state, scene);
				_newGameMenuPresenter.Suspend = false;
			}, () =>
			{
				_newGameMenuPresenter.Suspend = false;
			});
		}
		
		/// <summary>
		/// Continuing a multiplayer game keeps the current mode and always uses GameSurvival with
		/// scene 3.
		/// </summary>
		void StartContinueGame()
		{
			ReplicatedStartGame(Game.Mode, GameState.GameSurvival, 3);
		}
		
		public void StartGame(GameMode mode, GameState state, int scene)
		{	
			// Undoes the time freeze Show applied, since the fade and scene load follow.
			Time.timeScale = 1f;
			
			// Unity's bool conversion checks for a destroyed view as well as null.
			if (_view)
				_view.CanvasGroup.Interactable = false;
			else
				Debug.LogError("No _view");
			
			Game.Mode = mode;
			Game.State = state;
			
			// Non-multiplayer modes connect to a local session first and start the scene in its
			// callback; multiplayer starts immediately.
			if (!Game.Mode.IsMultiplayer())
				MultiplayerMng.ConnectToLocal(() =>
				{
					_newGameMenuPresenter.Hide();
					StartScene(scene);
				});
			else
			{
				_newGameMenuPresenter.Hide();
				StartScene(scene);
			}

			// Closed straight away on both paths, even before the local connect callback runs.
			_view.PlayOnlineHostSubMenu.SetActive(false);
		}
		
		void StartScene(int scene)
		{
			FadeMode mode = FadeMode.Custom;
			// Only a GameSurvival start with _customBgd set uses the custom fade; every other case
			// fades to a solid colour.
			if (Game.State != GameState.GameSurvival || !_customBgd) mode = FadeMode.Solid;
			Singleton<Fader>.Instance.FadeOut(3f, mode, () =>
			{
				// Loaded additively once the 3 second fade has fully covered the screen.
				LoadLevel(scene, UnityEngine.SceneManagement.LoadSceneMode.Additive);
			});
		}

		/// <summary>
		/// Tears down the session: clients pop their world, scene index 3 roots and player bundles
		/// are deactivated, the peer disconnects and the multiplayer manager is destroyed.
		/// </summary>
		void CloseSession(DisconnectDetail detail)
		{
			if (Game.Mode.IsClient())
				World.PopWorld();
			
			SetSceneRootsActive(3, false);
			
			PlayerUtilities.SetPlayerBundlesActive(false);
			
			PlayerRegistry.LocalPeer.ReplicatedDisconnect(detail);
			
			// Destroyed immediately rather than at the end of the frame, so a new manager can be
			// created on return.
			if (!MultiplayerMng.Instance.IsNullOrDestroyed())
				DestroyImmediate(MultiplayerMng.Instance.gameObject);
		}

		/// <summary>
		/// Deactivates or activates the roots of every loaded scene with that build index, not only
		/// the first match.
		/// </summary>
		public static void SetSceneRootsActive(int sceneBuildIndex, bool value)
		{
			for (int i = 0; i < UnityEngine.SceneManagement.SceneManager.sceneCount; i++)
			{
				var scene = UnityEngine.SceneManagement.SceneManager.GetSceneAt(i);
				if (!scene.IsNullOrDestroyed() && scene.buildIndex == sceneBuildIndex)
				{
					foreach (var rootObj in scene.GetRootGameObjects())
					{
						if (rootObj != null)
							rootObj.SetActive(value);
					}
				}
			}
		}
		
		public void QuitToMenu(float fadeOutTime = 3f)
		{
			// Cleared so the next new game with a random world shows the randomize dialog again.
			NEW_RANDOM_WORLD_CREATED = false;
			
			_view.CanvasGroup.Interactable = false;
			// Blocks escape so the pause menu can't open during the quit fade.
			_suspend = true;
			CloseSession(DisconnectDetail.Intended);
			// Map id 15 is disabled for every player before the fade starts.
			RewiredUtilities.SetAndCacheMapsEnabled(RewiredUtilities.Players, false, 15);
			// Game.QuitToMenu runs only when the fade completes.
			Singleton<Fader>.Instance.FadeOut(fadeOutTime, FadeMode.Solid, Game.QuitToMenu);
		}
		
		void QuitToDesktop()
		{
			Game.QuitToDesktop();
		}
		
		public void LoadLevel(int level, UnityEngine.SceneManagement.LoadSceneMode mode = UnityEngine.SceneManagement.LoadSceneMode.Additive)
		{
			// The cursor is locked and hidden before loading, for gameplay.
			CursorUtils.LockState = CursorLockMode.Locked;
			CursorUtils.Visible = false;
			
			LevelLoader.LoadLevel(level, mode, SceneLoad_Started, SceneLoad_Finished);
		}
		
		void SceneLoad_Started()
		{
			// The menu is hidden when loading starts, which restores maps and stops the menu
			// tracks.
			Hide();
			_loadingScreenPresenter.Show("TEXT_SCREEN_LABEL_LOADING");
		}

		void SceneLoad_Finished()
		{
			_loadingScreenPresenter.Hide();
			
			// The texture is disabled and its object deactivated; SetBackgroundTexture reverses
			// both.
			_view.BackgroundTexture.Enabled = false;								//will still register input, so disable the game object as well when finished
			_view.BackgroundTexture.transform.gameObject.SetActive(false);
		}
		
		public void ShowJoinSessionDialog(Action onTimeout = null, EmptyEventHandler onSkip = null)
		{
			// Hide re-enables this map for the owner, as does HideJoinSessionDialog.
			RewiredUtilities.SetAndCacheMapsEnabled(_currentPlayerInput, false, 8); //This gets reenabled in hide.
			
			// A dialog without buttons; it can be declined only through onSkip, if one is given.
			_joinSessionDialog = DialogueBox.Show(_currentPlayerInput, "NEW_GAME_MENU_LABEL_TITLE", "PLAY_ONLINE_MENU_CREATE_SESSION_CREATING", DialogueButton.None);
			if (onSkip != null)
				_joinSessionDialog.Decline += onSkip;
			
			// The handle is kept so HideJoinSessionDialog can stop the timeout before it fires.
			_joinSessionDialogTimeout = Timing.RunCoroutine(TimeOut_Sequence(onTimeout));
		}
		
		IEnumerator<float> TimeOut_Sequence(Action onTimeout)
		{
			// Waits 30 seconds; a null callback means nothing happens at the end.
			yield return Timing.WaitForSeconds(SESSION_TIMEOUT);
			onTimeout?.Invoke();
		}
		
		DialogueBoxViewAdapter	_joinSessionDialog;
		CoroutineHandle			_joinSessionDialogTimeout;
		/// <summary>
		/// Destroys the join dialog and stops a pending timeout so onTimeout never fires after the
		/// dialog is gone.
		/// </summary>
		public void HideJoinSessionDialog()
		{
			RewiredUtilities.SetAndCacheMapsEnabled(_currentPlayerInput, true, 8);
			_joinSessionDialog?.Destroy();
			if (_joinSessionDialogTimeout.IsValid && _joinSessionDialogTimeout.IsRunning)
				_joinSessionDialogTimeout.IsRunning = false;
		}
		
		public void ShowNewGameMenuPresenter()
		{
			_newGameMenuPresenter.Show();
		}
		
		void MPFriendlyQuit()
		{
			// Clears the busy flag set when the quit dialog opened.
			MultiplayerMng.UpdateSessionToken_IsBusy(false);
			if (Game.Mode.IsServer())
			{
				//Notify the clients.
				new ReplicateQuitToMenu().Post();
				
				// The host waits 0.33 seconds after posting so peers get the quit message before
				// the session closes; unscaled, since the pause menu has stopped game time.
				PrinelixTiming.WaitAnd(0.33f, () => QuitToMenu(3f), TimingUpdateMode.Unscaled);
			}
			else
			{
				// A client returns to the menu straight away with the default 3 second fade.
				QuitToMenu(3f);
			}
		}
		
		/// <summary>
		/// Hosts post a ReplicateStartGame first and then start locally; clients and single player
		/// only start locally.
		/// </summary>
		public void ReplicatedStartGame(GameMode mode, GameState state, int scene)
		{
			if (mode.IsServer())
			{
				new ReplicateStartGame()
				{
					// HostGame is sent to peers as Cooperative_LobbyHidden and any other serving
					// mode as HostGame.
					Mode = (int)(mode == GameMode.HostGame ? GameMode.Cooperative_LobbyHidden : GameMode.HostGame),
					State = (int)state,
					Scene = scene
				}.Post();
			}
			
			StartGame(mode, state, scene);
		}
		
		/// <summary>
		/// Activates the background if it was turned off after a scene load, then shares the
		/// texture with the Fader for custom fades.
		/// </summary>
		void SetBackgroundTexture(Texture2D texture)
		{
			if (!_view.BackgroundTexture.transform.gameObject.activeSelf)
			{
				_view.BackgroundTexture.Enabled = true;
				_view.BackgroundTexture.transform.gameObject.SetActive(true);
			}
			
			_view.BackgroundTexture.Texture = texture;
			Singleton<Fader>.Instance.SetCustomTexture(texture);
		}
		
		Texture2D LoadTextureBytes(string path)
		{
			// A missing file yields null rather than an exception.
			if (!File.Exists(path))
				return null;
			
			byte[] fileData;
			using (var fileStream = new FileStream(path, FileMode.Open, FileAccess.Read))
			{
				fileData = new byte[fileStream.Length];
				// The whole file is read into a buffer sized to the stream length before decoding.
				fileStream.Read(fileData, 0, (int)fileStream.Length);
			}
			
			return LoadTextureBytes(fileData);
		}
		
		Texture2D LoadTextureBytes(byte[] bytes)
		{
			if (bytes == null) return null;
			
			// LoadImage resizes this 1 by 1 texture to the image's size; a bytes that fails to
			// decode returns null instead of the placeholder.
			var tex = new Texture2D(1, 1);
			if (tex.LoadImage(bytes))
				return tex;

			return null;
		}
		#endregion
		
		#region MultiplayerMessages
		
		#endregion
		
		#region Utilities
		
		/// <summary>
		/// Depends on ValidateContinueButtons having already set button visibility; it does not
		/// check the save files itself.
		/// </summary>
		protected bool IsContinueButtonAvailable()
		{
			return _view.ContinueButton.Visible || _view.ContinueCoopButton.Visible;
		}
		
		#endregion
		
		#region Network Tests
		
		
		/// <summary>
		/// Async void: callers return immediately and one of the callbacks runs later; menu input
		/// is blocked until the check completes.
		/// </summary>
		public async void CheckOnlineAvailable(Action onAvailable, Action onNotAvailableDialogueDismissed, System.Action onNotAvailable = null)
		{
			_view.CanvasGroup.Interactable = false;
			// Any status other than Reachable counts as unavailable.
			if ((NetworkConnectivity.EStatus)await NetworkConnectivity.CheckHttpConnectivityAsync() != NetworkConnectivity.EStatus.Reachable)
			{
				// Input is restored and onNotAvailable runs before the error dialog;
				// onNotAvailableDialogueDismissed runs only when the dialog is accepted.
				_view.CanvasGroup.Interactable = true;
				onNotAvailable?.Invoke();
				DialogueBox.Show(_currentPlayerInput, "TEXT_ERROR", "PLAY_ONLINE_MENU_CREATE_SESSION_CREATING_ERROR_CONNECTING", DialogueButton.Ok, DialogueIcon.Warning)
					.Accept += () =>
					{
						onNotAvailableDialogueDismissed?.Invoke();
					};
				return;
			}
			
			_view.CanvasGroup.Interactable = true;
			onAvailable?.Invoke();
		}
		
		#endregion
		
		/// <summary>
		/// The screens of the main menu.
		/// </summary>
		private enum MainMenuScreen
		{
			/// <summary>
			/// Values stored in _currentSubScreen; AttemptToGoToPreviousScreen maps each non-root
			/// value to one step back.
			/// </summary>
			MAIN				= 0,
			PLAY				= 1,
			PLAY_ONLINE			= 2,
			HOST				= 3,
			HOST_NEW_GAME		= 4,
			HOST_CONTINUE_GAME	= 5,
			JOIN				= 6
		}
	}
}
