/*
 * Keeps the local user's stats saved to player prefs and pushed to the achievements and
 * leaderboard handlers in response to game events. A single instance survives scene loads. It
 * saves and pushes before each save and when the end game completes, saves without pushing after
 * islands are inserted or a map is created, and deletes the current slot's stored stats when a
 * save file is deleted. SaveStats writes session stats before totals because SaveGlobalStats
 * rebases, folding the session's change since the last rebase into the totals. Every storage key
 * is derived from the last save slot used.
 */
using Prinelix.AccountServices;
using Prinelix.Events;
using Prinelix.Intro;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Prinelix.Obfuscated.Users
{
    public class RemoteStatsEventsListener : MonoBehaviour
    {
        /// <summary>
        /// Marks the live instance so duplicates created by later scene loads can be rejected.
        /// </summary>
        private static RemoteStatsEventsListener _Instance;

        private void Awake()
        {
            // A duplicate leaves before subscribing to anything, so no handler is ever registered
            // twice.
            if (_Instance != null) { Utilities.PrinelixTeam.Destroy(gameObject); return; }
            _Instance = this;

            // The object persists across scene loads, which keeps these static-event subscriptions
            // alive for the whole run.
            DontDestroyOnLoad(gameObject);
            Game.Quitting += Game_Quitting;
            SaveManager.PreSave += SaveManager_PreSave;
            SaveManager.DeletedSaveFile += SaveManager_DeletedSaveFile;
            SceneManager.sceneLoaded += SceneManager_SceneLoaded;
            EventManager.AddListener<CompletedEndGameEvent>(EventManager_CompletedEndGameEvent);
        }

        void Start()
        {
        }

        private void OnDestroy()
        {
            // A duplicate rejected in Awake never subscribed, so it must neither unsubscribe nor
            // clear the live instance.
            if (_Instance != this) return;

            SceneManager.sceneLoaded -= SceneManager_SceneLoaded;
            SaveManager.PreSave -= SaveManager_PreSave;
            SaveManager.DeletedSaveFile -= SaveManager_DeletedSaveFile;
            Game.Quitting -= Game_Quitting;
            EventManager.RemoveListener<CompletedEndGameEvent>(EventManager_CompletedEndGameEvent);
            _Instance = null;
        }

        /// <summary>
        /// Session stats are written first; SaveGlobalStats then rebases and writes the totals.
        /// </summary>
        private static void SaveStats()
        {
            SaveSessionStats();
            SaveGlobalStats();
        }

        /// <summary>
        /// Pushing rebases a second time, but that adds nothing. For example, with session
        /// IslandsCreated 3, base 1 and total 10, the save's rebase gives total 12 and base 3; the
        /// push's rebase then finds a change of 0 and the total stays 12.
        /// </summary>
        private static void SaveAndPushStats()
        {
            SaveStats();
            PushGlobalStatsToRemotes();
        }

        private void SaveManager_PreSave()
        {
            SaveAndPushStats();
        }

        private void Game_Quitting()
        {
        }

        /// <summary>
        /// A CartographerMenuPresenter is expected in the main menu scene and a
        /// MapEditorSaveMenuPresenter in the map editor scene. The result of each FindObjectOfType
        /// is used directly, and a fresh subscription is added on every load of those scenes.
        /// </summary>
        private void SceneManager_SceneLoaded(Scene scene, LoadSceneMode mode)
        {
            // Subscribe to events from the island hopper menu upon game scene loading
            if (scene.buildIndex == (int)SceneIndex.MainMenu)
            {
                var cartographer = FindObjectOfType<UI.CartographerMenuPresenter>();
                cartographer.WorldApplied += Cartographer_WorldApplied;
            }
            else if (scene.buildIndex == (int)SceneIndex.MapEditor)
            {
                var saveMenu = FindObjectOfType<UI.MapEditor.MapEditorSaveMenuPresenter>();
                saveMenu.Saved += MapEditorSaveMenuPresenter_Saved;
            }
        }

        private void Cartographer_WorldApplied(UI.CartographerMenuPresenter sender, UI.CartographerEventArgs args)
        {
            // The session count grows by the number of maps the menu reports inserted, and the
            // totals absorb it through SaveStats' rebase.
            int worlds_added = args.MapsInserted;

            GAccountService.Get().LocalUser.UserStats.SessionStats.IslandsInserted += worlds_added;
            SaveStats();
        }

        private void MapEditorSaveMenuPresenter_Saved()
        {
            GAccountService.Get().LocalUser.UserStats.SessionStats.IslandsCreated++;
            SaveStats();
        }

        private void EventManager_CompletedEndGameEvent(CompletedEndGameEvent e)
        {
            SaveAndPushStats();
        }

        /// <summary>
        /// Removes both stored entries for the last save slot used; the in-memory stats of the
        /// local user are left as they are.
        /// </summary>
        private void SaveManager_DeletedSaveFile()
        {
            // Delete sessions stats
            var prefs_session_file_path = FilePath.GetPrefsSessionKey(Options.GeneralSettings.LastSaveSlotUsed);
            var global_session_file_path = FilePath.GetPrefsTotalKey(Options.GeneralSettings.LastSaveSlotUsed);
            Prinelix.Obfuscated.Serialization.SavingUtilities.DeleteFromPrefs(prefs_session_file_path);
            Prinelix.Obfuscated.Serialization.SavingUtilities.DeleteFromPrefs(global_session_file_path);
            Debug.Log($"Deleted {Options.GeneralSettings.LastSaveSlotUsed} stats.");
        }

        /// <summary>
        /// Writes the session stats to the prefs key of the last save slot used.
        /// </summary>
        public static void SaveSessionStats()
        {
            var stats = GAccountService.Get().LocalUser.UserStats;
            // Days survived and time played are refreshed only while a game is running or paused;
            // otherwise the last values are written as they are. Time played is floored, so a
            // session duration of 125.9 is stored as 125.
            if(Game.State == GameState.RUNNING || Game.State == GameState.PAUSED)
            {
                stats.SessionStats.DaysSurvived = GameCalendar.Instance.DaysElapsed;
                stats.SessionStats.TimePlayed = Mathf.FloorToInt(GameTime.Instance.SessionDuration);
            }
            var prefs_session_file_path = FilePath.GetPrefsSessionKey(Options.GeneralSettings.LastSaveSlotUsed);
            Prinelix.Obfuscated.Serialization.SavingUtilities.SaveToPrefs(prefs_session_file_path, stats.SessionStats);
            Debug.Log("Saved session stats.");
        }

        /// <summary>
        /// Rebasing before writing makes the stored total include the session's gains since the
        /// previous rebase.
        /// </summary>
        public static void SaveGlobalStats()
        {
            var stats = GAccountService.Get().LocalUser.UserStats;
            // Rebase also moves the base up to the current session values, so calling this twice
            // in a row adds the gains only once.
            stats.Rebase();
            var global_session_file_path = FilePath.GetPrefsTotalKey(Options.GeneralSettings.LastSaveSlotUsed);

            Prinelix.Obfuscated.Serialization.SavingUtilities.SaveToPrefs(global_session_file_path, stats.TotalStats);
            Debug.Log("Saved global stats.");
        }

        /// <summary>
        /// The immediate flag goes only to the achievements handler, since SubmitScores takes no
        /// such flag; both callers in this class pass the default false.
        /// </summary>
        public static void PushGlobalStatsToRemotes(bool immediate = false)
        {
            var stats = GAccountService.Get().LocalUser.UserStats;
            // Rebasing first ensures the totals sent out include gains made since the last save.
            stats.Rebase();
            GAchievementsHandler.Get().SubmitStats(stats, immediate);
            GLeaderboardHandler.Get().SubmitScores(stats);
            Debug.Log("Pushed global stats to remotes.");
        }
    }
}
