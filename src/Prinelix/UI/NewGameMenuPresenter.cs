/*
 * Runs the menu for setting up a new game, whether local, hosted online or joined as a client. It
 * fills each option button from an enum's Description attributes, sets the selections from
 * defaults or from the save file, and shows, hides or locks controls by the current GameMode. When
 * Start is accepted it builds a GameSettings and hands it to StartCallback, or calls
 * StartMultiplayerContinueCallback when a saved online game is being resumed. Online, option
 * clicks are written to PlayerRegistry.ServerPeer, and ServerPeerObserver copies replicated values
 * back into the buttons. Initialize must run before Show, and Hide and OnDestroy undo the
 * listeners that Show and Awake add.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using Rewired;
using Renmelia;
using Prinelix.Events;
using Prinelix.Language;
using Prinelix.AccountServices;
using Prinelix.Utilities.Reflection;
using Prinelix.Intro;
using BravaNia = Prinelix.Utilities.BravaNia;

namespace Prinelix.UI
{
    /// <summary>
    /// Owns one view adapter and two player preview views, and reacts to view events, Rewired
    /// controller changes, scene loads and network player events.
    /// </summary>
    public class NewGameMenuPresenter : MonoBehaviour
    {
        /// <summary>
        /// Backing field for Instance; Show assigns the presenter being shown.
        /// </summary>
        static NewGameMenuPresenter _Instance;

        [SerializeField]
        private MainMenuPresenter _mainMenuPresenter;
        [SerializeField]
        private NewGameMenuViewAdapterBase _view;
        [SerializeField]
        private PlayerPreviewViewBase _p1PreviewView;
        [SerializeField]
        private PlayerPreviewViewBase _p2PreviewView;

        /// <summary>
        /// Parent view whose HideView closes this menu; it is subscribed in Initialize and
        /// unsubscribed in OnDestroy.
        /// </summary>
        private IViewAdapter _parent;

        // Multiplayer
        private bool _clientConnected;
        /// <summary>
        /// True only while ServerPeerObserver is writing replicated values, so
        /// OptionButton_SelectionChanged does not replace the tooltip for changes the local player
        /// did not make.
        /// </summary>
        private bool _selectionChangedViaReplication;
        /// <summary>
        /// Read from the main menu in Show and also set by a replicated Continuing value of 1.
        /// While true, the game options stay locked and ActualStart calls
        /// StartMultiplayerContinueCallback instead of StartCallback.
        /// </summary>
        private bool _continueMPGame;

        private bool _suspend;
        public bool Suspend
        {
            get { return _suspend; }
            set
            {
                // Host buttons are turned off while suspended and back on when the flag is
                // cleared.
                _suspend = value;
                (_view as TMPNewGameMenuViewAdapter).ToggleHostButtons(!value);
            }
        }
        /// <summary>
        /// Copied from Suspend at the end of each Update, so CheckInput sees last frame's value. An
        /// escape press in the frame that a dialog clears Suspend is therefore still ignored and
        /// does not also trigger Back.
        /// </summary>
        private bool _lateSuspend;

        public static NewGameMenuPresenter Instance
        {
            get
            {
                if ( _Instance == null )
                {
                    _Instance = new NewGameMenuPresenter();
                }

                return _Instance;
            }
            set { _Instance = value; }
        }
        //=========================================================================
        public event Action ShowView;
        public event Action HideView;

        /// <summary>
        /// Receives the settings built in ActualStart when a new game starts; OnDestroy clears it.
        /// </summary>
        public Action<GameSettings> StartCallback;
        public Action StartMultiplayerContinueCallback;


        /// <summary>
        /// Dialog warning that not every peer is present; it is kept so a later StartGame can check
        /// whether it is still showing and OnDisconnect can destroy it.
        /// </summary>
        private DialogueBoxViewAdapter _notAllPlayersDialog;
        private GameMode _gameMode;
        /// <summary>
        /// Every button the menu can move through, in top-to-bottom order; used to set vertical
        /// navigation and to pick the first button to select.
        /// </summary>
        private IButtonViewAdapter[] _navigableItems;
        //=========================================================================
        public void Initialize(IViewAdapter parent)
        {
            // Show goes through UpdateUILayout, which iterates the array built below, so this has
            // to run before the first Show.
            _parent = parent;

            if ( !BravaNia.IsNullOrDestroyed(_parent) )
            {
                _parent.HideView += Hide;
            }

            // The order here is the navigation order; adding a button to the view also means
            // adding it here for it to be reset, navigated and selectable.
            _navigableItems = new []
            {
                _view.WorldOptionButton,
                _view.ModeOptionButton,
                _view.DifficultyOptionButton,
                _view.WildlifeOptionButton,
                _view.GenderOptionButton,
                _view.Gender2OptionButton,
                _view.StartingCrateOptionButton,
                _view.PermadeathOptionButton,
                _view.CopyCodeButton,
                _view.KickButton,
                _view.StartButton,
                _view.BackButton
            };
        }

        /// <summary>
        /// Options are filled and set to their defaults before any handler is attached, and the
        /// view is hidden at the end so the menu starts closed until Show.
        /// </summary>
        void Awake()
        {
            PopulateControls();
            SetControlsSelections();

            // Lets the presenter remove itself once a scene other than the main menu loads.
            SceneManager.sceneLoaded += SceneManager_SceneLoaded;

            // A controller being plugged in or removed can change whether the second player counts
            // as connected, so both refresh the gender previews.
            ReInput.ControllerConnectedEvent += Rewired_OnControllerConnected;
            ReInput.ControllerDisconnectedEvent += Rewired_OnControllerDisconnected;

            _view.ShowView += View_ShowView;
            _view.HideView += View_HideView;
            // Click handlers on the option buttons write the new choice to the server peer when
            // online.
            _view.CopyCodeButton.Click += CopyCodeButton_Click;
            _view.KickButton.Click += KickButton_Click;
            _view.StartButton.Click += StartButton_Click;
            _view.BackButton.Click += BackButton_Click;
            _view.ModeOptionButton.SelectionChanged += ModeOptionButton_SelectionChanged;
            _view.GenderOptionButton.SelectionChanged += GenderOptionButton_SelectionChanged;
            _view.Gender2OptionButton.SelectionChanged += Gender2OptionButton_SelectionChanged;
            _view.DifficultyOptionButton.Click += GameDifficultyButton_Click;
            _view.WorldOptionButton.Click += WorldTypeSelection_Click;
            _view.GenderOptionButton.Click += CharacterSelectionButton_Click;
            _view.Gender2OptionButton.Click += Character2SelectionButton_Click;
            _view.PermadeathOptionButton.Click += PermadeathSelection_Click;
            _view.WildlifeOptionButton.Click += WildlifeStateButton_Click;
            _view.StartingCrateOptionButton.Click += StartingCrateButton_Click;

            // Only the option buttons get tooltip and selection-changed handlers; Copy Code, Kick,
            // Start and Back have no tooltip wiring.
            WireButtonEvents(_view.ModeOptionButton);
            WireButtonEvents(_view.DifficultyOptionButton);
            WireButtonEvents(_view.WorldOptionButton);
            WireButtonEvents(_view.GenderOptionButton);
            WireButtonEvents(_view.Gender2OptionButton);
            WireButtonEvents(_view.PermadeathOptionButton);
            WireButtonEvents(_view.WildlifeOptionButton);
            WireButtonEvents(_view.StartingCrateOptionButton);

            // Missing preview views are replaced by NullPlayerPreviewView.Instance, so the
            // SetState, Show and Hide calls made later need no null checks.
            if ( _p1PreviewView == null )
            {
                _p1PreviewView = NullPlayerPreviewView.Instance;
                Debug.Log("");
            }

            if ( _p2PreviewView == null )
            {
                _p2PreviewView = NullPlayerPreviewView.Instance;
                Debug.Log("");
            }

            _view.Hide();
        }

        /// <summary>
        /// Mirrors Awake and Initialize. The network listeners are removed only if the game mode
        /// recorded at the last Show is multiplayer.
        /// </summary>
        void OnDestroy()
        {
            if ( !BravaNia.IsNullOrDestroyed(_parent) )
            {
                _parent.HideView -= Hide;
            }

            SceneManager.sceneLoaded -= SceneManager_SceneLoaded;

            if ( _gameMode.IsMultiplayer() )
            {
                EventManager.RemoveListener<PlayerConnectedEvent>(OnConnect);
                EventManager.RemoveListener<PlayerDisconnectedEvent>(OnDisconnect);
                PlayerRegistry.ServerPeer?.RemoveListener(ServerPeerObserver);
            }

            ReInput.ControllerConnectedEvent -= Rewired_OnControllerConnected;
            ReInput.ControllerDisconnectedEvent -= Rewired_OnControllerDisconnected;

            _view.ShowView -= View_ShowView;
            _view.HideView -= View_HideView;
            _view.CopyCodeButton.Click -= CopyCodeButton_Click;
            _view.KickButton.Click -= KickButton_Click;
            _view.StartButton.Click -= StartButton_Click;
            _view.BackButton.Click -= BackButton_Click;
            _view.ModeOptionButton.SelectionChanged -= ModeOptionButton_SelectionChanged;
            _view.GenderOptionButton.SelectionChanged -= GenderOptionButton_SelectionChanged;
            _view.Gender2OptionButton.SelectionChanged -= Gender2OptionButton_SelectionChanged;

            UnwireButtonEvents(_view.ModeOptionButton);
            UnwireButtonEvents(_view.DifficultyOptionButton);
            UnwireButtonEvents(_view.WorldOptionButton);
            UnwireButtonEvents(_view.GenderOptionButton);
            UnwireButtonEvents(_view.Gender2OptionButton);
            UnwireButtonEvents(_view.PermadeathOptionButton);
            UnwireButtonEvents(_view.WildlifeOptionButton);
            UnwireButtonEvents(_view.StartingCrateOptionButton);

            // Clearing the public events lets the presenter drop its subscribers when it is
            // destroyed.
            ShowView = null;
            HideView = null;
            StartCallback = null;
        }

        private void SceneManager_SceneLoaded(Scene scene, LoadSceneMode mode)
        {
            // Loading any scene other than the main menu destroys both the view object and this
            // presenter.
            if ( scene.buildIndex != (int)SceneIndex.MainMenu )
            {
                BravaNia.Destroy(_view.gameObject);
                BravaNia.Destroy(gameObject);
            }
        }

        /// <summary>
        /// Each button's entries come from the Description attributes of one enum. Because
        /// SelectedIndex is later cast straight back to that enum, entry order has to match the
        /// enum's underlying values; for example index 1 of the mode button becomes (EGameMode)1.
        /// </summary>
        private void PopulateControls()
        {
            _view.WorldOptionButton.Initialize(Reflection.GetAttributes<DescriptionAttribute>(typeof(EGameWorldMode)));
            _view.ModeOptionButton.Initialize(Reflection.GetAttributes<DescriptionAttribute>(typeof(EGameMode)));
            _view.DifficultyOptionButton.Initialize(Reflection.GetAttributes<DescriptionAttribute>(typeof(EGameDifficultyMode)));
            _view.WildlifeOptionButton.Initialize(Reflection.GetAttributes<DescriptionAttribute>(typeof(EGameWildlifeMode)));
            _view.GenderOptionButton.Initialize(Reflection.GetAttributes<DescriptionAttribute>(typeof(EGameGenderMode)));
            _view.Gender2OptionButton.Initialize(Reflection.GetAttributes<DescriptionAttribute>(typeof(EGameGenderMode)));
            _view.PermadeathOptionButton.Initialize(Reflection.GetAttributes<DescriptionAttribute>(typeof(EGamePermadeathMode)));
            _view.StartingCrateOptionButton.Initialize(Reflection.GetAttributes<DescriptionAttribute>(typeof(EGameStartingCrate)));
        }

        /// <summary>
        /// Defaults for a fresh game: existing world, single player, normal difficulty and
        /// wildlife, male for both characters, permadeath and starting crate off.
        /// </summary>
        private void SetControlsSelections()
        {
            _view.WorldOptionButton.SelectedIndex = Reflection.GetIndex(EGameWorldMode.Existing);
            _view.ModeOptionButton.SelectedIndex = Reflection.GetIndex(EGameMode.Single);
            _view.DifficultyOptionButton.SelectedIndex = Reflection.GetIndex(EGameDifficultyMode.Normal);
            _view.WildlifeOptionButton.SelectedIndex = Reflection.GetIndex(EGameWildlifeMode.Normal);
            _view.GenderOptionButton.SelectedIndex = Reflection.GetIndex(EGameGenderMode.Male);
            _view.Gender2OptionButton.SelectedIndex = Reflection.GetIndex(EGameGenderMode.Male);
            _view.PermadeathOptionButton.SelectedIndex = Reflection.GetIndex(EGamePermadeathMode.Off);
            _view.StartingCrateOptionButton.SelectedIndex = Reflection.GetIndex(EGameStartingCrate.Off);
        }

        /// <summary>
        /// Loads the save for the current game mode and then reads the selections from
        /// Options.CustomSettings. The mode button is left unchanged.
        /// </summary>
        private void LoadSavedControlsSelections()
        {
            SaveManager.LoadSaveFile(_gameMode);
            _view.DifficultyOptionButton.SelectedIndex = Reflection.GetIndex(Options.CustomSettings.Difficulty);
            _view.GenderOptionButton.SelectedIndex = Reflection.GetIndex(Options.CustomSettings.Gender);
            _view.Gender2OptionButton.SelectedIndex = Reflection.GetIndex(Options.CustomSettings.Gender2);
            _view.WorldOptionButton.SelectedIndex = Reflection.GetIndex(Options.CustomSettings.World);
            _view.PermadeathOptionButton.SelectedIndex = Reflection.GetIndex(Options.CustomSettings.Permadeath);
            _view.WildlifeOptionButton.SelectedIndex = Reflection.GetIndex(Options.CustomSettings.Wildlife);
            _view.StartingCrateOptionButton.SelectedIndex = Reflection.GetIndex(Options.CustomSettings.StartingCrate);
        }

        private void WireWidgetEvents(IOptionWidgetViewAdapter widget)
        {
            widget.Selected += OptionWidget_Selected;
            widget.MouseEnter += OptionWidget_MouseEnter;
            widget.MouseLeave += OptionWidget_MouseLeave;
        }

        private void WireButtonEvents(IOptionButtonViewAdapter button)
        {
            button.SelectionChanged += OptionButton_SelectionChanged;

            WireWidgetEvents(button);
        }


        private void UnwireWidgetEvents(IOptionWidgetViewAdapter widget)
        {
            widget.Selected -= OptionWidget_Selected;
            widget.MouseEnter -= OptionWidget_MouseEnter;
            widget.MouseLeave -= OptionWidget_MouseLeave;
        }

        private void UnwireButtonEvents(IOptionButtonViewAdapter button)
        {
            button.SelectionChanged -= OptionButton_SelectionChanged;

            UnwireWidgetEvents(button);
        }

        /// <summary>
        /// Unlocks the achievement that IsStartingCrateEnabled checks before showing the starting
        /// crate option.
        /// </summary>
        private void UnlockCrateAchievement()
        {
            GAchievementsHandler.Get().UnlockAchievement(EAchievement.OUT_OF_THE_FRYING_PAN);
        }
        //=========================================================================
        public void Show()
        {
            // Later code that goes through Instance reaches whichever presenter was shown most
            // recently.
            Instance = this;

            _gameMode = Game.Mode;
            _clientConnected = false;
            // Must be read before the server branch below, which publishes it and chooses between
            // saved and default selections.
            _continueMPGame = _mainMenuPresenter.ContinuingMultiplayerGame;

            var title = new PlatformLocalizedText();
            if ( _gameMode.IsServer() )
            {
                title.SetTerm("HOST_GAME_MENU_LABEL_TITLE");

                // The Continuing flag goes to the peer as 1 or 0, which ServerPeerObserver reads
                // back as Peer.Params.Continuing.
                PlayerRegistry.ServerPeer.Continuing = _continueMPGame ? 1 : 0;
                if ( _continueMPGame )
                {
                    LoadSavedControlsSelections();
                }
                else
                {
                    SetControlsSelections();
                }
                // Pushes every current selection to the server peer so a joining client receives
                // the host's choices.
                UpdateServerPeerOptions();
            }
            else if ( _gameMode.IsClient() )
            {
                title.SetTerm("PLAY_ONLINE_MENU_BUTTON_JOIN");
                // A client is shown this menu only once it has joined, so the other player counts
                // as present. Its selections are not reset here; they arrive through
                // ServerPeerObserver.
                _clientConnected = true;
            }
            else
            {
                title.SetTerm("NEW_GAME_MENU_LABEL_TITLE");
                SetControlsSelections();
            }

            // These listeners are removed again in Hide, in OnDestroy and, when a disconnect
            // dialog is shown, in OnDisconnect.
            if ( _gameMode.IsMultiplayer() )
            {
                EventManager.AddListener<PlayerConnectedEvent>(OnConnect);
                EventManager.AddListener<PlayerDisconnectedEvent>(OnDisconnect);
                PlayerRegistry.ServerPeer.AddListner(ServerPeerObserver);

                _view.LobbyNameLabel.Text = MultiplayerMng.GetSessionToken().Name;
                _view.RegionLabel.Text = MultiplayerMng.GetCloudRegion() ?? "";
                // The join code is built from the session name and the cloud region index, and is
                // shown next to the lobby name and region.
                _view.CodeLabel.Text = Game.MultiplayerSessionName.ToCode(MultiplayerMng.GetCloudRegionIndex());
            }

            ControllerFocus.Instance?.Subscribe(_view);

            _view.TitleLabel.Text = title.GetLocalizedText();
            _view.Show();
            // Called after _view.Show because UpdateUILayout does nothing while the view is
            // hidden.
            UpdateUILayout(true);
        }

        /// <summary>
        /// Sets every navigable button active and interactable, then hides or locks them one by one
        /// from the predicates below. A host without a client shows the lobby details, copy code,
        /// code label and start buttons, and hides mode and kick; kick appears once
        /// _clientConnected is true.
        /// </summary>
        private void UpdateUILayout(bool selectFirstButton)
        {
            if ( !_view.Visible ) return;

            foreach( var item in _navigableItems )
            {
                item.transform.gameObject.SetActive(true);
                item.Interactable = true;
            }

            _view.LobbyDetails.SetActive(IsLobbyEnabled());
            _view.StartingCrateOptionButton.transform.gameObject.SetActive(IsStartingCrateEnabled());
            _view.ModeOptionButton.transform.gameObject.SetActive(IsModeEnabled());
            _view.CopyCodeButton.transform.gameObject.SetActive(IsCopyCodeEnabled());
            _view.KickButton.transform.gameObject.SetActive(IsKickButonEnabled());
            _view.StartButton.transform.gameObject.SetActive(IsStartButtonEnabled());
            _view.CodeLabel.transform.parent.gameObject.SetActive(IsCodeLabelEnabled());

            // Game options can be changed only by the master and only for a new game. The world
            // option stays locked in any online game.
            var character1Interactable = _gameMode.IsMaster() && !_continueMPGame;
            _view.WorldOptionButton.Interactable = character1Interactable;
            if ( _gameMode.IsMultiplayer() )
            {
                _view.WorldOptionButton.Interactable = false;
            }

            _view.ModeOptionButton.Interactable = character1Interactable;
            _view.DifficultyOptionButton.Interactable = character1Interactable;
            _view.WildlifeOptionButton.Interactable = character1Interactable;
            _view.StartingCrateOptionButton.Interactable = character1Interactable;
            _view.PermadeathOptionButton.Interactable = character1Interactable;
            // Navigation is not updated here because the full order is set on the next line.
            UpdateGenderUI(false);

            _navigableItems.SetVerticalNaviationOrder();

            if( selectFirstButton )
            {
                // Selects the first entry that GetActive(0, 1) returns, if there is one.
                _navigableItems.GetActive(0, 1)?.Select();
            }
        }

        /// <summary>
        /// Updates the two character previews and the second gender button. It returns early while
        /// the view is hidden, so calls from controller or replication events in that state change
        /// nothing.
        /// </summary>
        private void UpdateGenderUI(bool updateNavigation = true)
        {
            if( !_view.Visible ) return;
            // On a client the roles swap: the client's own character is Gender2, so the first
            // preview shows Gender2 and the second shows Gender. For example, host Male and client
            // Female gives the client a Female first preview.
            var gender = (EGameGenderMode) (_gameMode.IsClient() ? _view.Gender2OptionButton.SelectedIndex : _view.GenderOptionButton.SelectedIndex);
            var gender2 = (EGameGenderMode) (_gameMode.IsClient() ? _view.GenderOptionButton.SelectedIndex : _view.Gender2OptionButton.SelectedIndex);

            PlayerModelPreviewFlags p1State = PlayerModelPreviewFlags.None;
            p1State |= PlayerModelPreviewFlags.Connected;
            p1State |= (gender == EGameGenderMode.Male ? PlayerModelPreviewFlags.Male : PlayerModelPreviewFlags.Female);

            PlayerModelPreviewFlags p2State = PlayerModelPreviewFlags.None;
            // The second player counts as connected if Rewired reports at least two connected
            // players or a remote client has joined.
            p2State |= (RewiredUtilities.ConnectedPlayers.Count() >= 2 || _clientConnected ? PlayerModelPreviewFlags.Connected : PlayerModelPreviewFlags.Disconnected);
            p2State |= (gender2 == EGameGenderMode.Male ? PlayerModelPreviewFlags.Male : PlayerModelPreviewFlags.Female);

            _p1PreviewView.SetState(p1State);
            _p1PreviewView.Show();


            _p2PreviewView.SetState(p2State);
            var selectedMode = GetModeFromView();
            // The second character is shown for local cooperative mode or, online, once a client
            // is connected; otherwise both its preview and its button are hidden.
            if ( (!_gameMode.IsMultiplayer() && selectedMode == EGameMode.Cooperative) || (_gameMode.IsMultiplayer()) && _clientConnected )
            {
                _view.Gender2OptionButton.Show();
                _p2PreviewView.Show();
            }
            else
            {
                _p2PreviewView.Hide();
                _view.Gender2OptionButton.Hide();
            }

            // Locally both genders can be changed. Online, and only for a new game, the host owns
            // Gender and the client owns Gender2.
            _view.GenderOptionButton.Interactable = IsGenderInteractable();
            _view.Gender2OptionButton.Interactable = IsGender2Interactable();

            if ( updateNavigation )
            {
                _navigableItems.SetVerticalNaviationOrder();
            }
        }

        bool IsLobbyEnabled()
        {
            return _gameMode.IsMultiplayer();
        }

        /// <summary>
        /// The starting crate option is visible only after the OUT_OF_THE_FRYING_PAN achievement is
        /// unlocked.
        /// </summary>
        bool IsStartingCrateEnabled()
        {
            return GAchievementsHandler.Get().IsAchievementUnlocked(EAchievement.OUT_OF_THE_FRYING_PAN);
        }

        bool IsModeEnabled()
        {
            return !_gameMode.IsMultiplayer();
        }

        bool IsCopyCodeEnabled()
        {
            return _gameMode.IsServer();
        }

        /// <summary>
        /// Kick is offered only to the host and only while a client is present.
        /// </summary>
        bool IsKickButonEnabled()
        {
            return _gameMode.IsServer() && _clientConnected;
        }

        bool IsStartButtonEnabled()
        {
            return _gameMode.IsMaster();
        }

        bool IsCodeLabelEnabled()
        {
            return _gameMode.IsServer();
        }

        bool IsGenderInteractable()
        {
            return !_gameMode.IsMultiplayer() || (!_continueMPGame && _gameMode.IsServer());
        }

        bool IsGender2Interactable()
        {
            return !_gameMode.IsMultiplayer() || (!_continueMPGame && _gameMode.IsClient());
        }

        /// <summary>
        /// Online games always report Single, because the mode button is hidden there and its index
        /// is not used.
        /// </summary>
        EGameMode GetModeFromView()
        {
            return !_gameMode.IsMultiplayer()
                ? (EGameMode)_view.ModeOptionButton.SelectedIndex
                : EGameMode.Single;
        }

        public void Hide()
        {
            // Stops controller focus from being sent to the hidden view.
            ControllerFocus.Instance?.Unsubscribe(_view);

            // The Mode and Start buttons are set active again here; UpdateUILayout sets them from
            // the predicates on the next Show.
            _view.ModeOptionButton.transform.gameObject.SetActive(true);
            _view.StartButton.transform.gameObject.SetActive(true);

            _p1PreviewView.Hide();
            _p2PreviewView.Hide();
            _view.Hide();

            // Uses the mode recorded at Show, so the listeners added there are the ones removed.
            if ( _gameMode.IsMultiplayer() )
            {
                EventManager.RemoveListener<PlayerConnectedEvent>(OnConnect);
                EventManager.RemoveListener<PlayerDisconnectedEvent>(OnDisconnect);
                PlayerRegistry.ServerPeer?.RemoveListener(ServerPeerObserver);
            }
        }

        private void View_ShowView()
        {
            ShowView?.Invoke();
        }

        private void View_HideView()
        {
            HideView?.Invoke();
        }
        //=========================================================================
        //=========================================================================
        private void CheckInput()
        {
            // While a dialog box is notifying, escape and cancel belong to the dialog, not this
            // menu.
            if ( DialogueBox.Notifying )
            {
                return;
            }

            var p1 = ReInput.players.GetPlayer(0);
            // Only player 0's escape or cancel acts as Back, and only when the menu was not
            // suspended last frame and is visible.
            if ( p1.GetButtonDown(RewiredAction.UI_Escape) || p1.GetButtonDown(RewiredAction.UI_Cancel) )
            {
                if ( !_lateSuspend && _view.Visible )
                {
                    BackButton_Click(null);
                }
            }
        }

        /// <summary>
        /// Runs every frame even while hidden; the ping label and copy shortcut depend only on the
        /// game mode.
        /// </summary>
        void Update()
        {
            CheckInput();

            if ( _gameMode.IsMultiplayer() )
            {
                var hasConnections = false;
                foreach ( var connection in Photon.Bolt.BoltNetwork.Connections )
                {
                    // PingAliased is scaled by 1000 and shown in milliseconds, so 0.045 becomes
                    // "45 ms". With several connections the label ends with the last one's ping.
                    int ping = (int) (connection.PingAliased * 1000);
                    _view.PingLabel.Text = string.Format("{0} ms", ping);
                    hasConnections = true;
                }
                // With no connection the label shows "---" in place of a ping.
                if ( !hasConnections )
                {
                    _view.PingLabel.Text = "---";
                }
            }

            // GetKey is true for every frame the key is held, so holding C on the host copies the
            // code each frame.
            if ( _gameMode.IsServer() && Input.GetKey(KeyCode.C) )
            {
                CopyCodeButton_Click(null);
            }

            // Recorded last so the next frame's CheckInput sees this frame's suspend state.
            _lateSuspend = Suspend;
        }

        private void Rewired_OnControllerConnected(ControllerStatusChangedEventArgs args)
        {
            UpdateGenderUI();
        }

        private void Rewired_OnControllerDisconnected(ControllerStatusChangedEventArgs args)
        {
            UpdateGenderUI();
        }

        /// <summary>
        /// Only the host reacts, and only to player id 1, the remote client. Later connect events
        /// are ignored until a disconnect clears _clientConnected.
        /// </summary>
        public void OnConnect(PlayerConnectedEvent @event)
        {
            if ( _view.Visible && !_clientConnected )
            {
                if ( _gameMode.IsServer() && @event.PlayerId == 1 )
                {
                    _clientConnected = true;
                    UpdateUILayout(false);
                }
            }
        }

        /// <summary>
        /// Handles disconnects only while the menu is visible. Any open not-all-players dialog is
        /// destroyed first because the peer set has changed.
        /// </summary>
        private void OnDisconnect(PlayerDisconnectedEvent @event)
        {
            if ( _view.Visible )
            {
                var title = string.Empty;
                var content = string.Empty;

                if ( _notAllPlayersDialog != null )
                {
                    _notAllPlayersDialog.Destroy();
                }

                // When the event carries a dialog, this menu stops listening and switches player 0
                // from basic UI maps to chat UI maps with the cursor on, so the warning can be
                // used; accepting it hides the menu.
                if ( @event.TryGetDisconnectDialog(out title, out content) )
                {
                    EventManager.RemoveListener<PlayerConnectedEvent>(OnConnect);
                    EventManager.RemoveListener<PlayerDisconnectedEvent>(OnDisconnect);

                    var player = ReInput.players.GetPlayer(0);
                    RewiredUtilities.SetAndCacheMapsEnabled(player, false, ControllerMapFlags.BasicUI);
                    RewiredUtilities.SetAndCacheMapsEnabled(player, true, ControllerMapFlags.ChatUI);
                    RewiredUtilities.SetCursorEnabled(player, true);

                    var dbvm = DialogueBox.Show(player, title, content, DialogueButton.Ok, DialogueIcon.Warning);
                    dbvm.Accept += () => { Hide(); };
                }
                else
                {
                    // With no dialog, the host returns to the no-client layout when player 1
                    // leaves, and a client simply closes the menu.
                    if ( _gameMode.IsServer() && @event.PlayerId == 1 )
                    {
                        _clientConnected = false;
                        UpdateUILayout(false);
                    }

                    if ( _gameMode.IsClient() )
                    {
                        Hide();
                    }
                }
            }
        }

        private void CopyCodeButton_Click(object sender)
        {
            _view.CodeLabel.Text.CopyToClipboard();
        }

        // Closes the Client's connection
        private void KickButton_Click(object sender)
        {
            // Selection moves to the first active button before the kick, because Kick is hidden
            // once the disconnect clears _clientConnected.
            _navigableItems.GetActive(0, 1)?.Select();
            MultiplayerMng.BlockCurrentClientId();
            // The client id is blocked before peer 1 is disconnected with the Kicked_By_Server
            // reason.
            PlayerUtilities.GetPeerFromId(1)?.ReplicatedDisconnect(DisconnectDetail.Kicked_By_Server);
        }

        private void StartButton_Click(object sender)
        {
            // The mode is read before branching; online it is always Single.
            var mode = GetModeFromView();
            if ( _gameMode.IsMultiplayer() )
            {
                // Online, the overwrite warning appears only for a new game and only when
                // CheckSaveFileVersion reports true for the multiplayer save; accepting it calls
                // StartGame.
                if ( !_continueMPGame && SaveManager.CheckSaveFileVersion(GameMode.Multiplayer) )
                {
                    DialogueBox.Show(ReInput.players.GetPlayer(0), "NEW_GAME_MENU_DB_WARNING_TITLE", "NEW_GAME_MENU_DB_WARNING_OVERWRITE_DESC", DialogueButton.YesNo, DialogueIcon.None)
                        .Accept += StartGame;
                    return;
                }

                StartGame();
            }
            else
            {
                // Locally the warning checks the save for the mode that is selected, single or
                // cooperative.
                if ( (mode == EGameMode.Single && SaveManager.CheckSaveFileVersion(GameMode.Single))
                     || (mode == EGameMode.Cooperative && SaveManager.CheckSaveFileVersion(GameMode.Cooperative)) )
                {
                    DialogueBox.Show(ReInput.players.GetPlayer(0), "NEW_GAME_MENU_DB_WARNING_TITLE", "NEW_GAME_MENU_DB_WARNING_OVERWRITE_DESC", DialogueButton.YesNo, DialogueIcon.None)
                        .Accept += StartGame;
                    return;
                }

                StartGame();
            }
        }

        private void BackButton_Click(object sender)
        {
            // Online, the local peer is disconnected on purpose before the menu closes.
            if ( _gameMode.IsMultiplayer() )
            {
                PlayerRegistry.LocalPeer.ReplicatedDisconnect(DisconnectDetail.Intended);
            }
            Hide();
        }

        private void ModeOptionButton_SelectionChanged(IOptionButtonViewAdapter sender)
        {
            UpdateGenderUI();
        }

        private void GenderOptionButton_SelectionChanged(IOptionButtonViewAdapter sender)
        {
            UpdateGenderUI();
        }

        private void Gender2OptionButton_SelectionChanged(IOptionButtonViewAdapter sender)
        {
            UpdateGenderUI();
        }

        /// <summary>
        /// The click handlers below write one choice to the server peer, and only online with a
        /// valid ServerPeer. They also serve as UpdateServerPeerOptions' way of pushing every
        /// value.
        /// </summary>
        private void GameDifficultyButton_Click(object obj)
        {
            if ( _gameMode.IsMultiplayer() && BravaNia.IsValid(PlayerRegistry.ServerPeer) )
            {
                PlayerRegistry.ServerPeer.GameDifficulty = (EGameDifficultyMode)_view.DifficultyOptionButton.SelectedIndex;
            }
        }

        private void CharacterSelectionButton_Click(object obj)
        {
            if ( _gameMode.IsMultiplayer() && BravaNia.IsValid(PlayerRegistry.ServerPeer) )
            {
                PlayerRegistry.ServerPeer.Gender = (EGameGenderMode)_view.GenderOptionButton.SelectedIndex;
            }

            UpdateGenderUI();
        }

        private void Character2SelectionButton_Click(object obj)
        {
            // Online, Gender2 can be changed only by the client, so this is the handler a client's
            // own choice goes through.
            if ( _gameMode.IsMultiplayer() && BravaNia.IsValid(PlayerRegistry.ServerPeer) )
            {
                PlayerRegistry.ServerPeer.Gender2 = (EGameGenderMode)_view.Gender2OptionButton.SelectedIndex;
            }

            UpdateGenderUI();
        }

        private void WorldTypeSelection_Click(object obj)
        {
            if ( _gameMode.IsMultiplayer() && BravaNia.IsValid(PlayerRegistry.ServerPeer) )
            {
                PlayerRegistry.ServerPeer.World = (EGameWorldMode)_view.WorldOptionButton.SelectedIndex;
            }
        }

        private void PermadeathSelection_Click(object obj)
        {
            if ( _gameMode.IsMultiplayer() && BravaNia.IsValid(PlayerRegistry.ServerPeer) )
            {
                PlayerRegistry.ServerPeer.Permadeath = (EGamePermadeathMode)_view.PermadeathOptionButton.SelectedIndex;
            }
        }

        private void WildlifeStateButton_Click(object obj)
        {
            if ( _gameMode.IsMultiplayer() && BravaNia.IsValid(PlayerRegistry.ServerPeer) )
            {
                PlayerRegistry.ServerPeer.Wildlife = (EGameWildlifeMode)_view.WildlifeOptionButton.SelectedIndex;
            }
        }

        private void StartingCrateButton_Click(object obj)
        {
            if ( _gameMode.IsMultiplayer() && BravaNia.IsValid(PlayerRegistry.ServerPeer) )
            {
                PlayerRegistry.ServerPeer.StartingCrate = (EGameStartingCrate) _view.StartingCrateOptionButton.SelectedIndex;
            }
        }

        /// <summary>
        /// Keyboard or controller selection and mouse hover both show the widget's tooltip; leaving
        /// with the mouse clears it.
        /// </summary>
        private void OptionWidget_Selected(ISelectableViewAdapter selectable)
        {
            var widget = selectable as IOptionWidgetViewAdapter;
            if ( !BravaNia.IsNullOrDestroyed(widget) )
            {
                string tooltip = widget.GetTooltip();
                _view.SetTooltip(tooltip);
            }
        }

        private void OptionWidget_MouseEnter(ISelectableViewAdapter selectable)
        {
            var widget = selectable as IOptionWidgetViewAdapter;
            if ( !BravaNia.IsNullOrDestroyed(widget) )
            {
                string tooltip = widget.GetTooltip();
                _view.SetTooltip(tooltip);
            }
        }

        private void OptionWidget_MouseLeave(ISelectableViewAdapter selectable)
        {
            _view.SetTooltip( string.Empty );
        }

        private void OptionButton_SelectionChanged(IOptionButtonViewAdapter button)
        {
            // Skips changes made while hidden or written by ServerPeerObserver, so only the local
            // player's changes replace the tooltip.
            if( !_view.Visible || _selectionChangedViaReplication ) return;
            _view.SetTooltip( button.GetTooltip() );
        }

        /// <summary>
        /// Clients never start the game. Local cooperative mode needs at least two Rewired players,
        /// otherwise a warning is shown and nothing starts.
        /// </summary>
        void StartGame()
        {
            if ( _gameMode.IsClient() )
            {
                return;
            }

            if ( GetModeFromView() == EGameMode.Cooperative && RewiredUtilities.ConnectedPlayers.Count() < 2 )
            {
                DialogueBox.Show(ReInput.players.GetPlayer(0), "NEW_GAME_MENU_DB_WARNING_TITLE", "NEW_GAME_MENU_DB_WARNING_DESC", DialogueButton.Ok, DialogueIcon.Warning);
                return;
            }

            // Both flags are set so CheckInput ignores Back in this same frame, before Update
            // copies Suspend into _lateSuspend.
            Suspend = true;
            _lateSuspend = true;

            if ( _gameMode.IsMultiplayer() )
            {
                // UnityEngine.Object's bool conversion makes a destroyed dialog count as missing.
                // If a not-all-players dialog already exists and is enabled, this check is skipped
                // and the start goes ahead.
                if ( !_notAllPlayersDialog || !_notAllPlayersDialog.enabled )
                {
                    if ( !PlayerUtilities.AllPeersPresent() )
                    {
                        // Accepting starts anyway; cancelling or declining clears Suspend so the
                        // menu responds again.
                        _notAllPlayersDialog = DialogueBox.Show(ReInput.players.GetPlayer(0), "MAIN_MENU_DB_WARNING_TITLE", "HOST_GAME_MENU_DB_WARNING_NOT_ALL_PLAYERS_DESC", DialogueButton.OkCancel, DialogueIcon.None);
                        _notAllPlayersDialog.Accept += () => { ActualStart(); };
                        _notAllPlayersDialog.Cancel += () => { Suspend = false; };
                        _notAllPlayersDialog.Decline += () => { Suspend = false; };
                        return;
                    }
                }
            }

            ActualStart();
        }

        void ActualStart()
        {
            // Each SelectedIndex is cast back to its enum, which relies on the index-to-value
            // match set up in PopulateControls. The result is also stored in
            // Options.CustomSettings.
            Options.CustomSettings = new GameSettings(
                GetModeFromView(),
                (EGameDifficultyMode) _view.DifficultyOptionButton.SelectedIndex,
                (EGameWorldMode) _view.WorldOptionButton.SelectedIndex,
                (EGameGenderMode) _view.GenderOptionButton.SelectedIndex,
                (EGameGenderMode) _view.Gender2OptionButton.SelectedIndex,
                (EGamePermadeathMode) _view.PermadeathOptionButton.SelectedIndex,
                (EGameWildlifeMode) _view.WildlifeOptionButton.SelectedIndex,
                (EGameStartingCrate) _view.StartingCrateOptionButton.SelectedIndex);

            if ( _continueMPGame )
            {
                StartMultiplayerContinueCallback?.Invoke();
            }
            else
            {
                StartCallback?.Invoke(Options.CustomSettings);
            }
        }

        /// <summary>
        /// Reuses each click handler with a null sender to write every current selection to the
        /// server peer in one pass.
        /// </summary>
        private void UpdateServerPeerOptions()
        {
            WorldTypeSelection_Click(null);
            GameDifficultyButton_Click(null);
            WildlifeStateButton_Click(null);
            CharacterSelectionButton_Click(null);
            Character2SelectionButton_Click(null);
            StartingCrateButton_Click(null);
            PermadeathSelection_Click(null);
        }

        /// <summary>
        /// Applies one replicated value to its button. The value is the button index, so a
        /// difficulty value of 2 selects entry 2.
        /// </summary>
        private void ServerPeerObserver(Peer.Params param, int value)
        {
            _selectionChangedViaReplication = true;
            switch( param )
            {
                case Peer.Params.GameDifficulty:
                    _view.DifficultyOptionButton.SelectedIndex = value;
                    break;

                case Peer.Params.World:
                    _view.WorldOptionButton.SelectedIndex = value;
                    break;

                case Peer.Params.Gender:
                    _view.GenderOptionButton.SelectedIndex = value;
                    UpdateGenderUI();
                    break;

                case Peer.Params.Gender2:
                    _view.Gender2OptionButton.SelectedIndex = value;
                    UpdateGenderUI();
                    break;

                case Peer.Params.Permadeath:
                    _view.PermadeathOptionButton.SelectedIndex = value;
                    break;

                case Peer.Params.Wildlife:
                    _view.WildlifeOptionButton.SelectedIndex = value;
                    break;

                case Peer.Params.GameStartingCrate:
                    _view.StartingCrateOptionButton.SelectedIndex = value;
                    break;

                case Peer.Params.Continuing:
                    // Only a value of 1 changes the flag; any other value leaves it as it was. The
                    // layout is rebuilt so the options lock and the first button is selected.
                    if ( value == 1 )
                    {
                        _continueMPGame = true;
                    }
                    UpdateUILayout(true);
                    break;
            }
            // Cleared after the switch so later selection changes made by the local player update
            // the tooltip again.
            _selectionChangedViaReplication = false;
        }
    }
}
