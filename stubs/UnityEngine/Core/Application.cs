// Stand-in for UnityEngine: Application (paths, log event, quit) and its enums.
// Quit() sends OnApplicationQuit to the scripts and sets Application.isQuitting, which the start reads to end its loop.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, PS4 = 25, XboxOne = 27, Switch = 32 }
    public enum SystemLanguage { Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown, Hungarian = 18 }
    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }
    public enum ThreadPriority { Low = 0, BelowNormal = 1, Normal = 2, High = 4 }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        public static event LogCallback logMessageReceivedThreaded;
        public static event Action quitting;
        public static event Action<bool> focusChanged;

        /// <summary>Stand-in: true once Quit() was called (the start ends its loop on it).</summary>
        public static bool isQuitting { get; private set; }
        /// <summary>Stand-in: the folder name under ~/.local/share when GAME_DATA_PATH is not set.</summary>
        public static string dataFolderName = "Game";
        static string s_PersistentDataPath;

        /// <summary>
        /// This stub takes the folder from the GAME_DATA_PATH variable, or else from dataFolderName
        /// under the home folder, and creates it; Unity instead builds the folder from companyName
        /// and productName.
        /// </summary>
        public static string persistentDataPath
        {
            get
            {
                if (s_PersistentDataPath != null) return s_PersistentDataPath;
                string p = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
                if (string.IsNullOrEmpty(p))
                    p = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", dataFolderName);
                Directory.CreateDirectory(p);
                return s_PersistentDataPath = p;
            }
        }
        public static string dataPath => Path.Combine(AppContext.BaseDirectory, "Data");
        public static string streamingAssetsPath => Path.Combine(dataPath, "StreamingAssets");
        public static string temporaryCachePath { get { string p = Path.Combine(Path.GetTempPath(), dataFolderName); Directory.CreateDirectory(p); return p; } }
        public static string version { get; set; } = "1.0";
        public static string productName { get; set; } = "Game";
        public static string companyName { get; set; } = "";
        public static string identifier => companyName + "." + productName;
        public static string unityVersion => "2019.4.0f1";
        /// <summary>
        /// These are fixed values in this stub, whatever the machine; in Unity they report the
        /// running player.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static bool isEditor => false;
        public static bool isPlaying => true;
        public static bool isMobilePlatform => false;
        public static bool isConsolePlatform => false;
        public static bool isBatchMode => true;
        public static bool isFocused => true;
        public static bool runInBackground { get; set; } = true;
        public static int targetFrameRate { get; set; } = -1;
        public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.Normal;
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.NotReachable;

        public static void Quit() => Quit(0);
        /// <summary>
        /// Here the process goes on running and exitCode is unused; in a Unity player, Quit ends
        /// the application with that exit code.
        /// </summary>
        public static void Quit(int exitCode)
        {
            if (isQuitting) return;
            isQuitting = true;
            EngineLoop.SendToAll("OnApplicationQuit");
            try { quitting?.Invoke(); } catch (Exception e) { Debug.LogException(e); }
        }
        /// <summary>
        /// This stub only logs the address, while Unity opens it.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("Application.OpenURL: " + url);

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            foreach (var cb in new[] { logMessageReceived, logMessageReceivedThreaded })
            {
                if (cb == null) continue;
                foreach (LogCallback d in cb.GetInvocationList()) { try { d(condition, stackTrace, type); } catch (Exception e) { Console.Error.WriteLine("Exception in a log callback: " + e); } }
            }
        }
        internal static void Reset()
        {
            logMessageReceived = null; logMessageReceivedThreaded = null; quitting = null; focusChanged = null;
            isQuitting = false; s_PersistentDataPath = null; targetFrameRate = -1;
        }
    }
}
