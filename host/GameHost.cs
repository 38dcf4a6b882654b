// The start: boots the game on the engine stand-in and takes the user's lines (click, key, quit, console commands).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Prinelix.Developer;
using Prinelix.UI;
using Renmelia;
using UnityEngine;
using Object = UnityEngine.Object;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// Does the engine's part: registers the scene builders and the game's data files, loads the boot scene and runs the
    /// frame loop. A line is `click NAME` (clicks the shown UI button of that GameObject, or with that label; an unknown
    /// name answers the buttons shown), `key NAME` (presses that key, held for KeyFrames frames), `quit`, or a developer console
    /// command whose answer is returned. After a line the frames run on until its fades and loads are done.
    /// </summary>
    public class GameHost
    {
        /// <summary>Frames run after each line, so what it started can go on (2 s of game time).</summary>
        public const int FramesPerLine = 120;
        /// <summary>At most 30 s of game time after a line.</summary>
        public const int MaxFramesPerLine = 1800;
        /// <summary>Frames a key is held (0.3 s).</summary>
        public const int KeyFrames = 18;

        readonly List<string> _answers = new List<string>();

        public bool Quit => Application.isQuitting;

        public void Start()
        {
            Scenes.Register();
            Scenes.RegisterData();
            EngineLoop.RunInitializeOnLoadMethods(RuntimeInitializeLoadType.BeforeSceneLoad);
            SceneManager.LoadScene(0);
            EngineLoop.Step();
            EngineLoop.RunInitializeOnLoadMethods(RuntimeInitializeLoadType.AfterSceneLoad);
            if (DeveloperConsole.Instance != null) DeveloperConsole.Instance.Log += log => _answers.Add(log.Message);
            Settle();
        }

        /// <summary>Runs one line and the frames after it (at least FramesPerLine, then on while a fade or a level load goes
        /// on, up to MaxFramesPerLine); returns what it answered and the scenes that loaded meanwhile.</summary>
        public string Run(string line)
        {
            line = line.Trim();
            string answer = "";
            if (line.Length == 0) { }
            else if (line == "quit") { Application.Quit(); return ""; }
            else if (line.StartsWith("click ")) answer = Click(line.Substring(6).Trim());
            else if (line.StartsWith("key ")) answer = Key(line.Substring(4).Trim());
            else answer = Console(line);
            var loaded = new List<string>();
            Action<Scene, LoadSceneMode> onLoaded = (scene, mode) => loaded.Add("Scene: " + scene.name);
            SceneManager.sceneLoaded += onLoaded;
            try { Settle(); }
            finally { SceneManager.sceneLoaded -= onLoaded; }
            return string.Join("\n", new[] { answer }.Concat(loaded).Where(a => a.Length > 0));
        }

        /// <summary>Runs FramesPerLine frames, then on while a fade or a level load goes on and until no scene has loaded for
        /// a second (a load starts a frame after a fade ends), up to MaxFramesPerLine.</summary>
        static void Settle()
        {
            int loads = 0, quiet = 0;
            Action<Scene, LoadSceneMode> onLoaded = (scene, mode) => loads++;
            SceneManager.sceneLoaded += onLoaded;
            try
            {
                EngineLoop.Step(FramesPerLine);
                for (int i = FramesPerLine; i < MaxFramesPerLine && quiet < 60; i++)
                {
                    int before = loads;
                    EngineLoop.Step();
                    quiet = Busy() || loads != before ? 0 : quiet + 1;
                }
            }
            finally { SceneManager.sceneLoaded -= onLoaded; }
        }

        /// <summary>A fade or a level load is going on: what the user typed has not had its full effect yet.</summary>
        static bool Busy() => Prinelix.Singleton<Fader>.Instance != null && Prinelix.Singleton<Fader>.Instance.IsFading || LevelLoader.IsLoading() || Loading() || Connecting() || Awaiting();

        /// <summary>A script awaits the network (the menus' online check): the frames wait for it in real time.</summary>
        static bool Awaiting() { if (EngineLoop.Awaiting) System.Threading.Thread.Sleep(2); return EngineLoop.Awaiting; }

        /// <summary>A single player game that was started waits for its local session (after an earlier game, the game
        /// first shuts the old one down and waits 3 s).</summary>
        static bool Connecting() => !Prinelix.Game.Mode.IsMultiplayer() && (Prinelix.Game.State == Prinelix.GameState.NewGame
            || Prinelix.Game.State.IsGame()) && !Photon.Bolt.BoltNetwork.IsRunning;

        /// <summary>The level loader's sequence runs on (a new game's load goes on past IsLoading, to its day banner and fade in).</summary>
        static bool Loading() => ((MEC.CoroutineHandle)LoadSequence.GetValue(LevelLoader.Instance)).IsRunning;
        static readonly System.Reflection.FieldInfo LoadSequence = typeof(LevelLoader).GetField("_loadingSequence", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);

        string Click(string name)
        {
            var button = Object.FindObjectsOfType<Button>()
                .Where(b => Shown(b) && (b.gameObject.name == name || b.transform.parent != null && b.transform.parent.name == name || Label(b) == name))
                .FirstOrDefault();
            if (button == null)
                return "no active button named " + name + "; active: " + string.Join(", ", Object.FindObjectsOfType<Button>()
                    .Where(Shown).Select(b => b.gameObject.name.EndsWith("(Clone)") && Label(b) != "" ? Label(b) : b.gameObject.name).Distinct().OrderBy(n => n));
            if (!button.IsInteractable()) return name + " is not interactable now";
            // As the engine does with a fault in an event handler: it is logged and the program goes on.
            try { button.onClick.Invoke(); }
            catch (Exception e) { Debug.LogException(e); return "clicked " + name + ": " + e.GetType().Name + ": " + e.Message; }
            return "clicked " + name;
        }

        /// <summary>The text on a button (a dialogue's buttons are copies of one prefab, told apart by their labels).</summary>
        static string Label(Button b) =>
            b.GetComponentsInChildren<TMPro.TMP_Text>(true).Select(t => t.text).Concat(b.GetComponentsInChildren<Text>(true).Select(t => t.text))
                .FirstOrDefault(t => !string.IsNullOrEmpty(t)) ?? "";

        /// <summary>A button the user sees: active, and drawn by its canvas (a hidden menu disables its canvas).</summary>
        static bool Shown(Button b) => b.isActiveAndEnabled && b.GetComponentsInParent<Canvas>(true).All(c => c.enabled);

        static string Key(string name)
        {
            if (!Enum.TryParse(name, true, out KeyCode key)) return "no key named " + name;
            // Held as a finger holds a key: long enough for a short press (Rewired's 0.25 s), down once and up once.
            Input.Hold(key);
            EngineLoop.Step(KeyFrames);
            Input.Release(key);
            return "pressed " + key;
        }

        string Console(string line)
        {
            if (DeveloperConsole.Instance == null) return "the developer console is not loaded";
            _answers.Clear();
            try { DeveloperConsole.Instance.Execute(line); }
            catch (Exception e) { Debug.LogException(e); _answers.Add(e.GetType().Name + ": " + e.Message); }
            return Plain(string.Join("\n", _answers));
        }

        /// <summary>The console's rich text tags (color, b, i, size), as a terminal shows them: left out.</summary>
        public static string Plain(string text) => Regex.Replace(text ?? "", @"</?(color|b|i|u|size)(=[^<>]*)?>", "").TrimEnd();
    }

    public static class Program
    {
        public static int Main(string[] args)
        {
            // The game's own log is quiet unless GAME_LOG=1: the user sees the answers and the scene changes.
            Debug.writeToConsole = Environment.GetEnvironmentVariable("GAME_LOG") == "1";
            var host = new GameHost();
            host.Start();
            System.Console.WriteLine("Scene: " + SceneManager.GetActiveScene().name + ". Type click NAME, key NAME, a console command, or quit.");
            string line;
            while (!host.Quit && (line = System.Console.ReadLine()) != null)
            {
                string answer = host.Run(line);
                if (answer.Length > 0) System.Console.WriteLine(answer);
            }
            if (host.Quit) System.Console.WriteLine("bye");
            else Application.Quit();
            return 0;
        }
    }
}
