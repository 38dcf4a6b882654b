// Test helper: each test starts from an empty engine, with its own data folder.
using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    public abstract class GameTest : IDisposable
    {
        protected readonly string DataPath;
        readonly Application.LogCallback _log;

        static GameTest()
        {
            // The game's own connectivity check (NetworkConnectivity) asks a web address: in tests it goes to a closed
            // port on this machine, so it answers "offline" and nothing leaves the machine; a listener on this machine
            // (GAME_CONNECTIVITY_URL pointed at 127.0.0.1) is asked directly.
            Environment.SetEnvironmentVariable("HTTPS_PROXY", "http://127.0.0.1:9");
            Environment.SetEnvironmentVariable("HTTP_PROXY", "http://127.0.0.1:9");
            Environment.SetEnvironmentVariable("NO_PROXY", "127.0.0.1");
        }

        /// <summary>The game reads its user content provider once a process, when the boot scene's one has woken
        /// (GUserContentProvider): this process reads it once, and each test starts with it.</summary>
        static readonly Prinelix.AccountServices.IUserContentProvider UserContent = ReadUserContentProvider();
        static readonly int TimeScale = Prinelix.GameTime.TIME_SCALE;
        static readonly FieldInfo UserContentField = typeof(Prinelix.AccountServices.GUserContentProvider).GetField("m_provider", BindingFlags.Static | BindingFlags.NonPublic);

        static Prinelix.AccountServices.IUserContentProvider ReadUserContentProvider()
        {
            EngineLoop.Reset();
            new GameObject("UserContent").AddComponent<Prinelix.AccountServices.ModFolderContentProvider>();
            var provider = Prinelix.AccountServices.GUserContentProvider.Get();
            EngineLoop.Reset();
            return provider;
        }

        protected GameTest()
        {
            DataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("GAME_DATA_PATH", DataPath);
            Environment.SetEnvironmentVariable("GAME_LOG", "0");
            Debug.writeToConsole = false;
            EngineLoop.Reset();
            UserContentField.SetValue(null, UserContent);
            // As in a fresh process, no world seed is set (the calendar's first day comes from it), game time runs at its own
            // pace, the input options are the defaults (a test may switch the radial menus to toggle) and the engine's random
            // numbers (an animal's wander) start from their first.
            StrandedWorld.LOCAL_WORLD_SEED = 0;
            UnityEngine.Random.InitState(0);
            Prinelix.GameTime.TIME_SCALE = TimeScale;
            Options.InputSettings = new Prinelix.InputSettings();
        }

        /// <summary>Also writes the game's errors and exceptions to the test's output.</summary>
        protected GameTest(Xunit.Abstractions.ITestOutputHelper output) : this()
        {
            _log = (c, st, t) => { if (t == LogType.Exception || t == LogType.Error) output.WriteLine(c + " @ " + st.Split('\n')[0]); };
            Application.logMessageReceived += _log;
        }

        /// <summary>Sets a field as the scene file would (private ones too, declared on the type or a base).</summary>
        protected static void Set(object target, string field, object value)
        {
            for (Type t = target.GetType(); t != null; t = t.BaseType)
                if (t.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly) is FieldInfo f) { f.SetValue(target, value); return; }
            throw new MissingFieldException(field);
        }

        public virtual void Dispose()
        {
            Application.logMessageReceived -= _log;
            EngineLoop.Reset();
            try { Directory.Delete(DataPath, true); } catch (IOException) { }
        }
    }
}
