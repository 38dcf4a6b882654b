/*
 * Drives scene loading and the multiplayer join flow through one lazily created singleton that
 * persists across scenes. Load starts LoadScene_Sequence, which loads a scene asynchronously and
 * holds its activation until a continued game's save has been read or received. It then creates or
 * loads the world, runs the queued loading actions, fades in, and restores input, audio and the
 * peer timeout. During a load the instance is CurrentLoader, and other code queues hash codes,
 * zones and deferred actions on it. On the server, player 1 connecting mid-game starts
 * ServerJoinInProgress, which pauses the game, streams the save and world and loads that player;
 * disconnects stop running syncs and return to the menu when the host leaves.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using UnityEngine;
using UnityEngine.SceneManagement;

using Prinelix;
using Prinelix.Attributes;
using Prinelix.Crafting;
using Prinelix.Events;
using Prinelix.Language;
using Prinelix.Serialization;
using Prinelix.Serialization.Json;
using Prinelix.Terrain;
using Prinelix.UI;
using Prinelix.Utilities;

using Renmelia;

using MEC;

using static Renmelia.MPExtensions;

/// <summary>
/// Acts as its own ILoader during scene loads, so the queues it exposes are the ones filled while
/// LoadScene_Sequence runs.
/// </summary>
public class LevelLoader : MonoBehaviour, ILoader
{
    #region GENERAL

    /// <summary>
    /// Set by Awake. A second instance that wakes while this is set destroys itself, so only one
    /// loader exists.
    /// </summary>
    private static LevelLoader _Instance;

    /// <summary>
    /// Inactive holder created in Awake under the loader's transform and destroyed in OnDestroy.
    /// Children parented here stay inactive.
    /// </summary>
    Transform _loadingContainer;

    public static LevelLoader Instance
    {
        get
        {
            // Creates the loader on first access, but not while the game is quitting, so the
            // getter can return null during shutdown. AddComponent runs Awake, which already
            // assigns _Instance before the next lines run.
            if (_Instance == null && !Game.IsQuitting)
            {
                _Instance = new GameObject("~LevelLoader").AddComponent<LevelLoader>();
                _Instance.transform.SetAsFirstSibling();
                _Instance.transform.position = Vector3.zero;
                _Instance.transform.rotation = Quaternion.identity;
            }

            return _Instance;
        }
    }

    /// <summary>
    /// The loader that loading code reports to: this instance during a scene load, a temporary
    /// StorageLoader during a join load, and null otherwise.
    /// </summary>
    ILoader _currentLoader;

    /// <summary>
    /// Handle of the running LoadScene_Sequence. Its IsRunning state tells the connect and
    /// disconnect handlers whether a scene load is under way.
    /// </summary>
    CoroutineHandle _loadingSequence;

    /// <summary>
    /// True from the start of LoadScene_Sequence until its queues are cleared, on either the
    /// Happening branch or the normal end.
    /// </summary>
    bool _isLoadingScene = false;

    /// <summary>
    /// Hash codes of GameObjects registered while loading. IsLoading(GameObject) checks membership
    /// here.
    /// </summary>
    HashSet<int> _hashCodes = new HashSet<int>();

    HashSet<Zone> _loadingZones = new HashSet<Zone>();

    /// <summary>
    /// Action queues filled during a load. LoadGame_Sequence runs the deferred queue and then the
    /// post queue; every queue is cleared when the scene load ends.
    /// </summary>
    List<Action>
        _deferredLoading = new List<Action>(),
        _postLoading = new List<Action>(),
        _physicalLoading = new List<Action>();

    #endregion

    #region PUBLIC

    public static bool IsLoading()
    {
        // Returns false when no loader is set, so callers can poll this outside any load.
        return CurrentLoader?.IsLoading ?? false;
    }

    public static bool IsLoading(GameObject gameObject)
    {
        // Matches by GetHashCode, so the answer is only true while a load is running and that
        // object's code was added to HashCodes.
        return IsLoading() && Instance.HashCodes.Contains(gameObject.GetHashCode());
    }

    public static bool IsLoadingScene()
    {
        return Instance._isLoadingScene;
    }

    public static ILoader CurrentLoader
    {
        get
        {
            return Instance._currentLoader;
        }
        set
        {
            Instance._currentLoader = value;
        }
    }

    public static bool IsPlayable()
    {
        // Playable needs both that no loader is busy and that every expected player is present.
        return !IsLoading() && PlayerUtilities.AllPlayersPresent();
    }

    public static bool IsClientJoinInProgress()
    {
        // True on a client whose server already reports an in-game state, meaning the client is
        // joining a game that is already running.
        return Game.Mode.IsClient() && MultiplayerMng.ServerGameState.IsGame();
    }

    /// <summary>
    /// Explicit ILoader state. LoadScene_Sequence sets it to true only for ContinueGame and back to
    /// false when it finishes.
    /// </summary>
    bool ILoader.IsLoading { get; set; }

    public ICollection<int> HashCodes { get { return _hashCodes; } }

    public ICollection<Zone> LoadingZones { get { return _loadingZones; } }

    public IList<Action> DeferredLoading { get { return _deferredLoading; } }

    public IList<Action> PostLoading { get { return _postLoading; } }

    public IList<Action> PhysicalLoading { get { return _physicalLoading; } }

    public Transform LoadingContainer { get { return _loadingContainer; } }

    #endregion

    void Awake()
    {
        // Destroys any loader that wakes after the singleton exists, keeping the static reference
        // on the first one.
        if (_Instance)
        {
            BravaNia.Destroy(gameObject);
            return;
        }

        _Instance = this;

        DontDestroyOnLoad(gameObject);

        _loadingContainer = new GameObject("LoadingContainer").transform;
        // Set inactive before parenting, so objects later placed under it never become active
        // there.
        _loadingContainer.gameObject.SetActive(false);
        _loadingContainer.parent = _Instance.transform;
        _loadingContainer.transform.position = Vector3.zero;
        _loadingContainer.transform.rotation = Quaternion.identity;

        // Connect and disconnect handling lives for the loader's whole lifetime. OnDestroy removes
        // the same two listeners.
        EventManager.AddListener<PlayerConnectedEvent>(OnConnect);
        EventManager.AddListener<PlayerDisconnectedEvent>(OnDisconnect);
    }

    void OnDestroy()
    {
        // Tears down the loading container together with the loader, since the container is owned
        // by it.
        BravaNia.Destroy(_loadingContainer.gameObject);

        EventManager.RemoveListener<PlayerConnectedEvent>(OnConnect);
        EventManager.RemoveListener<PlayerDisconnectedEvent>(OnDisconnect);
    }

    CoroutineHandle _serverJoinInProgress;
    /// <summary>
    /// Save data of player 1, stored under its registry path. It is filled on disconnect and merged
    /// back into a save by PatchServerClientCopy.
    /// </summary>
    JObject _serverClientCopy = null;

    /// <summary>
    /// Handles for the save and world sync coroutines and their send and receive sub-coroutines.
    /// StopSync cancels all six through these.
    /// </summary>
    CoroutineHandle
        _syncWorldCoroutine,
        _syncWorldCoroutineSend,
        _syncWorldCoroutineRecv,
        _syncSaveCoroutine,
        _syncSaveCoroutineSend,
        _syncSaveCoroutineRecv;

    void OnConnect(PlayerConnectedEvent @event)
    {
        // Connections that arrive while in the menu are ignored.
        if (Game.State.IsMenu())
            return;

        // Only the server reacts, only to player 1, and only when no scene load is running; during
        // a scene load the load itself syncs that player.
        if (Game.Mode.IsServer() && @event.PlayerId == 1 && !_loadingSequence.IsRunning)
        {
            _serverJoinInProgress = Timing.RunCoroutine(ServerJoinInProgress());
            return;
        }
    }

    void OnDisconnect(PlayerDisconnectedEvent @event)
    {
        if (Game.State.IsMenu())
            return;

        // Logs the disconnecting player, the game state, and whether a load or a join is in
        // progress.
        Debug.LogError($"OnDisconnect {@event.PlayerId} {Game.State} Loading: {_loadingSequence.IsRunning} Join {_serverJoinInProgress.IsRunning}");

        // During normal play, keeps a copy of player 1's current save data before the disconnect
        // is processed. The lookup is always for id 1, whichever player left.
        if (Game.Mode.IsServer() && IsInNormalGameplay())
        {
            UpdateServerClientCopy(PlayerUtilities.GetPlayerFromId(1));
        }

        // Dialogs, coroutine shutdown and the menu return run from a separate coroutine, not
        // inside the event callback.
        Timing.RunCoroutine(OnDisconnect_Sequence(@event));
    }

    bool IsInNormalGameplay()
    {
        return !_serverJoinInProgress.IsRunning && !_loadingSequence.IsRunning;
    }

    IEnumerator<float> OnDisconnect_Sequence(PlayerDisconnectedEvent @event)
    {
        // Waits one frame, so the steps below run after this event dispatch has returned.
        yield return 0.0f;

        if (Game.Mode.IsServer() && @event.PlayerId == 1)
        {
            // If player 1 leaves during a join, setting IsRunning to false stops the join
            // coroutine and StopSync ends any transfer. During a scene load, only the transfers
            // are stopped.
            if (_serverJoinInProgress.IsRunning)
            {
                _serverJoinInProgress.IsRunning = false;

                StopSync();
            }
            else if (_loadingSequence.IsRunning)
            {
                StopSync();
            }
        }

        // Player id 0 is treated as the host. Losing the host kills every MEC coroutine before the
        // dialog and the menu return.
        bool hostDisconnected = @event.PlayerId == 0;

        if (hostDisconnected)
        {
            Timing.KillCoroutines();
        }

        Rewired.Player host = Rewired.ReInput.players.GetPlayer(0);

        // Only the local player 0 gets a dialog, and only when the event supplies a title and
        // message. Otherwise a host disconnect goes straight to the menu.
        if (host.IsValid() && @event.TryGetDisconnectDialog(out string title, out string message))
        {
            // Disables input maps in category 0, enables category 16 and shows the cursor so the
            // dialog can be used. On a host disconnect, accepting it quits to the menu.
            host.SetAndCacheMapsEnabled(false, 0);
            host.SetAndCacheMapsEnabled(true, 16);
            host.SetCursorEnabled(true);

            DialogueBox.Show(host, title, message, DialogueButton.Ok, DialogueIcon.Warning, DialogueType.Base).Accept += delegate
            {
                if (hostDisconnected)
                {
                    StartCoroutine(QuitToMenu_Sequence());
                }
            };
        }
        else if (hostDisconnected)
        {
            StartCoroutine(QuitToMenu_Sequence());
        }
    }

    /// <summary>
    /// Setting IsRunning to false on a MEC handle stops that coroutine. Handles that never ran or
    /// have already finished are unaffected.
    /// </summary>
    void StopSync()
    {
        _syncSaveCoroutine.IsRunning = false;
        _syncSaveCoroutineSend.IsRunning = false;
        _syncSaveCoroutineRecv.IsRunning = false;

        _syncWorldCoroutine.IsRunning = false;
        _syncWorldCoroutineSend.IsRunning = false;
        _syncWorldCoroutineRecv.IsRunning = false;
    }

    public void ShutdownToMainMenu()
    {
        // Kills all MEC coroutines, including any load or join in progress. The quit then runs as
        // a Unity coroutine on this component, so the kill does not stop it.
        Timing.KillCoroutines();
        StartCoroutine(QuitToMenu_Sequence());
    }

    IEnumerator QuitToMenu_Sequence()
    {
        // Shows the cleanup text and waits one frame, so the message can be drawn before the quit
        // starts.
        EventManager.RaiseEvent(new LoadingProgressChangedEvent("LOADING_PROGRESS_TEXT_CLEANING_UP"));

        yield return 0.0f;

        MainMenuPresenter.Instance.QuitToMenu(3.0f);
    }

    public void UpdateServerClientCopy(IPlayer client)
    {
        // Leaves the previous copy in place when the player is missing.
        if (client.IsNullOrDestroyed())
        {
            return;
        }

        try
        {
            // Builds a new object with the player's save placed at Persistent/PlayerRegistry/#Id,
            // with its Movement data removed. For id 1 that path is the one PatchServerClientCopy
            // checks. Errors are logged and the old copy is kept.
            _serverClientCopy = new JObject().Set($"Persistent/{nameof(PlayerRegistry)}/#{client.Id}", SavingUtilities.Save(client).Clear("Movement"));
        }
        catch (Exception ex)
        {
            UnityEngine.Debug.LogError($"Error in UpdateServerClientCopy\n{ex.Message}\n{ex.StackTrace}");
        }
    }

    public static bool IsServerJoinInProgress
    {
        get
        {
            LevelLoader instance = Instance;
            // Uses ReferenceEquals against null instead of Unity's overloaded check, so this reads
            // the handle without touching Unity's null semantics.
            return !ReferenceEquals(instance, null) && instance._serverJoinInProgress.IsRunning;
        }
    }

    public JObject ServerClientCopy 
    { 
        get 
        { 
            return _serverClientCopy; 
        } 
        set 
        { 
            _serverClientCopy = value; 
        } 
    }

    public void PatchServerClientCopy(JObject save)
    {
        // Does nothing on a client, when no copy was stored, or when no save is given.
        if (Game.Mode.IsClient() || _serverClientCopy.IsNullOrDestroyed() || save.IsNullOrDestroyed())
        {
            return;
        }

        string k_path = $"Persistent/{nameof(PlayerRegistry)}/#1";

        // A save that already holds valid data for player 1 is left unchanged. The copy only fills
        // in a missing entry.
        if (save.Get(k_path).IsValid())
        {
            return;
        }

        // Clears the player 1 path and then applies the stored copy as a patch. Because the copy
        // is rooted at the same path, the saved entry is restored there.
        save.Clear(k_path).ApplyPatch(_serverClientCopy);
    }

    IEnumerator<float> ServerJoinInProgress()
    {
        // Waits up to 10 seconds for peer 1. If it still is not there, the join is abandoned
        // before anything is paused.
        yield return PrinelixTiming.WaitForPeer(1, 10.0f);

        if (PlayerUtilities.GetPeerFromId(1).IsNullOrDestroyed())
        {
            yield break;
        }

        EventManager.RaiseEvent(new ServerJoinInProgressStarted());

        // Declared before assignment so the delegate can remove itself as a listener. It runs
        // once, either when player 1 disconnects or at the normal end of the join.
        EventManager.EventDelegate<PlayerDisconnectedEvent> onDisconnect = null;
        onDisconnect = delegate (PlayerDisconnectedEvent @event)
        {
            // Disconnects of other players do not end the join.
            if (@event.PlayerId != 1)
                return;

            // Reverses every pause step taken below: resumes time and physics, decrements the busy
            // count added earlier, re-enables input, hides the loading screen, fades in and
            // restores the default timeout.
            EventManager.RemoveListener<PlayerDisconnectedEvent>(onDisconnect);
            GameTime.Instance.Paused = false;
            Physics.autoSimulation = true;
            PlayerRegistry.LocalPlayer.Movement.IsBusy--;
            PlayerRegistry.LocalPlayer.Input.SetAndCacheMapsEnabled(true, PlayerRegistry.LocalPlayer.Input.GetCurrentMapId());

            PlayerRegistry.LocalPlayer.PlayerUI.Refresh(RefreshUIMode.Clear);

            MainMenuPresenter.Instance.LoadingScreenPresenter.Hide();
            Fader.Instance.FadeIn(0.1f, FadeMode.Solid);

            PlayerRegistry.LocalPeer.SetTimeout(Peer.GetDefaultTimeout());

            MultiplayerWorldSync.Instance?.Reset();

            // Reports whether the client peer is still valid, so listeners can tell whether the
            // join completed or was cut off.
            EventManager.RaiseEvent(new ServerJoinInProgressEnded(PlayerRegistry.IsClientPeerValid));
        };

        // Waits for any load in progress to finish before pausing, so the join does not overlap
        // with another loader.
        while (LevelLoader.IsLoading())
        {
            yield return 0.0f;
        }

        // The listener is attached only now; a disconnect before this point just ends the
        // coroutine through the earlier checks.
        EventManager.AddListener<PlayerDisconnectedEvent>(onDisconnect);
        GameTime.Instance.Paused = true;
        Physics.autoSimulation = false;
        Fader.Instance.FadeOut(0.1f, FadeMode.Solid);
        MainMenuPresenter.Instance.LoadingScreenPresenter.Show("TEXT_SCREEN_LABEL_JOINING");
        PlayerRegistry.LocalPlayer.Movement.IsBusy++;

        // Raises the timeout to the session value while large save and world transfers are under
        // way.
        yield return PlayerRegistry.LocalPeer.SetTimeout_Async(Peer.GetSessionTimeout());

        JObject persistent = null;
        // Sends a fresh save of the running game, not the file on disk. The callback keeps only
        // its persistent section for loading player 1 below.
        yield return Timing.WaitUntilDone(SyncSave_Async(save => persistent = SaveManager.GetPersistentData(save), SaveManager.Save(Game.Mode, false)));
        // Passes false so the server sends its current world rather than loading it again.
        yield return Timing.WaitUntilDone(SyncWorld_Async(false));
        yield return PrinelixTiming.WaitForAllPlayers();

        PlayerRegistry.InitializeReplicants();

        // Loads the joining player from the sent data, then waits at the FinishLoading fence so
        // both peers reach the end of loading together.
        yield return Timing.WaitUntilDone(Timing.RunCoroutine(ServerJoinInProgress_LoadPlayerReplicant(persistent)));
        yield return Timing.WaitUntilDone(MultiplayerFence.Sync(Fence.FinishLoading));

        // A synthetic disconnect event for player 1 reuses the resume path above to end the join
        // normally.
        onDisconnect.Invoke(new PlayerDisconnectedEvent(1, null));
    }

    IEnumerator<float> ServerJoinInProgress_LoadPlayerReplicant(JObject persistent)
    {
        IPlayer client = PlayerUtilities.GetPlayerFromId(1);

        if (client.IsNullOrDestroyed())
        {
            yield break;
        }

        // Swaps in a fresh StorageLoader, so actions queued while loading player 1 are collected
        // apart from scene-load queues. The previous loader is restored at the end.
        ILoader previousLoader = CurrentLoader;
        StorageLoader storageLoader = new StorageLoader();
        CurrentLoader = storageLoader;

        if (persistent.IsValid())
        {
            JObject playerRegistry = persistent.Get(nameof(PlayerRegistry));

            // The client's node is the second registry child, so at least two children are needed.
            // With one child, no player data is loaded.
            if (playerRegistry.IsValid() && playerRegistry.Children.IsValid() && playerRegistry.Children.Count > 1)
            {
                JObject client_node = playerRegistry.Children[1];

                if (client_node.IsValid() && !client_node.IsNull())
                {
                    SavingUtilities.Load(client, client_node);
                }
            }
        }

        // Counts from 0 to 2: one if the local player stands in a zone, and one more if the save
        // has data for the zone with id StrandedWorld.Instance.NmlZone.Id. For example, both
        // present gives 2.
        int numLoadedZones = StrandedWorld.GetZone(PlayerRegistry.LocalPlayer.transform.position, false).IsValid() ? 1 : 0;
        numLoadedZones += persistent
           .Get($"{nameof(StrandedWorld)}/Zones")
           .GetZoneData(StrandedWorld.Instance.NmlZone.Id)
           .IsValid() ? 1 : 0;

        // Passes one ProcessLoading fence per counted zone, so the server waits at that fence as
        // many times as zones were counted.
        for (int i = 0; i < numLoadedZones; ++i)
        {
            yield return Timing.WaitUntilDone(MultiplayerFence.Sync(Fence.ProcessLoading));
        }

        // Runs the collected actions in order: deferred first, then post, then physical. Each loop
        // reads Count on every pass, so actions added while the loop runs are also executed.
        for (int i = 0; i < storageLoader.DeferredLoading.Count; ++i)
        {
            LoadingActionUtilities.ExecuteDeferredAction(storageLoader.DeferredLoading[i]);
        }

        for (int i = 0; i < storageLoader.PostLoading.Count; ++i)
        {
            LoadingActionUtilities.ExecuteDeferredAction(storageLoader.PostLoading[i]);
        }

        for (int i = 0; i < storageLoader.PhysicalLoading.Count; ++i)
        {
            LoadingActionUtilities.ExecuteDeferredAction(storageLoader.PhysicalLoading[i]);
        }

        CurrentLoader = previousLoader;
    }

    IEnumerator<float> ClientActivateEntities()
    {
        // With a timeout of 0.0 it waits for the host peer. Entity activation is then allowed,
        // followed by a one-second pause.
        yield return PrinelixTiming.WaitForPeer(0, 0.0f);

        MultiplayerMng.ReceivedEntitiesActive = true;

        yield return Timing.WaitForSeconds(1.0f);
    }

    CoroutineHandle SyncWorld_Async(bool serverLoadWorld = true)
    {
        // Stores the handle in _syncWorldCoroutine, which StopSync can cancel, and returns it for
        // waiting.
        return
            _syncWorldCoroutine =
            Timing.RunCoroutine(SyncWorld_Sequence(serverLoadWorld));
    }

    IEnumerator<float> SyncWorld_Sequence(bool serverLoadWorld = true)
    {
        // Only a server asked to load reads the world from disk. A load failure is logged and the
        // seed is still published.
        if (Game.Mode.IsServer() && serverLoadWorld)
        {
            LoadingResult loadingResult = World.LoadWorld();

            if (loadingResult.Succeeded)
            {
                StrandedWorld.Instance.ApplyWorldToZones();
            }
            else
            {
                Debug.LogError("StrandedWorld:: Error loading world: " + loadingResult.Message);
            }

            PlayerRegistry.ServerPeer.WorldSeed = StrandedWorld.LOCAL_WORLD_SEED;
        }

        // The server sends only when a client peer exists. The progress ratio becomes a
        // percentage, for example 0.457 gives 45%. A transfer error shuts down to the main menu.
        if (Game.Mode.IsServer() && PlayerRegistry.IsClientPeerValid)
        {
            yield return MultiplayerWorldSync.Instance.SendWorld_Async(
                World.CurrentWorld,
                coroutine => _syncWorldCoroutineSend = coroutine,
                ratio => EventManager.RaiseEvent(new LoadingProgressChangedEvent($"{"LOADING_PROGRESS_SYNC_WORLD"} [{(int)(ratio * 100.0)}%]")),
                () => { },
                ShutdownToMainMenu);
        }

        // The client pushes the received world and applies it to its zones. A failure shuts down
        // to the main menu.
        if (Game.Mode.IsClient())
        {
            yield return MultiplayerWorldSync.Instance.ReceiveWorld_Async(
                coroutine => _syncWorldCoroutineRecv = coroutine,
                ratio => EventManager.RaiseEvent(new LoadingProgressChangedEvent($"{"LOADING_PROGRESS_SYNC_WORLD"} [{(int)(ratio * 100.0)}%]")),
                world =>
                {
                    World.PushWorld(world);
                    StrandedWorld.Instance.ApplyWorldToZones();
                },
                ShutdownToMainMenu);
        }
    }

    /// <summary>
    /// Stores the handle in _syncSaveCoroutine for StopSync. Without a saveFile argument, the
    /// server reads the save file from disk.
    /// </summary>
    CoroutineHandle SyncSave_Async(Action<JObject> onSaveFile, JObject saveFile = null)
    {
        return
            _syncSaveCoroutine =
            Timing.RunCoroutine(SyncSave_Sequence(onSaveFile, saveFile));
    }

    IEnumerator<float> SyncSave_Sequence(Action<JObject> onSaveFile, JObject saveFile)
    {
        if (Game.Mode.IsServer())
        {
            // A save passed in wins. Otherwise the server loads the file only if it validates,
            // else it uses null.
            saveFile = saveFile ?? (SaveManager.ValidateSaveFile(Game.Mode)
                ? SaveManager.LoadSaveFile(Game.Mode)
                : null);

            // With a connected client, the send reports the save through onSaveFile. Without one,
            // the server calls onSaveFile directly with its own save.
            if (PlayerRegistry.IsClientPeerValid)
            {
                yield return MultiplayerWorldSync.Instance.SendSave_Async(
                    saveFile,
                    coroutine => _syncSaveCoroutineSend = coroutine,
                    ratio => EventManager.RaiseEvent(new LoadingProgressChangedEvent($"{"LOADING_PROGRESS_SYNC_SAVE"} [{(int)(ratio * 100.0)}%]")),
                    onSaveFile,
                    ShutdownToMainMenu);
            }
            else
            {
                onSaveFile?.Invoke(saveFile);
            }
        }

        // A client receives the save from the server and gets it through onSaveFile. A failure
        // shuts down to the main menu.
        if (Game.Mode.IsClient())
        {
            yield return MultiplayerWorldSync.Instance.ReceiveSave_Async(
                coroutine => _syncSaveCoroutineRecv = coroutine,
                ratio => EventManager.RaiseEvent(new LoadingProgressChangedEvent($"{"LOADING_PROGRESS_SYNC_SAVE"} [{(int)(ratio * 100.0)}%]")),
                onSaveFile,
                ShutdownToMainMenu);
        }
    }

    public static void LoadLevel(int level, LoadSceneMode mode, Action OnStart, Action OnComplete)
    {
        Instance.Load(level, mode, OnStart, OnComplete);
    }

    public void Load(int level, LoadSceneMode mode, Action OnStart, Action OnComplete)
    {
        // Restarting a load kills the previous scene-load sequence first, so only one runs at a
        // time.
        Timing.KillCoroutines(_loadingSequence);
        _loadingSequence = Timing.RunCoroutine(LoadScene_Sequence(level, mode, OnStart, OnComplete));
    }

	IEnumerator<float> LoadScene_Sequence(int level, LoadSceneMode mode, Action OnStart, Action OnComplete)
	{
        // Drops any stored copy of player 1's save data when a new scene begins.
        _serverClientCopy = null;

        _isLoadingScene = true;

        CurrentLoader = this;
        // Only a continued game marks the loader busy. New games, menus and other states load
        // without IsLoading being true.
        CurrentLoader.IsLoading = Game.State == GameState.ContinueGame;

        OnStart?.Invoke();

        // Disables input maps in category 0 and mutes audio for the load. Both are restored when
        // the load ends.
        RewiredUtilities.SetAndCacheMapsEnabled(RewiredUtilities.Players, false, 0);
        AudioListener.volume = 0.0f;

        EventManager.RaiseEvent(new LoadingProgressChangedEvent("LOADING_PROGRESS_TEXT_INITIALIZING_OBJECTS"));
        yield return 0.0f;

        // Keeps the peer's current timeout in multiplayer, so the session timeout used while
        // loading can be undone at the end.
        float timeout = Peer.GetDefaultTimeout();

        if (Game.Mode.IsMultiplayer())
        {
            if (Game.Mode.IsServer())
            {
                // The server marks its session token as busy during the load.
                MultiplayerMng.UpdateSessionToken_IsBusy(true);
            }

            timeout = PlayerRegistry.LocalPeer.Timeout;

            yield return PlayerRegistry.LocalPeer.SetTimeout_Async(Peer.GetSessionTimeout());
        }

        Prinelix.Serialization.Prefabs.Initialize();

        EventManager.RaiseEvent(new LoadingProgressChangedEvent("LOADING_PROGRESS_TEXT_LOADING_SCENE"));
        yield return 0.0f;

        // With activation held, Unity stops progress at 0.9 until allowSceneActivation is set,
        // which gives the save a chance to load first.
        AsyncOperation async = SceneManager.LoadSceneAsync(level, mode);
        async.allowSceneActivation = false;

        bool loaded = false;
        JObject rootData = null;

        while (!async.isDone)
		{
            // The loaded flag makes the save be read or synced only once, not once per frame. In
            // multiplayer, activation happens only inside the save callback.
            if (async.progress >= 0.9f)
            {
                if (Game.State == GameState.ContinueGame)
                {
                    if (Game.Mode.IsMultiplayer())
                    {
                        if (Game.State == GameState.ContinueGame && !loaded)
                        {
                            yield return Timing.WaitUntilDone(SyncSave_Async(save =>
                            {
                                rootData = save;
                                loaded = true;
                                async.allowSceneActivation = true;
                            }));
                        }
                    }
                    else
                    {
                        if (Game.State == GameState.ContinueGame && !loaded)
                        {
                            // Single player reads the save straight from disk and activates the
                            // scene the same frame.
                            rootData = SaveManager.LoadSaveFile(Game.Mode);
                            loaded = true;
                        }

                        async.allowSceneActivation = true;
                    }
                }
                else
                {
                    // States other than ContinueGame activate as soon as loading reaches 0.9.
                    async.allowSceneActivation = true;
                }
            }

            yield return 0.0f;
        }

        if (SceneCallbacks.Instance != null)
        {
            // Runs the scene's own loaded callback before any world setup, when the scene provides
            // one.
            yield return Timing.WaitUntilDone(SceneCallbacks.Instance.Level_SceneLoaded(level));
        }

        // Cameras stay off until the queues are cleared, so nothing renders the half-built scene.
        foreach (IGameCamera camera in Cameras.AllCameras)
        {
            camera.gameObject.SetActive(false);
        }

        if (Game.State == GameState.MainMenu)
        {
            PrivateJet_Assetloader jetLoader = GameObject.FindObjectOfType<PrivateJet_Assetloader>();

            if (jetLoader != null)
            {
                // On the main menu, the jet asset loader of that type, if present, loads its
                // assets.
                yield return jetLoader.Load_Async();
            }
        }
        else if (Game.State == GameState.NewGame)
        {
            if (Game.Mode.IsMultiplayer())
            {
                // In multiplayer, the server loads and sends the world, or the client receives it,
                // before the game is created or loaded.
                yield return Timing.WaitUntilDone(SyncWorld_Async(true));
            }

            yield return CreateGame_Async();
        }
        else if (Game.State == GameState.ContinueGame)
        {
            if (Game.Mode.IsMultiplayer())
            {
                yield return Timing.WaitUntilDone(SyncWorld_Async(true));
            }

            yield return LoadGame_Async(rootData);
        }
        else if (Game.State == GameState.Happening)
        {
            // The Happening state ends early: it clears the queues, restores cameras, input,
            // timeout and audio, and skips the unload, fade and intro screen.
            CurrentLoader.DeferredLoading.Clear();
            CurrentLoader.PostLoading.Clear();
            CurrentLoader.PhysicalLoading.Clear();
            CurrentLoader.IsLoading = false;
            CurrentLoader = null;

            _isLoadingScene = false;

            foreach (IGameCamera camera in Cameras.AllCameras)
            {
                camera.gameObject.SetActive(true);
            }

            RewiredUtilities.SetAndCacheMapsEnabled(RewiredUtilities.Players, true, 0);

            if (Game.Mode.IsMultiplayer())
            {
                if (Game.Mode.IsServer())
                {
                    MultiplayerMng.UpdateSessionToken_IsBusy(false);
                }

                PlayerRegistry.LocalPeer.SetTimeout(timeout);
            }

            AudioListener.volume = 1.0f;
            yield break;
        }

        // Clients allow entity activation only once the whole game load is done.
        if (Game.State.IsGame() && Game.Mode.IsClient())
        {
            yield return Timing.WaitUntilDone(Timing.RunCoroutine(ClientActivateEntities()));
        }

        // Each step posts progress text and yields a frame before its blocking call, so the text
        // can be shown first.
        EventManager.RaiseEvent(new LoadingProgressChangedEvent("LOADING_PROGRESS_TEXT_UNLOADING_ASSETS"));
        yield return 0.0f;
		Resources.UnloadUnusedAssets();

		EventManager.RaiseEvent(new LoadingProgressChangedEvent("LOADING_PROGRESS_TEXT_CLEANING_UP"));
        yield return 0.0f;
		System.GC.Collect();

		OnComplete?.Invoke();

        // OnComplete runs before the queues are cleared and CurrentLoader is released, so it still
        // sees the loading state.
        CurrentLoader.DeferredLoading.Clear();
        CurrentLoader.PostLoading.Clear();
        CurrentLoader.PhysicalLoading.Clear();
        CurrentLoader.IsLoading = false;
        CurrentLoader = null;

        _isLoadingScene = false;

        foreach (IGameCamera camera in Cameras.AllCameras)
        {
            camera.gameObject.SetActive(true);
        }

        // Waits for every FollowSpawn that existed at this point to finish generating, checking
        // once per frame.
        FollowSpawn[] spawners = GameObject.FindObjectsOfType<FollowSpawn>();
        bool generating;
        do
        {
            generating = false;
            foreach (FollowSpawn spawner in spawners)
            {
                generating |= spawner.IsGenerating;
            }

            if (generating)
                yield return 0.0f;

        } while (generating);

        yield return Timing.WaitForSeconds(2.0f);

        // After a two-second pause, every peer meets at the FinishLoading fence before the scene
        // is shown.
        yield return Timing.WaitUntilDone(MultiplayerFence.Sync(Fence.FinishLoading));

        // Only new or continued games show the day-count screen; other states go straight to the
        // fade-in.
        if (Game.State == GameState.NewGame || Game.State == GameState.ContinueGame)
        {
            GameTime.Instance.Paused = false;
            Fader.Instance.ResetFade(FadeMode.Solid, FadeDirection.In);
            Fader.Instance.SetFadeColor(Color.black);
            Fader.Instance.SetFadeEasing(EasingType.Linear);

            yield return Timing.WaitForSeconds(1.0f);

            TMPTextScreenViewAdapter textScreen = GameObject.FindObjectOfType<TMPTextScreenViewAdapter>();

            string days = $"{Localization.GetLanguageHandler().Localize("MAIN_MENU_LABEL_DAY")} {GameCalendar.Instance.DaysAlive}";

            textScreen.SetHeaderText(days);
            textScreen.SetSubheaderText(string.Empty);
            textScreen.SetText(string.Empty);
            textScreen.SetTooltipText(string.Empty);

            textScreen.Show();

            // The day screen is shown for 2 seconds to a client joining a running game and for 4
            // seconds otherwise.
            yield return Timing.WaitForSeconds(IsClientJoinInProgress() ? 2.0f : 4.0f);

            textScreen.Hide();
        }

        Fader.Instance.FadeIn(2.7f, FadeMode.Solid);

        // Fades audio in alongside the 2.7-second visual fade. Each frame adds delta/2.7, so the
        // volume rises by about 1 over 2.7 unscaled seconds; it is then set to exactly 1.
        float timer = 0.0f;
        while (timer < 2.7f)
        {
            timer += Time.unscaledDeltaTime;

            AudioListener.volume += (1.0f / 2.7f) * Time.unscaledDeltaTime;

            yield return 0.0f;
        }

        AudioListener.volume = 1.0f;
        Fader.Instance.ResetColor();
        Fader.Instance.ResetEase();

        // A client replicates the tick after the load, while the server starts repeating
        // replication.
        if (Game.State == GameState.NewGame || Game.State == GameState.ContinueGame)
        {
            if (Game.Mode.IsClient())
            {
                GameTime.Instance.PostReplicateTick();
            }
            else
            {
                GameTime.Instance.ReplicateTickRepeating();
            }

            for (int i = 0; i < PlayerRegistry.AllPlayers.Count; ++i)
            {
                // Resets every player's busy condition to its default, discarding any increments
                // left over from loading.
                PlayerRegistry.AllPlayers[i].Movement.IsBusy = default(Condition);
            }

            // Disables input maps in category 9 and enables category 0 for gameplay. The main menu
            // enables category 9 instead.
            RewiredUtilities.SetAndCacheMapsEnabled(RewiredUtilities.Players, false, 9);
            RewiredUtilities.SetAndCacheMapsEnabled(RewiredUtilities.Players, true, 0);

            if (Game.Mode.IsServer())
            {
                MultiplayerMng.UpdateSessionToken_IsBusy(false);
            }
        }
        else if (Game.State == GameState.MainMenu)
        {
            RewiredUtilities.SetAndCacheMapsEnabled(RewiredUtilities.Players, true, 9);
        }

        if (Game.Mode.IsMultiplayer())
        {
            // Restores the timeout saved before the load began.
            PlayerRegistry.LocalPeer.SetTimeout(timeout);
        }
    }

    /// <summary>
    /// CreateGame_Async and LoadGame_Async return a wait value that a sequence can yield, so it
    /// blocks until the inner coroutine ends.
    /// </summary>
    float CreateGame_Async()
    {
        return Timing.WaitUntilDone(CreateGame());
    }

    float LoadGame_Async(JObject rootData)
    {
        return Timing.WaitUntilDone(LoadGame(rootData));
    }

    CoroutineHandle CreateGame()
    {
        return Timing.RunCoroutine(CreateGame_Sequence());
    }

    CoroutineHandle LoadGame(JObject rootData)
    {
        return Timing.RunCoroutine(LoadGame_Sequence(rootData));
    }

    IEnumerator<float> CreateGame_Sequence()
    {
        yield return StrandedWorld.Instance.CreateWorld_Async();
    }

    IEnumerator<float> LoadGame_Sequence(JObject rootData)
    {
        // When the persistent section is missing, nothing is loaded and an error is logged. The
        // position fix below then never runs, because originalP1position stays zero.
        JObject persistentData = SaveManager.GetPersistentData(rootData);

        Vector3 originalP1position = Vector3.zero;

        if (persistentData != null && !persistentData.IsNull())
        {
            // Time and calendar load first and separately; the generic pass below skips them and
            // StrandedWorld, so none of the three is loaded twice.
            JObject gameTime = persistentData.GetField(nameof(GameTime));
            SavingUtilities.Load(GameTime.Instance, gameTime);

            JObject gameCalendar = persistentData.GetField(nameof(GameCalendar));
            SavingUtilities.Load(GameCalendar.Instance, gameCalendar);

            // Physics is off while loading. In single player a 10-second fixed step also keeps
            // fixed updates from running, and the step is restored afterwards.
            Physics.autoSimulation = false;

            float currentfixedDeltaTime = Time.fixedDeltaTime;

            if (!Game.Mode.IsMultiplayer())
            {
                Time.fixedDeltaTime = 10.0f;
            }

            GameTime.Instance.Paused = true;

            // Loads the players, then snaps the first registered player's character and camera to
            // the loaded pose. That position is kept for the placement check below.
            LegacyUtilities.LoadPlayer(persistentData);

            IPlayer client = PlayerRegistry.AllPlayers[0];
            client.Character.RefreshPosition();
            client.Character.RefreshRotation();
            client.Character.SetCameraMode(client.PlayerCamera.CameraMode);
            client.PlayerCamera.CameraMovement.SetPosition(client.Character.CameraRigTransform);
            client.PlayerCamera.CameraMovement.SetRotation(client.Character.CameraRigTransform);
            client.PlayerCamera.UpdateCameraPosition(true);

            originalP1position = client.transform.position;

            JObject strandedWorld = persistentData.GetField(nameof(StrandedWorld));

            yield return StrandedWorld.Instance.LoadWorld_Async(rootData, strandedWorld);

            // Every other IPersistentSaveable behaviour loads from the persistent field named
            // after its type. A missing field only logs a warning.
            MonoBehaviour
                .FindObjectsOfType<MonoBehaviour>()
                .Where(behaviour =>
                    behaviour is IPersistentSaveable &&
                    !(behaviour is GameTime) &&
                    !(behaviour is GameCalendar) &&
                    !(behaviour is StrandedWorld))
                .Cast<IPersistentSaveable>()
                .ToList()
                .ForEach(delegate (IPersistentSaveable saveableObject)
                {
                    string saveableObjectName = saveableObject.GetType().Name;
                    JObject jsonSave = persistentData.GetField(saveableObjectName);

                    if (jsonSave != null)
                    {
                        SavingUtilities.Load(saveableObject, jsonSave);
                    }
                    else
                    {
                        Debug.LogWarning($"LevelLoader:: No data was saved for persistent object [{saveableObjectName}].");
                    }
                });

            // Runs the deferred queue and then the post queue that loading filled. Both loops read
            // Count each pass, so actions queued during the loop also run.
            for (int i = 0; i < DeferredLoading.Count; ++i)
            {
                LoadingActionUtilities.ExecuteDeferredAction(DeferredLoading[i]);
            }

            for (int i = 0; i < PostLoading.Count; ++i)
            {
                LoadingActionUtilities.ExecuteDeferredAction(PostLoading[i]);
            }

            if (!Game.Mode.IsMultiplayer())
            {
                Time.fixedDeltaTime = currentfixedDeltaTime;
            }

            Physics.autoSimulation = true;
        }
        else
        {
            Debug.LogError("LevelLoader:: [Persistent] node is null or empty.");
        }

        // On a client, a zero originalP1position means nothing was loaded, so player 1 is not
        // moved.
        if (Game.State.IsGame() && Game.Mode.IsClient() && originalP1position != Vector3.zero)
        {
            IPlayer player = PlayerUtilities.GetPlayerFromId(1);

            // Builds the mask of layers the player layer collides with, then flips the player
            // layer's own bit. When players collide with each other, that clears the bit so other
            // players are not counted as obstacles.
            LayerMask playerCollisionMask = GetPhysicsLayerMask(Layers.PLAYER);

            playerCollisionMask ^= 1 << Layers.PLAYER;

            // A 0.7-unit sphere overlapping that mask means player 1 spawned inside something, so
            // a free spot is searched for.
            if (Physics.CheckSphere(player.transform.position, 0.7f, playerCollisionMask))
            {
                Vector3 added = Vector3.zero;

                bool foundGoodPos = false;

                // Tries 180 points on a unit circle around the saved position. Each step is
                // (360/180)/180·π = π/90 radians, which is 2°, so one full turn is covered.
                int testRadius = 180;
                float addedRadians = 0.0f;

                for (int i = 0; i < testRadius; i++)
                {
                    float X = Mathf.Sin(addedRadians);
                    float Z = Mathf.Cos(addedRadians);

                    // The angle is advanced after computing X and Z, so the first candidate is (0,
                    // 0, 1).
                    addedRadians += ((360.0f / testRadius) / 180.0f) * Mathf.PI;

                    added = new Vector3(X, 0.0f, Z);

                    float checkdist = 0.25f;

                    //check if it fits and does not shoot through a wall
                    if (!Physics.CheckSphere(originalP1position + added, checkdist, playerCollisionMask) &&
                        !Physics.Raycast(
                            originalP1position + added,
                            (originalP1position - (originalP1position + added)),
                            added.magnitude,
                            playerCollisionMask))
                    {
                        foundGoodPos = true;
                        break;
                    }
                }

                // Moves the player to the first free candidate: its 0.25 sphere is clear and a
                // 1-unit ray back to the saved position hits nothing. If none fits, the player
                // stays where it is.
                if (foundGoodPos)
                {
                    player.transform.position = originalP1position + added;
                }
            }
        }
    }

    /// <summary>
    /// Unity has 32 layers. Bit i is set when currentLayer collides with layer i, that is, when the
    /// pair is not ignored.
    /// </summary>
    LayerMask GetPhysicsLayerMask(int currentLayer)
    {
        int layermask = 0;

        for (int i = 0; i < 32; i++)
            if (!Physics.GetIgnoreLayerCollision(currentLayer, i))
                layermask |= 1 << i;

        return layermask;
    }
}
