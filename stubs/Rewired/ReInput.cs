// Stand-in for Rewired: ReInput, the entry point (players, controllers, mapping) over the engine stand-in's Input.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Rewired
{
    /// <summary>
    /// Two players (ids 0 and 1) and the system player; the keyboard and the mouse are assigned
    /// to player 0 with the default maps of DefaultMaps; no joystick is connected. Input event
    /// delegates are called from the frame loop (EngineLoop.Update).
    /// </summary>
    public static class ReInput
    {
        internal const int SystemPlayerId = 9999999;
        private const int PlayerCount = 2;

        private sealed class State
        {
            public readonly List<Player> Players = new List<Player>();
            public readonly List<Player> AllPlayers = new List<Player>();
            public readonly Keyboard Keyboard = new Keyboard();
            public readonly Mouse Mouse = new Mouse();
            public readonly List<Joystick> Joysticks = new List<Joystick>();
            public readonly Dictionary<int, InputAction> Actions = new Dictionary<int, InputAction>();
            public readonly List<InputAction> ActionList = new List<InputAction>();
            public readonly List<InputCategory> ActionCategories = new List<InputCategory>();
            public readonly List<InputMapCategory> MapCategories = new List<InputMapCategory>();
            public int LastPollFrame = -1;
        }

        private static State _state;

        /// <summary>
        /// Always true in this stub; in Rewired, isReady stays false until Rewired has initialised.
        /// </summary>
        public static bool isReady => true;

        public static PlayerHelper players { get; } = new PlayerHelper();
        public static ControllerHelper controllers { get; } = new ControllerHelper();
        public static MappingHelper mapping { get; } = new MappingHelper();

        /// <summary>
        /// No joystick ever connects in this stub, so neither event is raised; Rewired raises them
        /// when a controller is connected or disconnected.
        /// </summary>
        public static event Action<ControllerStatusChangedEventArgs> ControllerConnectedEvent;
        public static event Action<ControllerStatusChangedEventArgs> ControllerDisconnectedEvent;

        /// <summary>The state, built on first use and built again after EngineLoop.Reset.</summary>
        private static State Current
        {
            get
            {
                if (_state == null)
                {
                    _state = Build();
                    Hook();
                }
                return _state;
            }
        }

        private static void OnReset()
        {
            _state = null;
            InputMapper.ResetDefault();
        }

        private static State Build()
        {
            State state = new State();
            foreach (DefaultMaps.Category category in DefaultMaps.ActionCategories)
                state.ActionCategories.Add(new InputCategory { id = category.Id, name = category.Name, descriptiveName = category.Name, userAssignable = category.UserAssignable });
            foreach (DefaultMaps.Category category in DefaultMaps.MapCategories)
                state.MapCategories.Add(new InputMapCategory { id = category.Id, name = category.Name, descriptiveName = category.Name, userAssignable = category.UserAssignable });
            foreach (DefaultMaps.Action a in DefaultMaps.Actions)
            {
                InputCategory category = state.ActionCategories.First(c => c.name == a.Category);
                InputAction action = new InputAction
                {
                    id = a.Id,
                    name = a.Name,
                    descriptiveName = a.DescriptiveName,
                    type = a.Type,
                    categoryId = category.id,
                    userAssignable = category.userAssignable,
                };
                state.Actions.Add(action.id, action);
                state.ActionList.Add(action);
            }

            for (int i = 0; i < PlayerCount; i++)
            {
                Player player = new Player(i, "Player" + i);
                state.Players.Add(player);
                state.AllPlayers.Add(player);
            }
            state.AllPlayers.Add(new Player(SystemPlayerId, "System"));

            // Player 0 gets the keyboard and the mouse, with their default maps.
            state.Players[0].controllers.AddController(state.Keyboard, false);
            state.Players[0].controllers.AddController(state.Mouse, false);
            return state;
        }

        /// <summary>Hooks the per-frame work into the frame loop (again, if EngineLoop.Reset dropped it).</summary>
        internal static void Hook()
        {
            EngineLoop.Resetting -= OnReset;
            EngineLoop.Resetting += OnReset;
            EngineLoop.Update -= OnUpdate;
            EngineLoop.Update += OnUpdate;
        }

        private static void OnUpdate()
        {
            State state = Current;
            Poll();
            foreach (Player player in state.AllPlayers.ToArray())
                player.RaiseEvents(UpdateLoopType.Update);
            InputMapper.Default.Update();
        }

        /// <summary>Once a frame: the players count how long buttons are held.</summary>
        internal static void Poll()
        {
            State state = Current;
            if (state.LastPollFrame == Time.frameCount)
                return;
            state.LastPollFrame = Time.frameCount;
            foreach (Player player in state.AllPlayers)
                player.Poll(Time.unscaledDeltaTime);
        }

        public sealed class PlayerHelper
        {
            internal PlayerHelper() { }

            /// <summary>The players, without the system player.</summary>
            public IList<Player> Players => Current.Players;

            /// <summary>The players and the system player.</summary>
            public IList<Player> AllPlayers => Current.AllPlayers;

            public int playerCount => Current.Players.Count;

            public Player GetPlayer(int playerId)
            {
                return Current.AllPlayers.FirstOrDefault(p => p.id == playerId);
            }
        }

        public sealed class ControllerHelper
        {
            internal ControllerHelper() { }

            public Keyboard Keyboard => Current.Keyboard;
            public Mouse Mouse => Current.Mouse;
            public IList<Joystick> Joysticks => Current.Joysticks;

            public Joystick[] GetJoysticks() => Current.Joysticks.ToArray();

            public Joystick GetJoystick(int joystickId) => Current.Joysticks.FirstOrDefault(j => j.id == joystickId);

            public Controller GetController(ControllerType controllerType, int controllerId)
            {
                switch (controllerType)
                {
                    case ControllerType.Keyboard: return Keyboard;
                    case ControllerType.Mouse: return Mouse;
                    case ControllerType.Joystick: return GetJoystick(controllerId);
                    default: return null;
                }
            }

            public int GetControllerCount(ControllerType controllerType)
            {
                switch (controllerType)
                {
                    case ControllerType.Keyboard:
                    case ControllerType.Mouse:
                        return 1;
                    case ControllerType.Joystick:
                        return Current.Joysticks.Count;
                    default:
                        return 0;
                }
            }

            public void RemoveControllerFromAllPlayers(Controller controller, bool includeSystemPlayer)
            {
                foreach (Player player in Current.AllPlayers)
                {
                    if (player.id == SystemPlayerId && !includeSystemPlayer)
                        continue;
                    player.controllers.RemoveController(controller);
                }
            }
        }

        public sealed class MappingHelper
        {
            internal MappingHelper() { }

            public IEnumerable<InputMapCategory> MapCategories => Current.MapCategories;

            public IEnumerable<InputMapCategory> UserAssignableMapCategories => Current.MapCategories.Where(c => c.userAssignable).ToList();

            public InputAction GetAction(int actionId)
            {
                Current.Actions.TryGetValue(actionId, out InputAction action);
                return action;
            }

            public InputCategory GetActionCategory(string name)
            {
                return Current.ActionCategories.FirstOrDefault(c => c.name == name);
            }

            /// <summary>
            /// This stub ignores sortByDeclarationOrder and always returns the actions in the order
            /// DefaultMaps lists them.
            /// </summary>
            public IEnumerable<InputAction> UserAssignableActionsInCategory(int categoryId, bool sortByDeclarationOrder)
            {
                return Current.ActionList.Where(a => a.categoryId == categoryId && a.userAssignable).ToList();
            }
        }
    }
}
