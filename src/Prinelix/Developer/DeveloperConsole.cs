/*
 * Runs one persistent developer console. It registers named text commands, splits a typed line
 * into a command name and a parameter string, runs the matching callback, and raises the Log event
 * with the echoed input plus the callback's reply. It also listens to Unity's log stream and
 * stores each message, with a colored type prefix, in a list that can be cleared or written to a
 * desktop file. Awake must run before any command or captured log exists. The first instance
 * claims Instance, and any later one destroys its own object. Autocomplete and help text read the
 * same name-sorted command table and skip hidden entries.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Prinelix.Utilities;
using Prinelix.Utilities.UGUI;
using UnityEngine;

namespace Prinelix.Developer
{
    public class DeveloperConsole : MonoBehaviour
    {
        /// <summary>
        /// Set by the first Awake to run and cleared in OnDestroy only by that same instance.
        /// </summary>
        public static DeveloperConsole Instance { get; private set; }

        /// <summary>
        /// Returns whichever dictionary _commands holds at the moment of the call. Every AddCommand
        /// replaces it with a freshly sorted copy, so a reference a caller keeps will not see
        /// commands added later.
        /// </summary>
        public IDictionary<string, ConsoleCommand> Commands => _commands;
        public List<ConsoleLog> CachedLogs => _cachedLogs;

        /// <summary>
        /// Callback receives everything after the command name, trimmed, and its returned string
        /// becomes the console reply. Hidden keeps an entry out of help and suggestions, but
        /// Execute still runs it when the full name is typed.
        /// </summary>
        public class ConsoleCommand
        {
            public string Parameters;
            public string Description;
            public string Help;
            public bool Hidden;
            public Func<string, string> Callback;
            public ConsoleCommand(string description, Func<string, string> callback,
                string parameters = null, string help = null, bool hidden = false)
            {
                Description = description;
                Parameters = parameters;
                Help = help;
                Hidden = hidden;
                Callback = callback;
            }
        }

        public class ConsoleLog
        {
            public string Message;
            public string Trace;
        }

        public delegate void LoggingEventHandler(ConsoleLog log);
        /// <summary>
        /// Raised only through Print, that is, for Execute output. Unity log messages go into
        /// CachedLogs without raising this event.
        /// </summary>
        public event LoggingEventHandler Log;
        protected virtual void OnLog(ConsoleLog log)
        {
            Log?.Invoke(log);
        }

        /// <summary>
        /// Fixed prefixes, colored once with hex RGB strings and reused for every captured log or
        /// command error.
        /// </summary>
        static readonly string INVALID_COMMAND_STRING = UGUITools.FormatColor("Invalid Command! ", "FF0000");
        static readonly string COMMAND_NOT_FOUND_STRING = UGUITools.FormatColor("Unrecognized command: ", "FF0000");
        static readonly string LOG_STRING = UGUITools.FormatColor("Log: ", "DCDCDC"); //dgrey
        static readonly string WARNING_STRING = UGUITools.FormatColor("Warning: ", "CCAA00"); //yellow
        static readonly string ERROR_STRING = UGUITools.FormatColor("Error: ", "FF6000"); //orange
        static readonly string EXCEPTION_STRING = UGUITools.FormatColor("Exception: ", "FF0000"); //red
        static readonly string ASSERT_STRING = UGUITools.FormatColor("Assert: ", "0000FF"); //blue

        /// <summary>
        /// When false, captured logs store an empty trace instead of Unity's stack trace.
        /// </summary>
        [SerializeField] bool _outputStackTrace = true;
        Dictionary<string, ConsoleCommand> _commands = new Dictionary<string, ConsoleCommand>();
        List<ConsoleLog> _cachedLogs = new List<ConsoleLog>();

        /// <summary>
        /// A duplicate is destroyed and returns before subscribing or registering commands, so only
        /// the surviving console collects logs and holds the command table.
        /// </summary>
        void Awake()
        {
            if (Instance != null)
            {
                PrinelixTeam.Destroy(gameObject);
                return;
            }
            Instance = this;
            DontDestroyOnLoad(gameObject);

            Application.logMessageReceived += Application_LogMessageReceived;

            //Initialize Commands
            AddCommand("help", "show help on how to use the console",
                DeveloperConsoleCommands.Help, "[bool [i]description[/i]]");
            // Commands registered with an empty description still appear in help and suggestions,
            // with nothing after their name.
            AddCommand("system", "",
                DeveloperConsoleCommands.System);
            AddCommand("options", "",
                DeveloperConsoleCommands.DebugOptions, "list");
            AddCommand("fps", "show frames per second counter",
                DeveloperConsoleCommands.FPS, "[bool [i]state[/i]]");
            AddCommand("dev.log.dump", "",
                DeveloperConsoleCommands.DumpLog, "");
            AddCommand("dev.log.view", "",
                DeveloperConsoleCommands.ViewLog, "[bool [i]stack trace[/i]]");
            AddCommand("dev.log.clear", "",
                DeveloperConsoleCommands.ClearLog, "");
            // Hidden commands such as this one are left out of help and autocomplete but can still
            // be executed by exact name.
            AddCommand("dev.god", "",
                DeveloperConsoleCommands.ToggleGodMode, "", hidden: true);
            AddCommand("dev.invincible", "",
                DeveloperConsoleCommands.ToggleInvincibility, "", hidden: true);
            AddCommand("dev.save", "",
                DeveloperConsoleCommands.Save, "");
            AddCommand("dev.die", "",
                DeveloperConsoleCommands.Die, parameters: "[bool [i]enabled[/i]]");
            AddCommand("dev.time", "",
                DeveloperConsoleCommands.ChangeTime, "[number [i]time[/i]]",
                hidden: true);
            AddCommand("dev.timescale", "",
                DeveloperConsoleCommands.TimeScale, "[number [i]scale[/i]]",
                hidden: true);
            AddCommand("dev.console",
                "",
                DeveloperConsoleCommands.TestConsole,
                "[bool [i]enabled[/i]]",
                hidden: true);
            AddCommand("dev.debugaudio",
                "",
                DeveloperConsoleCommands.DebugAudio,
                "",
                hidden:true);
            AddCommand("dev.components.camera.reflections",
                "",
                DeveloperConsoleCommands.GlobalReflections,
                "[bool [i]enabled[/i]]");
            AddCommand("dev.capturemode",
                "",
                DeveloperConsoleCommands.CaptureMode,
                "[bool [i]enabled[/i]]");
        }

        void OnDestroy()
        {
            // Removing a handler that was never added does nothing, so a duplicate destroyed in
            // Awake can run this safely, and the Instance check stops it from clearing the
            // surviving console.
            Application.logMessageReceived -= Application_LogMessageReceived;
            if (Instance == this)
                Instance = null;
        }

        void Application_LogMessageReceived(string message, string trace, LogType type)
        {
            var messageBuilder = new StringBuilder();
            // Any log type outside these five cases gets no prefix, only the raw message.
            switch (type)
            {
                case LogType.Assert:
                    messageBuilder.Append(ASSERT_STRING);
                    break;

                case LogType.Error:
                    messageBuilder.Append(ERROR_STRING);
                    break;

                case LogType.Exception:
                    messageBuilder.Append(EXCEPTION_STRING);
                    break;

                case LogType.Log:
                    messageBuilder.Append(LOG_STRING);
                    break;

                case LogType.Warning:
                    messageBuilder.Append(WARNING_STRING);
                    break;
            }
            messageBuilder.Append(message);
            var log = new ConsoleLog();
            log.Message = messageBuilder.ToString();
            // The stack trace is kept separate from the message and colored grey, so viewers and
            // LogToFile can print it on its own line.
            log.Trace = _outputStackTrace ? trace.FormatColor("606060") : string.Empty;
            // The list grows with every Unity log until ClearLogs empties it.
            _cachedLogs.Add(log);
        }

        /// <summary>
        /// Write console text to log file.
        /// </summary>
        public string LogToFile()
        {
            string directory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            string log = directory + "/Log.txt";

            // Picks the first free name: Log.txt, then Log(0).txt, Log(1).txt and so on. With
            // Log.txt and Log(0).txt present, the loop ends on Log(1).txt.
            int i = 0;
            while (File.Exists(log))
            {
                log = $"{directory}/Log({i}).txt";
                i++;
            }

            try
            {
                // Append mode is requested, but the loop above only leaves a path that did not
                // exist, so the file starts empty.
                using (StreamWriter w = new StreamWriter(log, true))
                {
                    w.Write("Stranded Deep Log File: \n\n");
                    // Writes the reply of the system command's callback, called with null as its
                    // parameter string, as a header before the captured logs.
                    w.Write(DeveloperConsoleCommands.System(null));
                    w.Write("\n\n");

                    foreach (ConsoleLog log2 in _cachedLogs)
                    {
                        w.Write($"{log2.Message}\n{log2.Trace}\n");
                    }
                }
            }
            catch (Exception e)
            {
                Debug.LogError("DeveloperConsole::LogToFile:: Error writing log to file. \n" + e.ToString());
                // Callers get null when writing fails and the full file path on success.
                return null;
            }

            return log;
        }

        public void ClearLogs()
        {
            _cachedLogs.Clear();
        }

        /// <summary>
        /// Add a new command to the developer console
        /// </summary>
        public void AddConsoleCommand(string command,
            string description, Func<string, string> callback, string parameters = null)
        {
            // The public entry point drops a null callback and always registers the command as
            // visible.
            if (callback is null) return;
            AddCommand(command, description, callback, parameters);
        }

        void AddCommand(string command, string description, Func<string, string> callback,
            string parameters = null, bool hidden = false)
        {
            if (string.IsNullOrEmpty(command))
            {
                Debug.LogError("DeveloperConsole::AddCommand(): Could not add command \"" + command + "\" because it is null or empty.");
                return;
            }

            // A name that is already registered is ignored silently, so the first registration
            // wins.
            if (_commands.ContainsKey(command))
                return;

            // Help is always stored empty here, whatever the command.
            _commands.Add(command, new ConsoleCommand(description, callback, parameters, "", hidden));
            SortCommands();
        }
       

        /// <summary>
        /// Rebuilds the whole dictionary by inserting entries in key order, and does so on every
        /// add, so registration cost grows with the table size.
        /// </summary>
        void SortCommands()
        {
            //Hashtables aren't sorted, so we sort it using a LINQ
            if (_commands != null)
                _commands = _commands.OrderBy(command => command.Key).ToDictionary(command => command.Key, command => command.Value);
        }

        /// <summary>
        /// Performs a developer console command
        /// </summary>
        public void Execute(string command)
        {
            var log = new ConsoleLog();
            var strB = new StringBuilder();
            // Every reply starts with the typed line echoed in blue after "> ", so the message
            // passed to Print is never empty.
            strB.AppendFormat("> {0}\n", command.FormatColor("2B99E7"));

            if (string.IsNullOrEmpty(command))
            {
                strB.Append(INVALID_COMMAND_STRING);
                log.Message = strB.ToString();
                Print(log);
                return;
            }

            //Split the command to get the main command and parameters
            var split = command.Split(' ');
            // Lookup uses the dictionary's default ordinal string comparison, so it is
            // case-sensitive, whereas GetSuggestions matches prefixes without regard to case.
            var commandId = split[0];
            if (!_commands.ContainsKey(commandId))
            {
                strB.Append(COMMAND_NOT_FOUND_STRING);
                strB.Append(commandId);
                log.Message = strB.ToString();
                Print(log);
                return;
            }

            var parameters = string.Empty;
            // Everything after the first token is trimmed and passed as the parameters. For
            // "dev.time   12 ", commandId is "dev.time" and parameters is "12". For a bare "fps",
            // parameters stays empty.
            if (command.Length > commandId.Length)
                parameters = command.Substring(commandId.Length).Trim();

            // If the callback returns null, StringBuilder.Append adds nothing and only the echo is
            // printed.
            strB.Append(_commands[commandId].Callback.Invoke(parameters));
            log.Message = strB.ToString();
            Print(log);
        }
        
        void Print(ConsoleLog log)
        {
            // Messages that are null or empty never reach Log subscribers.
            if (string.IsNullOrEmpty(log.Message))
                return;
            OnLog(log);
        }

        /// <summary>
        /// Return a list of potential commands to use with autocomplete
        /// </summary>
        public List<string> GetSuggestions(string input)
        {
            //Search the command list for matches
            var cmds = _commands.Keys.Where(command => command.StartsWith(input, true, CultureInfo.InvariantCulture) && !Commands[command].Hidden)
                                     .OrderBy(command => command.Length)
                                     .Select(command => command + " \t" + Commands[command].Description.FormatColor("CCCCCC"))
                                     .Select(command => command.Substring(0, input.Length).FormatColor("660090") + command.Substring(input.Length));

            // Keeps visible commands whose names start with the input, ignoring case, orders them
            // shortest first with ties kept in key order, and appends a tab and the grey
            // description. It then recolors the first input.Length characters purple. For "dev.l",
            // it returns dev.log.dump and dev.log.view before dev.log.clear.
            return cmds.ToList();
        }

        /// <summary>
        /// Return a plain text list of commands
        /// </summary>
        public string GetHelpList(bool includeDescription)
        {
            var strB = new StringBuilder();
            // Produces one line per visible command in table order: name, parameters and
            // description, each colored. A null parameter or description string becomes empty
            // text.
            foreach (var command in Commands.Keys.Where(command => !Commands[command].Hidden))
            {
                strB.Append(command.FormatColor("2B99E7"));
                strB.Append(" ");
                strB.Append(Commands[command].Parameters == null ? string.Empty : Commands[command].Parameters.FormatColor("33EE33"));
                strB.Append(" ");
                strB.Append(Commands[command].Description == null ? string.Empty : Commands[command].Description.FormatColor("DCDCDC"));
                strB.Append("\n");
            }
            return strB.ToString();
        }
    } // class
} // namespace
