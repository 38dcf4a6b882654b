// The game's central static access: the current state and mode, the multiplayer session settings,
// per-scene class instances, quitting to the menu or the desktop and the split-screen layout.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Prinelix
{
    /// <summary>
    /// Static access to what the whole game shares: where it is (<see cref="State"/>), how it is
    /// played (<see cref="Mode"/>) and the session it hosts or joins.
    /// </summary>
    public static class Game
    {
        // -------------------------------------------------------------------------------------------------------------
        #region Private Members

        /// <summary>
        /// Build index of the main menu scene, the scene a quit to menu loads.
        /// </summary>
        private const int MAIN_MENU_SCENE = 1;

        private static GameState _state = GameState.None;
        private static GameState _previousState = GameState.None;
        private static GameMode _mode = GameMode.SinglePlayer;

        /// <summary>
        /// Scene class instances with the build index of the scene that was active when they were
        /// made; unloading that scene releases them.
        /// </summary>
        private static readonly List<KeyValuePair<int, ISceneClassInstance>> _sceneInstances = new List<KeyValuePair<int, ISceneClassInstance>>();

        #endregion

        // -------------------------------------------------------------------------------------------------------------
        #region Public Properties

        /// <summary>
        /// Where the game is. Setting it keeps the state it had in <see cref="PreviousState"/>,
        /// also when the value does not change.
        /// </summary>
        public static GameState State
        {
            get { return _state; }
            set
            {
                _previousState = _state;
                _state = value;
                if (_previousState != value)
                    Debug.Log($"Game::State:: {_previousState} -> {value}");
            }
        }

        /// <summary>
        /// The state before the last set of <see cref="State"/>; None on a cold start.
        /// </summary>
        public static GameState PreviousState => _previousState;

        /// <summary>
        /// How the game is played: single player, local co-op, or as server or client of a session.
        /// </summary>
        public static GameMode Mode
        {
            get { return _mode; }
            set { _mode = value; }
        }

        /// <summary>
        /// Id of the multiplayer session this peer hosts or joined (a fresh GUID for each hosted
        /// session).
        /// </summary>
        public static string MultiplayerSessionName { get; set; } = string.Empty;

        /// <summary>
        /// Index of the cloud region the multiplayer session runs in.
        /// </summary>
        public static int MultiplayerSessionRegionIndex { get; set; }

        /// <summary>
        /// Whether a hosted session is hidden from the public lobby list.
        /// </summary>
        public static bool MultiplayerSessionPrivate { get; set; }

        /// <summary>
        /// True once the application has begun to quit; singletons use it so they are not made
        /// again while everything is torn down.
        /// </summary>
        public static bool IsQuitting { get; private set; }

        #endregion

        // -------------------------------------------------------------------------------------------------------------
        #region Events

        /// <summary>
        /// Raised once when the application begins to quit.
        /// </summary>
        public static event Action Quitting;

        #endregion

        // -------------------------------------------------------------------------------------------------------------
        #region Public Methods

        /// <summary>
        /// Makes a plain class instance that lives as long as the active scene: when that scene is
        /// unloaded, <see cref="ISceneClassInstance.OnSceneDestroy"/> is called on it and it is
        /// released.
        /// </summary>
        public static T CreateSceneClassInstance<T>() where T : class, ISceneClassInstance, new()
        {
            var instance = new T();
            _sceneInstances.Add(new KeyValuePair<int, ISceneClassInstance>(SceneManager.GetActiveScene().buildIndex, instance));
            return instance;
        }

        /// <summary>
        /// Loads the main menu scene; its presenter sets the state back to None.
        /// </summary>
        public static void QuitToMenu()
        {
            UnityEngine.Time.timeScale = 1f;
            SceneManager.LoadScene(MAIN_MENU_SCENE);
        }

        /// <summary>
        /// Raises <see cref="Quitting"/> and quits the application.
        /// </summary>
        public static void QuitToDesktop()
        {
            OnQuitting();
            Application.Quit();
        }

        /// <summary>
        /// Viewport rectangles, one per local player: the whole screen for one player, top and
        /// bottom halves for two, and quarters (top left, top right, bottom left, bottom right)
        /// for three or four.
        /// </summary>
        public static Rect[] GetScreenLayoutForPlayers(int count)
        {
            if (count < 1)
                count = 1;

            var rects = new Rect[count];
            if (count == 1)
            {
                rects[0] = new Rect(0f, 0f, 1f, 1f);
            }
            else if (count == 2)
            {
                rects[0] = new Rect(0f, 0.5f, 1f, 0.5f);
                rects[1] = new Rect(0f, 0f, 1f, 0.5f);
            }
            else
            {
                for (int i = 0; i < count; i++)
                {
                    int column = i % 2;
                    int row = i / 2;
                    rects[i] = new Rect(column * 0.5f, row == 0 ? 0.5f : 0f, 0.5f, 0.5f);
                }
            }
            return rects;
        }

        #endregion

        // -------------------------------------------------------------------------------------------------------------
        #region Private Methods

        static Game()
        {
            Hook();
            EngineLoop.Resetting += EngineLoop_Resetting;
        }

        private static void Hook()
        {
            Application.quitting -= OnQuitting;
            Application.quitting += OnQuitting;
            SceneManager.sceneUnloaded -= SceneManager_SceneUnloaded;
            SceneManager.sceneUnloaded += SceneManager_SceneUnloaded;
        }

        /// <summary>
        /// The engine dropped every object and scene: back to a cold start (main menu state, single
        /// player, not quitting), releasing the scene class instances.
        /// </summary>
        private static void EngineLoop_Resetting()
        {
            var released = new List<ISceneClassInstance>();
            foreach (var pair in _sceneInstances)
                released.Add(pair.Value);
            _sceneInstances.Clear();
            foreach (var instance in released)
                instance.OnSceneDestroy();

            _state = GameState.None;
            _previousState = GameState.None;
            _mode = GameMode.SinglePlayer;
            MultiplayerSessionName = string.Empty;
            MultiplayerSessionRegionIndex = 0;
            MultiplayerSessionPrivate = false;
            IsQuitting = false;
            Quitting = null;
            Hook();
        }

        private static void OnQuitting()
        {
            if (IsQuitting)
                return;
            IsQuitting = true;
            Quitting?.Invoke();
        }

        private static void SceneManager_SceneUnloaded(Scene scene)
        {
            // Collected first: OnSceneDestroy may make a new instance, which must survive.
            var released = new List<ISceneClassInstance>();
            for (int i = _sceneInstances.Count - 1; i >= 0; i--)
            {
                if (_sceneInstances[i].Key == scene.buildIndex)
                {
                    released.Add(_sceneInstances[i].Value);
                    _sceneInstances.RemoveAt(i);
                }
            }
            foreach (var instance in released)
                instance.OnSceneDestroy();
        }

        #endregion
    }
}
