/*
 * Runs the online lobby screen. Show authenticates the user and connects to the cloud region in
 * Game.MultiplayerSessionRegionIndex, and the Bolt callbacks overridden here (SessionListUpdated,
 * SessionConnected and the connect failures) feed session lists and results back into the view.
 * Session lists are kept in _phothonSessionList, filtered and sorted by the chosen Session_Filter,
 * and rebuilt as buttons only when the set of valid sessions changes. Joining goes through
 * JoinSession_Sequence, from a session button or a typed room code; a code for another region
 * first reconnects and is finished when the next list arrives. Coroutines time out the connect,
 * load and join phases.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Prinelix.Events;
using Prinelix.UI;
using Prinelix.Utilities;
using Prinelix.Utilities.Reflection;
using Renmelia;
using Photon.Bolt;
using Photon.Bolt.Matchmaking;
using Rewired;
using UdpKit;
using UnityEngine;
using UnityEngine.EventSystems;
using Debug = UnityEngine.Debug;
using ExtensionMethods = global::ExtensionMethods;
using Input = UnityEngine.Input;

namespace Prinelix.UI {
    using Player = global::Rewired.Player;
    /// <summary>
    /// As a GlobalEventListener this presenter receives Bolt's session list and connection
    /// callbacks directly.
    /// </summary>
    public class LobbyMenuPresenter : GlobalEventListener {
        /// <summary>
        /// Seconds to wait after a successful cloud connection before the loading dialog is dropped
        /// if no session list has come; SessionListUpdated stops this wait early.
        /// </summary>
        private readonly float WAIT_FOR_SESSION_LIST_TIME = 3f;
        /// <summary>
        /// Seconds allowed for authentication and the cloud connection before WaitAndTimeOut shows
        /// the timeout dialog; BoltOnSuccess stops it.
        /// </summary>
        private readonly float SESSION_LIST_TIMEOUT = 30f;
        /// <summary>
        /// Seconds allowed after BoltMatchmaking.JoinSession before the timeout dialog;
        /// SessionConnected or a connect failure stops it.
        /// </summary>
        private readonly float JOIN_TIMEOUT = 30f;
        /// <summary>
        /// Delay in JoinSession_Sequence before the session is looked up again by id, so a session
        /// that left the list or stopped being joinable meanwhile is not joined.
        /// </summary>
        private readonly float SESSION_CHECK_TIME_THRESHOLD = 5f;

        [SerializeField]
        private ULobbyMenuViewAdapter _view;

        [SerializeField]
        private MainMenuPresenter _mainMenuPresenter = null;

        /// <summary>
        /// First filter header; CreateLobbyButtons clicks it once so a filter is active, and Hide
        /// clears it so the next Show does that again.
        /// </summary>
        private ILobbyElement _firstLobbyElement;

        public event Action ShowView;

        public event Action HideView;

        /// <summary>
        /// Rewired player that owns this lobby; dialogs are shown for it and the back-button
        /// delegates are registered on it.
        /// </summary>
        private Player _currentPlayerInput;

        /// <summary>
        /// Room code waiting for a region change to finish; consumed by the next SessionListUpdated
        /// or, if no list comes, by WaitAndRemoveLoadingDialog, which then shows the wrong-code
        /// dialog.
        /// </summary>
        private string _joinSessionCodePayload;
        /// <summary>
        /// Target region index, set from the region option button or from a room code, that
        /// ChangeRegion connects to.
        /// </summary>
        private int _regionIndex;

        /// <summary>
        /// Set on PlayerConnectedEvent from the server game state; SessionConnected uses it to
        /// choose between starting gameplay and opening the new game menu.
        /// </summary>
        private bool _isJoinInProgress = false;
        /// <summary>
        /// True while ChangeRegion reconnects, so the disconnect it causes does not show the
        /// connection-error dialog.
        /// </summary>
        private bool _isChangingRegions = false;

        /// <summary>
        /// Loading or timeout dialog around the session list.
        /// </summary>
        private DialogueBoxViewAdapter _sessionDialog;
        /// <summary>
        /// Joining progress dialog, or the error dialog from OnError.
        /// </summary>
        private DialogueBoxViewAdapter _joinDialog;
        /// <summary>
        /// Room code input dialog; Update uses its absence to decide whether V may open it.
        /// </summary>
        private DialogueBoxViewAdapter _enterCodeDialog;

        /// <summary>
        /// Holds the connect timeout, the join sequence or the join timeout, whichever is current;
        /// StopConnectingCoroutine stops it.
        /// </summary>
        private Coroutine _connectingCoroutine;
        private Coroutine _waitForSessionListCoroutine;
        /// <summary>
        /// Latest session list from Bolt, replaced whole on each SessionListUpdated and searched by
        /// id or code when joining.
        /// </summary>
        private Map<Guid, UdpSession> _phothonSessionList;

        private Session_Filter _selectedFilter;
        private TMPLabelButtonViewAdapter _selectedFilterWidget;
        /// <summary>
        /// Guid of the focused session, passed to CreateLobbydEntries so focus can be restored
        /// after a rebuild; cleared when the filter changes.
        /// </summary>
        private Guid _selectedSessionGuid;

        /// <summary>
        /// Connection events are heard for the object's whole lifetime, while the disconnect
        /// listener is also added and removed per Show and Hide.
        /// </summary>
        private void Start() {
            EventManager.AddListener<PlayerConnectedEvent>(OnConnected);
            EventManager.AddListener<PlayerDisconnectedEvent>(OnDisconnect);
        }

        /// <summary>
        /// Removes the listeners added in Start and drops every subscriber of ShowView and
        /// HideView.
        /// </summary>
        private void OnDestroy() {
            EventManager.RemoveListener<PlayerConnectedEvent>(OnConnected);
            EventManager.RemoveListener<PlayerDisconnectedEvent>(OnDisconnect);
            ShowView = null;
            HideView = null;
        }

        /// <summary>
        /// Handles authentication, cloud connection and Bolt connect failures; ignored while
        /// hidden. Any open join or loading dialog is replaced by one warning whose OK leaves the
        /// lobby even though a dialog is still notifying.
        /// </summary>
        private void OnError(string error) {
            if (!_view.Visible) {
                return;
            }

            if (_joinDialog) {
                _joinDialog.Destroy();
                _joinDialog = null;
            }

            if (_sessionDialog) {
                _sessionDialog.Destroy();
                _sessionDialog = null;
            }

            // A failed region change must not leave the disconnect dialog suppressed.
            _isChangingRegions = false;

            _joinDialog = DialogueBox.Show(
                _currentPlayerInput,
                "PLAY_ONLINE_MENU_LOBBY_DIALOG_TIMEOUT_TITLE",
                error,
                DialogueButton.Ok,
                DialogueIcon.Warning,
                DialogueType.Base);
            _joinDialog.Accept += () => { BackButtonAction(true); };
        }

        /// <summary>
        /// Relays the view's own show and hide events to this presenter's subscribers; attached in
        /// Show and detached in Hide.
        /// </summary>
        private void View_ShowView() {
            ShowView?.Invoke();
        }

        private void View_HideView() {
            HideView?.Invoke();
        }

        /// <summary>
        /// Buttons are cleared before the visibility check, so calling Show on an open lobby still
        /// empties its list.
        /// </summary>
        public void Show(Player input) {
            _view.CleanButtons();

            if (_view.Visible) {
                return;
            }

            _currentPlayerInput = input;
            // Starting from an empty map makes the first list holding any valid session differ, so
            // its buttons are built.
            _phothonSessionList = new Map<Guid, UdpSession>();

            // Refuses to open while Bolt still runs, before any handler is attached.
            if (BoltNetwork.IsRunning) {
                Debug.LogError("Lobby: BoltNetwork is already running");
                return;
            }

            ShowSessionsDialog(
                "PLAY_ONLINE_MENU_LOBBY_DIALOG_LOADING_TITLE",
                "PLAY_ONLINE_MENU_LOBBY_DIALOG_LOADING_MESSAGE");

            // The cloud connection starts only after authentication succeeds; the timeout started
            // below runs meanwhile and BoltOnSuccess stops it.
            Game.Mode = GameMode.Client;
            MultiplayerMng.AuthenticateUser(
                () => { MultiplayerMng.ConnectToCloud(Game.MultiplayerSessionRegionIndex, BoltOnSuccess, OnError); },
                () => { OnError("AUTH_TOKEN_USER_FAILED"); },
                10f);

            _connectingCoroutine = StartCoroutine(WaitAndTimeOut(SESSION_LIST_TIMEOUT));

            EventManager.AddListener<PlayerDisconnectedEvent>(OnDisconnect);
            _view.ShowView += View_ShowView;
            _view.HideView += View_HideView;

            _view.EnterCodeButton.Click += EnterCodeButton_Click;
            _view.BackButton.Click += BackButton_Click;
            _view.ApplyButton.Click += ApplyButton_Click;

            CreateLobbyButtons();

            _view.Show();
            // The first view button becomes the highlighted filter widget, which Update keeps in
            // the Highlighted animation state.
            _selectedFilterWidget = _view.GetFirstButton() as TMPLabelButtonViewAdapter;
            _selectedFilterWidget.Select();
            EventSystem.current.SetSelectedGameObject(_selectedFilterWidget.transform.gameObject);

            SubscribeToInputEvents();

            // Options come from the Description attributes of CloudRegion; the stored region index
            // is converted to an enum position to preselect it.
            _view.RegionOptionButton.Initialize(typeof(CloudRegion).GetAttributes<DescriptionAttribute>());
            _view.RegionOptionButton.SelectedIndex = Game.MultiplayerSessionRegionIndex.RegionIndexToCloudRegionEnumIndex();
            // Picking a region only shows the apply button; the reconnect waits for
            // ApplyButton_Click.
            _view.RegionOptionButton.SelectionChanged += RegionOptionButton_Click;
        }

        /// <summary>
        /// The disconnect listener is removed, and a pending connect or join timeout stopped, even
        /// when the view is already hidden, so leaving never produces a connection-error dialog.
        /// </summary>
        public void Hide() {
            EventManager.RemoveListener<PlayerDisconnectedEvent>(OnDisconnect);
            StopConnectingCoroutine();

            if (!_view.Visible) {
                return;
            }

            _phothonSessionList = null;

            UnsubscribeFromInputEvents();

            _view.Hide();

            _view.ShowView -= View_ShowView;
            _view.HideView -= View_HideView;
            _view.EnterCodeButton.Click -= EnterCodeButton_Click;
            _view.BackButton.Click -= BackButton_Click;
            _view.ApplyButton.Click -= ApplyButton_Click;

            _firstLobbyElement = null;
            _currentPlayerInput = null;
            _phothonSessionList = new Map<Guid, UdpSession>();
        }

        /// <summary>
        /// Success callback passed to ConnectToCloud: stops the connect timeout and gives the
        /// session list WAIT_FOR_SESSION_LIST_TIME seconds before the loading dialog is dropped.
        /// </summary>
        public void BoltOnSuccess() {
            _isChangingRegions = false;
            _view.RegionLabel.Text = MultiplayerMng.GetCloudRegion() ?? "";

            StopConnectingCoroutine();
            _waitForSessionListCoroutine = StartCoroutine(WaitAndRemoveLoadingDialog(WAIT_FOR_SESSION_LIST_TIME));
        }

        /// <summary>
        /// Runs while connecting or joining; if not stopped within waitTime it replaces both
        /// dialogs with a timeout warning whose OK leaves the lobby.
        /// </summary>
        private IEnumerator WaitAndTimeOut(float waitTime) {
            yield return new WaitForSeconds(waitTime);

            if (_sessionDialog) {
                _sessionDialog.Destroy();
                _sessionDialog = null;
            }

            if (_joinDialog) {
                _joinDialog.Destroy();
                _joinDialog = null;
            }

            _sessionDialog = DialogueBox.Show(
                _currentPlayerInput,
                "PLAY_ONLINE_MENU_LOBBY_DIALOG_TIMEOUT_TITLE",
                "PLAY_ONLINE_MENU_LOBBY_DIALOG_TIMEOUT_MESSAGE",
                DialogueButton.Ok,
                DialogueIcon.Warning,
                DialogueType.Base);
            _sessionDialog.Accept += () => { BackButtonAction(true); };
        }

        /// <summary>
        /// Fallback when no session list arrives after connecting. A pending room code cannot be
        /// resolved without a list, so the wrong-code dialog is shown; otherwise loading ends and
        /// focus moves to the first button.
        /// </summary>
        private IEnumerator WaitAndRemoveLoadingDialog(float waitTime) {
            yield return new WaitForSeconds(waitTime);

            if (!string.IsNullOrEmpty(_joinSessionCodePayload)) {
                _joinSessionCodePayload = null;
                NoRoomCodeDialog();
            }
            else {
                if (_sessionDialog) {
                    _sessionDialog.Destroy();
                    _sessionDialog = null;
                }

                _view.SelectFirstButton();
            }
        }

        /// <summary>
        /// The list is stored even while hidden, but buttons are only touched while the view is
        /// visible.
        /// </summary>
        public override void SessionListUpdated(Map<Guid, UdpSession> sessionList) {
            // A list has arrived, so the loading fallback must not run.
            if (_waitForSessionListCoroutine.IsValid()) {
                StopCoroutine(_waitForSessionListCoroutine);
            }

            // Compared before overwriting so the old list is the baseline. If the old list held
            // valid sessions A and B and the new one holds A and B with changed stats, only the
            // entry data is refreshed; with A and C the buttons are rebuilt and the filter
            // reapplied.
            var sameVisual = SameVisualSessions(_phothonSessionList, sessionList);

            _phothonSessionList = sessionList;

            if (!_view.Visible) {
                return;
            }

            if (sameVisual) {
                UpdateSessionButtonsData(_phothonSessionList);
            }
            else {
                UpdateSessionButtons(_phothonSessionList);
            }

            // Any loading dialog ends once a list is shown.
            if (_sessionDialog != null) {
                _sessionDialog.Destroy();
            }

            // A code kept across a region change is resolved now that the new region's list is
            // here; clearing it afterwards stops later updates from retrying it.
            if (!string.IsNullOrEmpty(_joinSessionCodePayload)) {
                JoinSessionByCode(_joinSessionCodePayload);
                _joinSessionCodePayload = null;
            }
        }

        /// <summary>
        /// Two lists count as the same when their sessions with a valid token have the same set of
        /// keys; session contents are not compared, which is why a match only refreshes entry data.
        /// Two null or destroyed lists count as different.
        /// </summary>
        private bool SameVisualSessions(
            Map<Guid, UdpSession> a,
            Map<Guid, UdpSession> b) {
            if (a.IsNullOrDestroyed() != b.IsNullOrDestroyed()) {
                return false;
            }

            if (a.IsNullOrDestroyed()) {
                return false;
            }

            Dictionary<Guid, UdpSession> aSessions = new Dictionary<Guid, UdpSession>();
            Dictionary<Guid, UdpSession> bSessions = new Dictionary<Guid, UdpSession>();

            a.ForEach_NonAlloc(sessionPair => {
                if (sessionPair.Value.GetToken().IsValid()) {
                    aSessions.Add(sessionPair.Key, sessionPair.Value);
                }
            });

            b.ForEach_NonAlloc(sessionPair => {
                if (sessionPair.Value.GetToken().IsValid()) {
                    bSessions.Add(sessionPair.Key, sessionPair.Value);
                }
            });

            // Equal counts plus every key of the first found in the second means the key sets are
            // equal.
            if (aSessions.Count != bSessions.Count) {
                return false;
            }

            foreach (var session in aSessions) {
                if (!bSessions.TryGetValue(session.Key, out var entryAway)) {
                    return false;
                }
            }
            
            return true;
        }

        private void UpdateSessionButtonsData(Map<Guid, UdpSession> sessionList) {
            _view.UpdateLobbydEntries(sessionList);
        }

        /// <summary>
        /// Rebuilds the buttons from the filtered, sorted list; the view returns the entry to
        /// focus, whose guid becomes the remembered one, or nothing, in which case focus is left
        /// alone.
        /// </summary>
        private void UpdateSessionButtons(Map<Guid, UdpSession> sessionList) {
            var sessionListFiltered = FilterSessionList(sessionList);
            
            var entry = _view.CreateLobbydEntries(
                sessionListFiltered,
                _selectedFilter,
                _selectedSessionGuid,
                ButtonSession_Click,
                ButtonSession_Selected);
            
            if(!entry)
                return;

            _selectedSessionGuid = entry.GetGuid();
            
            var selectable = entry?.gameObject.GetComponent<TMPLabelButtonViewAdapter>();
            
            if(selectable == null)
                return;

            selectable.Select();
        }

        /// <summary>
        /// Drops sessions without a token, then sorts descending by the statistic the filter names,
        /// by comparing b to a. For MOST_FISH_FISHED with 3, 10 and 7 fish the order is 10, 7, 3;
        /// ties may come out in any order. A filter not in the switch keeps the list's order.
        /// </summary>
        public List<UdpSession> FilterSessionList(Map<Guid, UdpSession> sessionList) {
            List<UdpSession> sessionListFiltered = new List<UdpSession>();

            foreach (var sessionPair in sessionList) {
                UdpSession session = sessionPair.Value;

                if (session.GetToken() == null) {
                    continue;
                }

                sessionListFiltered.Add(session);
            }

            switch (_selectedFilter) {
                case Session_Filter.MOST_TIME_PLAYED:
                    sessionListFiltered.Sort((UdpSession a, UdpSession b) =>
                        b.GetToken().TimePlayed.CompareTo(a.GetToken().TimePlayed)
                    );
                    break;
                case Session_Filter.MOST_DAYS_SURVIVED:
                    sessionListFiltered.Sort((UdpSession a, UdpSession b) =>
                        b.GetToken().DaysSurvived.CompareTo(a.GetToken().DaysSurvived)
                    );
                    break;
                case Session_Filter.QUICKEST_ESCAPE:
                    sessionListFiltered.Sort((UdpSession a, UdpSession b) =>
                        (b.GetToken().QuickestScape).CompareTo(
                            (float) (a.GetToken().DaysSurvived))
                    );
                    break;
                case Session_Filter.MOST_ISLANDS_HOPPED:
                    sessionListFiltered.Sort((UdpSession a, UdpSession b) =>
                        b.GetToken().IslandsHopped.CompareTo(a.GetToken().IslandsHopped)
                    );
                    break;
                case Session_Filter.MOST_ISLANDS_EXPLORED:
                    sessionListFiltered.Sort((UdpSession a, UdpSession b) =>
                        b.GetToken().IslandsExplored.CompareTo(a.GetToken().IslandsExplored)
                    );
                    break;
                case Session_Filter.MOST_FISH_FISHED:
                    sessionListFiltered.Sort((UdpSession a, UdpSession b) =>
                        b.GetToken().FishFished.CompareTo(a.GetToken().FishFished)
                    );
                    break;
                case Session_Filter.MOST_ANIMALS_KILLED:
                    sessionListFiltered.Sort((UdpSession a, UdpSession b) =>
                        b.GetToken().EnemiesKilled.CompareTo(a.GetToken().EnemiesKilled)
                    );
                    break;
                case Session_Filter.MOST_ANIMALS_TRAPPED:
                    sessionListFiltered.Sort((UdpSession a, UdpSession b) =>
                        b.GetToken().AnimalsTrapped.CompareTo(a.GetToken().AnimalsTrapped)
                    );
                    break;
                case Session_Filter.MOST_ITEMS_CRAFTED:
                    sessionListFiltered.Sort((UdpSession a, UdpSession b) =>
                        b.GetToken().ItemsCrafted.CompareTo(a.GetToken().ItemsCrafted)
                    );
                    break;
            }

            return sessionListFiltered;
        }

        /// <summary>
        /// Both action ids go to the back handler on the just-pressed event in the Update loop;
        /// removal must use the same ids to match.
        /// </summary>
        private void SubscribeToInputEvents() {
            _currentPlayerInput.AddInputEventDelegate(Rewired_BackButtonPressed, UpdateLoopType.Update,
                InputActionEventType.ButtonJustPressed, 39);
            _currentPlayerInput.AddInputEventDelegate(Rewired_BackButtonPressed, UpdateLoopType.Update,
                InputActionEventType.ButtonJustPressed, 31);
        }

        private void UnsubscribeFromInputEvents() {
            _currentPlayerInput?.RemoveInputEventDelegate(Rewired_BackButtonPressed, UpdateLoopType.Update,
                InputActionEventType.ButtonJustPressed, 39);
            _currentPlayerInput?.RemoveInputEventDelegate(Rewired_BackButtonPressed, UpdateLoopType.Update,
                InputActionEventType.ButtonJustPressed, 31);
        }

        /// <summary>
        /// Switches the sort filter, clears the remembered session, moves the highlight to the
        /// clicked header and rebuilds the list.
        /// </summary>
        private void LobbyButton_Click(object sender) {
            // Ignored while a dialog is notifying, as in most handlers here.
            if (DialogueBox.Notifying) {
                return;
            }

            _selectedSessionGuid = Guid.Empty;

            var lobbyHeader = sender as ILobbyElement;
            
            if (lobbyHeader != null) {
                Debug.Log(lobbyHeader.SessionFilter);
                _selectedFilter = lobbyHeader.SessionFilter;

                if (!_selectedFilterWidget.IsNullOrDestroyed()) {
                    // Update only forces Highlighted on the current widget, so the previous one is
                    // put back to Normal by hand.
                    _selectedFilterWidget.GetComponent<Animator>().Play("Normal");
                }

                _selectedFilterWidget = lobbyHeader as TMPLabelButtonViewAdapter;

                if (_phothonSessionList != null) {
                    UpdateSessionButtons(_phothonSessionList);
                }
            }
        }

        /// <summary>
        /// Controller back actions take the same guarded path as the on-screen back button.
        /// </summary>
        private void Rewired_BackButtonPressed(InputActionEventData data) {
            BackButton_Click(null);
        }

        /// <summary>
        /// Opens an input dialog prefilled from the clipboard in lower case and capped at 20
        /// characters; Update also opens it when V is held and none is open.
        /// </summary>
        private void EnterCodeButton_Click(object sender) {
            if (DialogueBox.Notifying) {
                return;
            }

            _enterCodeDialog = DialogueBox.Show(
                _currentPlayerInput,
                "BUTTON_ENTER_CODE",
                string.Empty,
                DialogueButton.OkCancel,
                DialogueIcon.None,
                DialogueType.Input);
            _enterCodeDialog.InputField.CharacterLimit = 20;
            _enterCodeDialog.InputField.Text = GUIUtility.systemCopyBuffer.ToLower();
            _enterCodeDialog.InputField.ValueChanged += EnterCodeDialog_ValueChanged;
            _enterCodeDialog.InputField.KeyDown += DialogueInputField_KeyDown;
            _enterCodeDialog.Accept += EnterCodeDialog_Accept;
            _enterCodeDialog.Decline += EnterCodeDialog_Hide;
        }

        /// <summary>
        /// Codes are matched in lower case, so the field is kept lower case while typing.
        /// </summary>
        private void EnterCodeDialog_ValueChanged(string value) {
            _enterCodeDialog.InputField.Text = value.ToLower();
        }

        /// <summary>
        /// Any key event while Return is held accepts the code.
        /// </summary>
        private void DialogueInputField_KeyDown(string value) {
            if (Input.GetKey(KeyCode.Return)) {
                EnterCodeDialog_Accept();
            }
        }

        /// <summary>
        /// The text is read before EnterCodeDialog_Hide destroys the dialog.
        /// </summary>
        private void EnterCodeDialog_Accept() {
            var code = _enterCodeDialog.InputField.Text;
            EnterCodeDialog_Hide();
            JoinSessionByCode(code);
        }

        /// <summary>
        /// The code carries its region: -1 means none can be read and the lobby just refocuses; the
        /// current region searches the present list; any other region stores the code and
        /// reconnects so SessionListUpdated can finish the join.
        /// </summary>
        private void JoinSessionByCode(string code) {
            var regionIndex = code.GetRegionIndex();

            if (regionIndex == -1) {
                _view.SelectFirstButton();
                return;
            }

            if (regionIndex == Game.MultiplayerSessionRegionIndex) {
                FindAndJoinSessionByCode(code);
            }
            else {
                _regionIndex = regionIndex;
                _joinSessionCodePayload = code;
                ChangeRegion();
            }
        }

        /// <summary>
        /// A code not found in the current list shows the wrong-code dialog.
        /// </summary>
        private void FindAndJoinSessionByCode(string code) {
            var session = GetSessionByCode(code);
            if (session.IsNullOrDestroyed()) {
                NoRoomCodeDialog();
                _view.SelectFirstButton();
                return;
            }

            JoinSession(session);
        }

        /// <summary>
        /// Clears both dialogs and any pending code before warning. The warning goes to Rewired
        /// player 0 rather than _currentPlayerInput, and no reference to it is kept.
        /// </summary>
        private void NoRoomCodeDialog() {
            if (_sessionDialog) {
                _sessionDialog.Destroy();
                _sessionDialog = null;
            }

            if (_joinDialog) {
                _joinDialog.Destroy();
                _joinDialog = null;
            }

            _joinSessionCodePayload = null;

            DialogueBox.Show(
                ReInput.players.GetPlayer(0),
                "WRONG_CODE_TITLE",
                "WRONG_CODE_MESSAGE",
                DialogueButton.Ok,
                DialogueIcon.Warning,
                DialogueType.Base);
        }

        /// <summary>
        /// Every handler is detached before the dialog is destroyed, so no callback reaches it
        /// afterwards; focus then returns to the lobby.
        /// </summary>
        private void EnterCodeDialog_Hide() {
            _enterCodeDialog.InputField.ValueChanged -= EnterCodeDialog_ValueChanged;
            _enterCodeDialog.InputField.KeyDown -= DialogueInputField_KeyDown;
            _enterCodeDialog.Accept -= EnterCodeDialog_Accept;
            _enterCodeDialog.Decline -= EnterCodeDialog_Hide;
            _enterCodeDialog.Destroy();
            _enterCodeDialog = null;
            _view.SelectFirstButton();
        }

        private void BackButton_Click(object sender) {
            BackButtonAction();
        }

        /// <summary>
        /// ignoreDialogueBox lets error and timeout dialogs leave through their own OK while still
        /// notifying. Leaving sets single-player mode, disconnects the local peer as intended and
        /// hides the lobby.
        /// </summary>
        private void BackButtonAction(bool ignoreDialogueBox = false) {
            if (DialogueBox.Notifying && ignoreDialogueBox == false) {
                return;
            }

            Game.Mode = GameMode.Singleplayer;

            // The listener is removed before the disconnect so the intended disconnect does not
            // open the connection-error dialog.
            EventManager.RemoveListener<PlayerDisconnectedEvent>(OnDisconnect);
            PlayerRegistry.LocalPeer.ReplicatedDisconnect(DisconnectDetail.Intended, null, true);

            Hide();
        }

        /// <summary>
        /// Empties the list and buttons so the new region starts from an empty map, then reconnects
        /// to the region picked in the option button.
        /// </summary>
        private void ApplyButton_Click(object sender) {
            if (DialogueBox.Notifying) {
                return;
            }

            _phothonSessionList = new Map<Guid, UdpSession>();
            _view.CleanButtons();
            ChangeRegion();
        }

        /// <summary>
        /// A target equal to the current region or not defined in CloudRegion shows the wrong-code
        /// dialog. Otherwise it disconnects while _isChangingRegions suppresses the disconnect
        /// dialog, stores the new region globally and connects, and BoltOnSuccess clears the flag.
        /// </summary>
        private void ChangeRegion() {
            if (_regionIndex == Game.MultiplayerSessionRegionIndex || !Enum.IsDefined(typeof(CloudRegion), _regionIndex)) {
                NoRoomCodeDialog();
                return;
            }

            _isChangingRegions = true;
            // Stays hidden until the option button again picks a region other than the current
            // one.
            _view.ApplyButton.transform.gameObject.SetActive(false);

            ShowSessionsDialog(
                "PLAY_ONLINE_MENU_LOBBY_DIALOG_LOADING_TITLE",
                "PLAY_ONLINE_MENU_LOBBY_DIALOG_LOADING_MESSAGE");

            PlayerRegistry.LocalPeer.ReplicatedDisconnect(DisconnectDetail.Intended, null, true);

            Game.MultiplayerSessionRegionIndex = _regionIndex;
            Game.Mode = GameMode.Client;

            MultiplayerMng.ConnectToCloud(Game.MultiplayerSessionRegionIndex, BoltOnSuccess,
                error => { OnError(error); });
        }

        /// <summary>
        /// One header per Session_Filter except QUICKEST_ESCAPE. On the first build after Show the
        /// first header is clicked, which sets the initial filter, and focus moves to the first
        /// button.
        /// </summary>
        private void CreateLobbyButtons() {
            foreach (var filter in Enum.GetValues(typeof(Session_Filter))) {
                if ((Session_Filter)filter == Session_Filter.QUICKEST_ESCAPE) {
                    continue;
                }

                _view.CreateLobbyButton((Session_Filter)filter).Click += LobbyButton_Click;
            }

            if (_firstLobbyElement.IsNullOrDestroyed()) {
                _firstLobbyElement = _view.LobyButtons.FirstOrDefault_NonAlloc();
                _firstLobbyElement?.PerformClick();
                _view.SelectFirstButton();
            }
        }

        /// <summary>
        /// Converts the option position back to a region index; the apply button shows only when it
        /// differs from the connected region.
        /// </summary>
        private void RegionOptionButton_Click(object obj) {
            if (DialogueBox.Notifying) {
                return;
            }

            var val = _view.RegionOptionButton.SelectedIndex;

            _regionIndex = Renmelia.MPExtensions.CloudRegionEnumIndexToRegionIndex(val);
            _view.ApplyButton.transform.gameObject.SetActive(_regionIndex != Game.MultiplayerSessionRegionIndex);
        }

        /// <summary>
        /// The session comes from the entry component on the clicked widget.
        /// </summary>
        private void ButtonSession_Click(object widget) {
            if (DialogueBox.Notifying) {
                return;
            }

            var lobbyHeader = widget as TMPLabelButtonViewAdapter;
            var session = lobbyHeader.gameObject.GetComponent<ULobbyEntryElement>().getSession();
            JoinSession(session);
        }
        
        /// <summary>
        /// Scrolls the focused entry into view and remembers its guid so a rebuild can restore
        /// focus.
        /// </summary>
        private void ButtonSession_Selected(ISelectableViewAdapter obj) {
            global::ExtensionMethods.FocusElement(_view.Scrollview, obj.transform);

            var entry = obj.transform.GetComponent<ULobbyEntryElement>();

            if (entry) {
                _selectedSessionGuid = entry.GetGuid();
            }
        }

        /// <summary>
        /// A session whose token says it is not joinable is ignored without a message.
        /// </summary>
        private void JoinSession(UdpSession session) {
            if (!session.GetToken().IsJoinable()) {
                return;
            }

            _connectingCoroutine = StartCoroutine(JoinSession_Sequence(session));
        }

        /// <summary>
        /// Shows a joining dialog without buttons, waits SESSION_CHECK_TIME_THRESHOLD seconds, then
        /// reloads the session by id from the latest list. If it is gone or no longer joinable the
        /// dialog closes quietly. Otherwise CheckOnlineAvailable gets three callbacks: the first
        /// joins with the join token and starts the JOIN_TIMEOUT timer, the second leaves the
        /// lobby, the third stops the timer and closes the dialog.
        /// </summary>
        private IEnumerator JoinSession_Sequence(UdpSession session) {
            // Only the id is kept across the wait, since the list may be replaced meanwhile.
            var id = session.Id;

            if (_sessionDialog) {
                _sessionDialog.Destroy();
                _sessionDialog = null;
            }

            _joinDialog = DialogueBox.Show(
                _currentPlayerInput,
                "PLAY_ONLINE_MENU_LOBBY_DIALOG_LOADING_TITLE",
                "PLAY_ONLINE_MENU_LOBBY_DIALOG_JOINING_MESSAGE",
                DialogueButton.None,
                DialogueIcon.None,
                DialogueType.Base);

            yield return new WaitForSeconds(SESSION_CHECK_TIME_THRESHOLD);

            session = GetSessionById(id);

            if (session == null || session.GetToken() == null || !session.GetToken().IsJoinable()) {
                if (_joinDialog) {
                    _joinDialog.Destroy();
                    _joinDialog = null;
                }

                yield break;
            }

            _mainMenuPresenter.CheckOnlineAvailable(
                () => {
                    BoltMatchmaking.JoinSession(session, MultiplayerMng.JoinToken);
                    _connectingCoroutine = StartCoroutine(WaitAndTimeOut(JOIN_TIMEOUT));
                }, () => {
                    BackButtonAction(true);
                }, () => {
                    StopConnectingCoroutine();

                    if (_joinDialog) {
                        _joinDialog.Destroy();
                        _joinDialog = null;
                    }
                });
        }

        /// <summary>
        /// A refusal is reported with the Full error text, then the join timeout is stopped.
        /// </summary>
        public override void
            ConnectRefused(UdpEndPoint endpoint, IProtocolToken token) {
            if (!_view.Visible) {
                return;
            }

            OnError(UdpSessionError.Full.ToString());
            StopConnectingCoroutine();
        }

        /// <summary>
        /// A failed connection is reported with the Timeout error text.
        /// </summary>
        public override void ConnectFailed(UdpEndPoint endpoint, IProtocolToken token) {
            if (!_view.Visible) {
                return;
            }

            OnError(UdpSessionError.Timeout.ToString());
            StopConnectingCoroutine();
        }

        /// <summary>
        /// Bolt's own reason is passed on as the error text.
        /// </summary>
        public override void
            SessionConnectFailed(UdpSession session, IProtocolToken token, UdpSessionError errorReason) {
            if (!_view.Visible) {
                return;
            }

            OnError(errorReason.ToString());
            StopConnectingCoroutine();
        }

        /// <summary>
        /// Records whether the server is already in a game, for SessionConnected.
        /// </summary>
        private void OnConnected(PlayerConnectedEvent @event) {
            if (!_view.Visible) {
                return;
            }

            _isJoinInProgress = MultiplayerMng.ServerGameState.IsGame();
        }

        /// <summary>
        /// Stops the timeout, hides the lobby and clears dialogs, then starts gameplay at once if
        /// the server was in a game, or waits for peer 0 before opening the new game menu.
        /// </summary>
        public override void SessionConnected(UdpSession session, IProtocolToken token) {
            if (_connectingCoroutine.IsValid()) {
                StopConnectingCoroutine();
            }

            Hide();

            if (_sessionDialog) {
                _sessionDialog.Destroy();
                _sessionDialog = null;
            }

            if (_joinDialog) {
                _joinDialog.Destroy();
                _joinDialog = null;
            }

            if (_isJoinInProgress) {
                _mainMenuPresenter.StartGame(GameMode.Client, GameState.GamePlay, 3);
            }
            else {
                PlayerRegistry.OnPeerPresent(0, () => { _mainMenuPresenter.ShowNewGameMenuPresenter(); });
            }
        }

        /// <summary>
        /// The handle is nulled after stopping, so a second call does nothing.
        /// </summary>
        public void StopConnectingCoroutine() {
            if (_connectingCoroutine != null) {
                StopCoroutine(_connectingCoroutine);
                _connectingCoroutine = null;
            }
        }

        /// <summary>
        /// Returns null when the list is null or the id is absent.
        /// </summary>
        private UdpSession GetSessionById(Guid id) {
            UdpSession session = null;
            _phothonSessionList?.TryFind(id, out session);

            return session;
        }

        /// <summary>
        /// Rebuilds each session's code from its token's SessionId with the current cloud region
        /// index and compares in lower case; sessions without a token or id are skipped, and the
        /// first match wins.
        /// </summary>
        private UdpSession GetSessionByCode(string code) {
            var codeLower = code.ToLower();
            var regionIndex = MultiplayerMng.GetCloudRegionIndex();
            if (_phothonSessionList == null) {
                return null;
            }

            foreach (var sessionList in _phothonSessionList) {
                var sessionCode = sessionList.Value.GetToken()?.SessionId?.ToCode(regionIndex);

                if (!string.IsNullOrEmpty(sessionCode) && String.Equals(codeLower, sessionCode.ToLower())) {
                    return sessionList.Value;
                }
            }

            return null;
        }

        /// <summary>
        /// The loading dialog stays until a list arrives, the fallback wait ends or a timeout
        /// replaces it.
        /// </summary>
        private void ShowSessionsDialog(string title, string message) {
            _sessionDialog = DialogueBox.Show(_currentPlayerInput, title, message, DialogueButton.None, DialogueIcon.None,
                DialogueType.Base);
        }

        /// <summary>
        /// Each frame while visible, the chosen filter header is forced into Highlighted so it
        /// stays marked after focus moves, and holding V opens the code dialog when none is open.
        /// </summary>
        private void Update() {
            if (!_view.Visible) {
                return;
            }

            if (_selectedFilterWidget) {
                _selectedFilterWidget.transform.GetComponent<Animator>().Play("Highlighted");
            }

            if (_enterCodeDialog.IsNullOrDestroyed() && Input.GetKey(KeyCode.V)) {
                EnterCodeButton_Click(null);
            }
        }

        /// <summary>
        /// Region changes and intended leaves are kept out by _isChangingRegions and by removing
        /// this listener first; OK on the error leaves the lobby.
        /// </summary>
        private void OnDisconnect(PlayerDisconnectedEvent @event) {
            if (!_view.Visible || _isChangingRegions) {
                return;
            }

            var dialog = DialogueBox.Show(
                _currentPlayerInput,
                "TEXT_ERROR",
                "PLAY_ONLINE_MENU_CREATE_SESSION_CREATING_ERROR_CONNECTING",
                DialogueButton.Ok,
                DialogueIcon.Warning,
                DialogueType.Base);
            dialog.Accept += () => { BackButtonAction(true); };
        }
    }
}
