// The start: boots the game on the engine stand-in and takes the user's lines (click, key, look, type, drag, screen, quit, console commands).
using System;
using System.Collections.Generic;
using System.Globalization;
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
    /// frame loop. A line is `click NAME` (clicks the shown UI button of that GameObject, or with that label, or selects the
    /// shown input field of that name; an unknown name answers the buttons shown), `key NAME... [SECONDS]` (holds that key,
    /// KeySeconds unless told; several in turn, NAME+NAME together), `look DX DY` (moves the mouse for a frame), `type TEXT`
    /// (types into the shown input field and ends the edit), `drag FROM TO` (drags a shown object onto another), `screen` (answers what the shown canvases hold), `quit`, or a
    /// developer console command whose answer is returned. After a line other than screen the frames run on until its fades,
    /// loads and awaits are done.
    /// </summary>
    public class GameHost
    {
        /// <summary>Frames run after each line, so what it started can go on (2 s of game time).</summary>
        public const int FramesPerLine = 120;
        /// <summary>At most 30 s of game time after a line.</summary>
        public const int MaxFramesPerLine = 1800;
        /// <summary>How long a key is held unless told (18 frames).</summary>
        public const float KeySeconds = 0.3f;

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
            if (line == "quit") { Application.Quit(); return ""; }
            if (line == "screen") return Screen();
            var loaded = new List<string>();
            Action<Scene, LoadSceneMode> onLoaded = (scene, mode) => loaded.Add("Scene: " + scene.name);
            SceneManager.sceneLoaded += onLoaded;
            string answer;
            // Commands joined by `;` go one after another with no frames run between them (a look, then a held key at once).
            try { answer = string.Join("\n", line.Split(';').Select(command => Do(command.Trim())).Where(a => a.Length > 0)); Settle(); }
            finally { SceneManager.sceneLoaded -= onLoaded; }
            return string.Join("\n", new[] { answer }.Concat(loaded).Where(a => a.Length > 0));
        }

        /// <summary>Does one command: a click, a key, a look, typing, a drag, or a line for the developer console.</summary>
        string Do(string line)
        {
            if (line.Length == 0) return "";
            if (line.StartsWith("click ")) return Click(line.Substring(6).Trim());
            if (line.StartsWith("key ")) return Key(line.Substring(4).Split(' ', StringSplitOptions.RemoveEmptyEntries));
            if (line.StartsWith("look ")) return Look(line.Substring(5).Split(' ', StringSplitOptions.RemoveEmptyEntries));
            if (line.StartsWith("type ")) return Type(line.Substring(5));
            if (line.StartsWith("drag ")) return Drag(line.Substring(5).Split(' ', StringSplitOptions.RemoveEmptyEntries));
            return Console(line);
        }

        /// <summary>Runs FramesPerLine frames, then on while a fade, a level load or an await goes on and until no scene has loaded for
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
                    // While a script awaits something outside the game (a web request), the frames run at their real pace.
                    if (EngineLoop.Awaiting) System.Threading.Thread.Sleep((int)(Time.FrameStep * 1000));
                    EngineLoop.Step();
                    quiet = Busy() || loads != before ? 0 : quiet + 1;
                }
            }
            finally { SceneManager.sceneLoaded -= onLoaded; }
        }

        /// <summary>A fade, a level load or a script's await is going on: what the user typed has not had its full effect yet.</summary>
        static bool Busy() => Prinelix.Singleton<Fader>.Instance != null && Prinelix.Singleton<Fader>.Instance.IsFading || LevelLoader.IsLoading() || Loading() || Connecting()
            || EngineLoop.Awaiting;

        /// <summary>A single player game that was started waits for its local session (after an earlier game, the game
        /// first shuts the old one down and waits 3 s).</summary>
        static bool Connecting() => !Prinelix.Game.Mode.IsMultiplayer() && (Prinelix.Game.State == Prinelix.GameState.NewGame
            || Prinelix.Game.State.IsGame()) && !Photon.Bolt.BoltNetwork.IsRunning;

        /// <summary>The level loader's sequence runs on (a new game's load goes on past IsLoading, to its day banner and fade in).</summary>
        static bool Loading() => ((MEC.CoroutineHandle)LoadSequence.GetValue(LevelLoader.Instance)).IsRunning;
        static readonly System.Reflection.FieldInfo LoadSequence = typeof(LevelLoader).GetField("_loadingSequence", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);

        string Click(string name)
        {
            // Of buttons of one name (a panel's over its menu's), the one drawn on top: made last; of a list's side by side (a
            // locked recipe's beside one that can be made), the last that takes a click.
            var buttons = Object.FindObjectsOfType<Button>()
                .Where(b => Shown(b) && (b.gameObject.name == name || b.transform.parent != null && b.transform.parent.name == name || Label(b) == name)).ToList();
            var button = buttons.LastOrDefault(b => b.IsInteractable()) ?? buttons.LastOrDefault();
            if (button == null)
            {
                // A click on an input field selects it for typing.
                var field = Object.FindObjectsOfType<InputField>().LastOrDefault(f => Shown(f) && f.gameObject.name == name);
                if (field != null) { field.Select(); return "selected " + name; }
                return "no active button named " + name + "; active: " + string.Join(", ", Object.FindObjectsOfType<Button>()
                    .Where(Shown).Select(b => b.gameObject.name.EndsWith("(Clone)") && Label(b) != "" ? Label(b) : b.gameObject.name).Distinct().OrderBy(n => n));
            }
            if (!button.IsInteractable()) return name + " is not interactable now";
            // As the engine does with a fault in an event handler: it is logged and the program goes on.
            try { button.onClick.Invoke(); }
            catch (Exception e) { Debug.LogException(e); return "clicked " + name + ": " + e.GetType().Name + ": " + e.Message; }
            return "clicked " + name;
        }

        /// <summary>The text on a button (a dialogue's buttons are copies of one prefab, told apart by their labels).</summary>
        static string Label(Component b) => b.GetComponentsInChildren<Graphic>(true).Select(TextOf).FirstOrDefault(t => !string.IsNullOrEmpty(t)) ?? "";

        /// <summary>The text a UI element shows (a label's, an input field's), else null.</summary>
        static string TextOf(Component c) => c is TMPro.TMP_Text t ? t.text : c is Text x ? x.text : c is InputField f ? f.text : null;

        /// <summary>A UI element the user sees: active, and drawn by its canvas (a hidden menu disables its canvas).</summary>
        static bool Shown(Behaviour b) => b.isActiveAndEnabled && b.GetComponentsInParent<Canvas>(true).All(c => c.enabled);

        /// <summary>Drags the shown object FROM onto the shown object TO as the engine's event system does with the pointer: begin-drag
        /// and drag on FROM, drop on TO, end-drag on FROM. Names as for click (names of several words are told apart by what is shown);
        /// a world map slot is named by the map it holds, as its tooltip shows.</summary>
        static string Drag(string[] words)
        {
            for (int i = 1; i < words.Length; i++)
            {
                GameObject from = Pointed<UnityEngine.EventSystems.IBeginDragHandler>(string.Join(" ", words.Take(i)));
                GameObject to = Pointed<UnityEngine.EventSystems.IDropHandler>(string.Join(" ", words.Skip(i)));
                if (from == null || to == null) continue;
                var pointer = new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current);
                try
                {
                    UnityEngine.EventSystems.ExecuteEvents.Execute(from, pointer, UnityEngine.EventSystems.ExecuteEvents.beginDragHandler);
                    UnityEngine.EventSystems.ExecuteEvents.Execute(from, pointer, UnityEngine.EventSystems.ExecuteEvents.dragHandler);
                    UnityEngine.EventSystems.ExecuteEvents.Execute(to, pointer, UnityEngine.EventSystems.ExecuteEvents.dropHandler);
                    UnityEngine.EventSystems.ExecuteEvents.Execute(from, pointer, UnityEngine.EventSystems.ExecuteEvents.endDragHandler);
                }
                catch (Exception e) { Debug.LogException(e); return "dragged: " + e.GetType().Name + ": " + e.Message; }
                return "dragged " + string.Join(" ", words.Take(i)) + " onto " + string.Join(" ", words.Skip(i));
            }
            return "drag takes the names of a shown object that drags and one that takes a drop; shown: " + string.Join(", ",
                Object.FindObjectsOfType<Behaviour>().Where(b => Shown(b) && (b is UnityEngine.EventSystems.IBeginDragHandler || b is UnityEngine.EventSystems.IDropHandler))
                .Select(b => Names(b).Last(n => n != "")).Distinct());
        }

        /// <summary>The shown object with a handler of that kind, named as for click (the one drawn on top).</summary>
        static GameObject Pointed<T>(string name) =>
            Object.FindObjectsOfType<Behaviour>().LastOrDefault(b => b is T && Shown(b) && Names(b).Contains(name))?.gameObject;

        static string[] Names(Behaviour b) => new[] { b.gameObject.name, b.transform.parent?.name ?? "", Label(b),
            b is Prinelix.UI.MapEditor.UWorldMapSlot slot && slot.Map != null ? slot.Map.EditorData.Name : "" };

        /// <summary>Holds the key (a KeyCode name; Mouse0, Mouse1 the mouse buttons) KeySeconds or the seconds given, then lets it go;
        /// several keys named are pressed one after another, each as long (quick presses, which lighting a fire takes), and keys
        /// joined by + are held together (Mouse1+Mouse0: aim, then cast).</summary>
        static string Key(string[] args)
        {
            float seconds = KeySeconds;
            int count = args.Length > 1 && float.TryParse(args[^1], NumberStyles.Float, CultureInfo.InvariantCulture, out seconds) ? args.Length - 1 : args.Length;
            if (count == args.Length) seconds = KeySeconds;
            var chords = args.Take(count).Select(a => a.Split('+').Select(k => Enum.TryParse(k, true, out KeyCode key) ? key : (KeyCode?)null).ToArray()).ToArray();
            if (count == 0 || chords.Any(c => c.Contains(null))) return "no key named " + string.Join(" ", args);
            int frames = Math.Max(1, (int)Math.Round(seconds / Time.FrameStep));
            foreach (KeyCode?[] chord in chords)
            {
                // Held as a finger holds a key: long enough for a short press (Rewired's 0.25 s), down once and up once; a chord's
                // keys go down a frame apart, in order, and up together.
                for (int i = 0; i < chord.Length; i++)
                {
                    Input.Hold(chord[i].Value);
                    EngineLoop.Step(i < chord.Length - 1 ? 1 : Math.Max(1, frames - i));
                }
                foreach (KeyCode? key in chord) Input.Release(key.Value);
            }
            return "pressed " + string.Join(" ", chords.Select(c => string.Join("+", c)));
        }

        /// <summary>Moves the mouse by DX, DY in the next frame (the Mouse X and Mouse Y axes that the look and menu actions read).</summary>
        static string Look(string[] args)
        {
            if (args.Length != 2 || !float.TryParse(args[0], NumberStyles.Float, CultureInfo.InvariantCulture, out float dx)
                || !float.TryParse(args[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float dy)) return "look takes two numbers: look DX DY";
            Input.MoveMouse(new Vector2(dx, dy));
            return "moved the mouse " + dx.ToString(CultureInfo.InvariantCulture) + " " + dy.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>Types the text into the shown input field (the selected one, or the only one shown) and ends the edit as Return does.</summary>
        static string Type(string text)
        {
            var shown = Object.FindObjectsOfType<InputField>().Where(Shown).ToList();
            var selected = UnityEngine.EventSystems.EventSystem.current?.currentSelectedGameObject;
            var field = shown.FirstOrDefault(f => f.gameObject == selected) ?? (shown.Count == 1 ? shown[0] : null);
            if (field == null)
                return shown.Count == 0 ? "no input field shown" : "no input field selected (click one): " + string.Join(", ", shown.Select(f => f.gameObject.name));
            field.text = text;
            try { field.onEndEdit.Invoke(field.text); }
            catch (Exception e) { Debug.LogException(e); return "typed into " + field.gameObject.name + ": " + e.GetType().Name + ": " + e.Message; }
            return "typed into " + field.gameObject.name;
        }

        /// <summary>What the shown canvases hold, one line an element with its object's name (and its parent's where names
        /// repeat): its text, or a slider's or a filled image's (the game's filled image view) value as a percentage, or
        /// `image` for the game's other image views (a crosshair, an icon).</summary>
        static string Screen()
        {
            var shown = Object.FindObjectsOfType<Behaviour>().Where(Shown).Select(b => (b.transform, value:
                b is Slider s ? Percent(s.normalizedValue) : b is Image i && b.GetComponent<UFilledImageViewAdapter>() != null ? Percent(i.fillAmount) : b is Image && b.GetComponent<UImageViewAdapter>() != null ? "image" : TextOf(b)))
                .Where(e => !string.IsNullOrWhiteSpace(e.value)).ToList();
            return string.Join("\n", shown.Select(e => (shown.Count(o => o.transform.name == e.transform.name) > 1 && e.transform.parent != null ? e.transform.parent.name + "/" : "")
                + e.transform.name + ": " + Regex.Replace(Plain(e.value), @"\s*\n\s*", " / ")));
        }

        static string Percent(float value) => Mathf.RoundToInt(value * 100f) + "%";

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
            System.Console.WriteLine("Scene: " + SceneManager.GetActiveScene().name + ". Type click NAME, key NAME [SECONDS], look DX DY, type TEXT, screen, a console command, or quit.");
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
