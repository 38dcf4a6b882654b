// Stand-in for Rewired: a player, its controllers and maps, its button and axis queries and its input event delegates.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rewired
{
    public class Player
    {
        private struct Subscription
        {
            public Action<InputActionEventData> Callback;
            public UpdateLoopType UpdateLoop;
            public InputActionEventType EventType;
            public int ActionId;
        }

        internal const float ShortPressTime = 0.25f;
        internal const float LongPressTime = 1f;

        private readonly List<Subscription> _subscriptions = new List<Subscription>();
        private readonly Dictionary<int, float> _heldTime = new Dictionary<int, float>();
        private readonly HashSet<int> _longPressedThisFrame = new HashSet<int>();

        internal Player(int id, string name)
        {
            this.id = id;
            this.name = name;
            controllers = new ControllerHelper(this);
        }

        public int id { get; }
        public string name { get; }
        /// <summary>A player that is not playing answers no input.</summary>
        public bool isPlaying { get; set; } = true;
        public ControllerHelper controllers { get; }

        public bool GetButton(int actionId) => Value(actionId, false) > 0f;
        public bool GetButtonDown(int actionId) => Value(actionId, false) > 0f && !(Value(actionId, true) > 0f);
        public bool GetButtonUp(int actionId) => !(Value(actionId, false) > 0f) && Value(actionId, true) > 0f;
        public bool GetNegativeButtonDown(int actionId) => Value(actionId, false) < 0f && !(Value(actionId, true) < 0f);

        /// <summary>True while the button has been held for the short press time or longer.</summary>
        public bool GetButtonShortPress(int actionId)
        {
            ReInput.Poll();
            return GetButton(actionId) && _heldTime.TryGetValue(actionId, out float held) && held >= ShortPressTime;
        }

        public float GetAxis(int actionId) => Value(actionId, false);

        public bool GetAnyButtonDown()
        {
            foreach (int actionId in ActionsInEnabledMaps())
            {
                if (GetButtonDown(actionId) || GetNegativeButtonDown(actionId))
                    return true;
            }
            return false;
        }

        /// <summary>Mouse axes are relative (deltas); every other binding is absolute.</summary>
        public AxisCoordinateMode GetAxisCoordinateMode(int actionId)
        {
            float largest = 0f;
            AxisCoordinateMode mode = AxisCoordinateMode.Absolute;
            foreach (ControllerMap map in controllers.maps.EnabledMaps())
            {
                foreach (ActionElementMap aem in map.GetElementMapsWithAction(actionId))
                {
                    float v = Math.Abs(aem.Value(false));
                    if (v > largest)
                    {
                        largest = v;
                        mode = map.controllerType == ControllerType.Mouse && aem.elementType == ControllerElementType.Axis ? AxisCoordinateMode.Relative : AxisCoordinateMode.Absolute;
                    }
                }
            }
            return mode;
        }

        public void AddInputEventDelegate(Action<InputActionEventData> callback, UpdateLoopType updateLoop, InputActionEventType eventType, int actionId)
        {
            if (callback == null)
                return;
            ReInput.Hook();
            _subscriptions.Add(new Subscription { Callback = callback, UpdateLoop = updateLoop, EventType = eventType, ActionId = actionId });
        }

        public void RemoveInputEventDelegate(Action<InputActionEventData> callback, UpdateLoopType updateLoop, InputActionEventType eventType, int actionId)
        {
            _subscriptions.RemoveAll(s => s.Callback == callback && s.UpdateLoop == updateLoop && s.EventType == eventType && s.ActionId == actionId);
        }

        /// <summary>Vibrates the joysticks of the player: none is connected, so nothing happens.</summary>
        public void SetVibration(int motorIndex, float motorLevel, float duration)
        {
        }

        /// <summary>
        /// The userAssignableMapsOnly argument is ignored, and only keyboard and mouse maps are
        /// saved. In Rewired, passing true limits the data to user-assignable maps, and the save
        /// data also covers joystick maps.
        /// </summary>
        public PlayerSaveData GetSaveData(bool userAssignableMapsOnly)
        {
            return new PlayerSaveData(
                controllers.maps.GetAllMaps(ControllerType.Keyboard).Select(m => new KeyboardMapSaveData(m)).ToArray(),
                controllers.maps.GetAllMaps(ControllerType.Mouse).Select(m => new MouseMapSaveData(m)).ToArray());
        }

        /// <summary>The action's value over the enabled maps of the assigned controllers (largest magnitude).</summary>
        private float Value(int actionId, bool previousFrame)
        {
            if (!isPlaying)
                return 0f;
            float value = 0f;
            foreach (ControllerMap map in controllers.maps.EnabledMaps())
            {
                float v = map.Value(actionId, previousFrame);
                if (Math.Abs(v) > Math.Abs(value))
                    value = v;
            }
            return value;
        }

        private IEnumerable<int> ActionsInEnabledMaps()
        {
            return controllers.maps.EnabledMaps().SelectMany(m => m.AllMaps).Select(aem => aem.actionId).Distinct().ToList();
        }

        /// <summary>Once a frame: counts how long each button has been held.</summary>
        internal void Poll(float deltaTime)
        {
            _longPressedThisFrame.Clear();
            foreach (int actionId in ActionsInEnabledMaps().Concat(_heldTime.Keys).Distinct().ToList())
            {
                if (GetButton(actionId))
                {
                    _heldTime.TryGetValue(actionId, out float held);
                    float now = held + deltaTime;
                    _heldTime[actionId] = now;
                    if (held < LongPressTime && now >= LongPressTime)
                        _longPressedThisFrame.Add(actionId);
                }
                else
                {
                    _heldTime.Remove(actionId);
                }
            }
        }

        /// <summary>Once a frame, after Poll: calls the delegates whose condition holds.</summary>
        internal void RaiseEvents(UpdateLoopType updateLoop)
        {
            if (_subscriptions.Count == 0)
                return;
            foreach (Subscription subscription in _subscriptions.ToArray())
            {
                if (subscription.UpdateLoop != updateLoop)
                    continue;
                bool fire;
                switch (subscription.EventType)
                {
                    case InputActionEventType.ButtonJustPressed: fire = GetButtonDown(subscription.ActionId); break;
                    case InputActionEventType.ButtonJustReleased: fire = GetButtonUp(subscription.ActionId); break;
                    case InputActionEventType.ButtonLongPressed: fire = isPlaying && _longPressedThisFrame.Contains(subscription.ActionId); break;
                    default: fire = false; break;
                }
                if (fire)
                    subscription.Callback(new InputActionEventData(this, subscription.ActionId));
            }
        }

        /// <summary>The controllers assigned to this player, and their maps.</summary>
        public sealed class ControllerHelper
        {
            private readonly Player _player;
            private readonly List<Controller> _controllers = new List<Controller>();

            internal ControllerHelper(Player player)
            {
                _player = player;
                maps = new MapHelper(player);
            }

            public MapHelper maps { get; }
            public bool hasKeyboard => _controllers.Any(c => c.type == ControllerType.Keyboard);
            public bool hasMouse => _controllers.Any(c => c.type == ControllerType.Mouse);
            public int joystickCount => _controllers.Count(c => c.type == ControllerType.Joystick);
            public IEnumerable<Controller> Controllers => _controllers;

            internal bool Has(Controller controller) => _controllers.Contains(controller);

            /// <summary>Assigns the controller, with the default maps for it.</summary>
            public void AddController(Controller controller, bool removeFromOtherPlayers)
            {
                if (controller == null)
                    return;
                if (removeFromOtherPlayers)
                    ReInput.controllers.RemoveControllerFromAllPlayers(controller, false);
                if (_controllers.Contains(controller))
                    return;
                _controllers.Add(controller);
                maps.LoadDefaultMaps(controller);
            }

            internal void RemoveController(Controller controller)
            {
                if (_controllers.Remove(controller))
                    maps.RemoveMaps(controller);
            }
        }

        /// <summary>The controller maps of a player.</summary>
        public sealed class MapHelper
        {
            private static readonly InputBehavior _defaultBehavior = new InputBehavior();
            private readonly Player _player;
            private readonly List<ControllerMap> _maps = new List<ControllerMap>();

            internal MapHelper(Player player)
            {
                _player = player;
            }

            internal IEnumerable<ControllerMap> EnabledMaps()
            {
                foreach (ControllerMap map in _maps)
                {
                    if (map.enabled && _player.controllers.Has(map.controller))
                        yield return map;
                }
            }

            public void SetMapsEnabled(bool state, int categoryId)
            {
                foreach (ControllerMap map in _maps)
                {
                    if (map.categoryId == categoryId)
                        map.enabled = state;
                }
            }

            public void SetMapsEnabled(bool state, ControllerType controllerType, int categoryId)
            {
                foreach (ControllerMap map in _maps)
                {
                    if (map.controllerType == controllerType && map.categoryId == categoryId)
                        map.enabled = state;
                }
            }

            public IEnumerable<ControllerMap> GetAllMaps() => _maps.ToList();

            public IEnumerable<ControllerMap> GetAllMaps(ControllerType controllerType) => _maps.Where(m => m.controllerType == controllerType).ToList();

            public IEnumerable<ControllerMap> GetMapsInCategory(ControllerType controllerType, int controllerId, int categoryId)
            {
                return _maps.Where(m => m.controllerType == controllerType && m.controllerId == controllerId && m.categoryId == categoryId).ToList();
            }

            public ControllerMap GetFirstMapInCategory(ControllerType controllerType, int controllerId, int categoryId)
            {
                return _maps.FirstOrDefault(m => m.controllerType == controllerType && m.controllerId == controllerId && m.categoryId == categoryId);
            }

            public ActionElementMap GetFirstElementMapWithAction(Controller controller, int actionId, bool skipDisabledMaps)
            {
                return FirstWithAction(_maps.Where(m => m.controller == controller), actionId, skipDisabledMaps);
            }

            public ActionElementMap GetFirstElementMapWithAction(ControllerType controllerType, int actionId, bool skipDisabledMaps)
            {
                return FirstWithAction(_maps.Where(m => m.controllerType == controllerType), actionId, skipDisabledMaps);
            }

            private static ActionElementMap FirstWithAction(IEnumerable<ControllerMap> maps, int actionId, bool skipDisabledMaps)
            {
                foreach (ControllerMap map in maps)
                {
                    if (skipDisabledMaps && !map.enabled)
                        continue;
                    ActionElementMap aem = map.GetFirstElementMapMatch(e => e.actionId == actionId);
                    if (aem != null)
                        return aem;
                }
                return null;
            }

            /// <summary>
            /// The userAssignableOnly argument is ignored, so every map of that controller type is
            /// removed. In Rewired, passing true clears only the maps marked as user-assignable.
            /// </summary>
            public void ClearMaps(ControllerType controllerType, bool userAssignableOnly)
            {
                _maps.RemoveAll(m => m.controllerType == controllerType);
            }

            /// <summary>Adds maps written by ControllerMap.ToJsonString for the assigned controller of that type and id.</summary>
            public int AddMapsFromJson(ControllerType controllerType, int controllerId, List<string> json)
            {
                Controller controller = _player.controllers.Controllers.FirstOrDefault(c => c.type == controllerType && c.id == controllerId);
                if (controller == null || json == null)
                    return 0;
                int added = 0;
                foreach (string text in json)
                {
                    ControllerMap map = ControllerMap.FromJson(_player, controller, text);
                    if (map == null)
                        continue;
                    _maps.RemoveAll(m => m.controller == controller && m.categoryId == map.categoryId && m.layoutId == map.layoutId);
                    map.enabled = DefaultMaps.EnabledAtStart(map.categoryId);
                    _maps.Add(map);
                    added++;
                }
                return added;
            }

            public void LoadDefaultMaps(ControllerType controllerType)
            {
                foreach (Controller controller in _player.controllers.Controllers.Where(c => c.type == controllerType).ToList())
                    LoadDefaultMaps(controller);
            }

            internal void LoadDefaultMaps(Controller controller)
            {
                RemoveMaps(controller);
                _maps.AddRange(DefaultMaps.Create(_player, controller));
            }

            internal void RemoveMaps(Controller controller)
            {
                _maps.RemoveAll(m => m.controller == controller);
            }

            /// <summary>
            /// The id is ignored, and one shared behavior is returned for every id. In Rewired, the
            /// behavior with the given id is looked up.
            /// </summary>
            public InputBehavior GetInputBehavior(int inputBehaviorId) => _defaultBehavior;
        }
    }

    /// <summary>The button timing settings of the input configuration.</summary>
    public class InputBehavior
    {
        /// <summary>
        /// The short press time is fixed here, as are the long press time and the timing
        /// GetButtonShortPress and the long press events use. In Rewired, these times are settable
        /// properties of each input behavior, and actions follow the behavior assigned to them.
        /// </summary>
        public float buttonShortPressTime => Player.ShortPressTime;
    }

    /// <summary>The maps of a player, for saving.</summary>
    public class PlayerSaveData
    {
        internal PlayerSaveData(KeyboardMapSaveData[] keyboardMapSaveData, MouseMapSaveData[] mouseMapSaveData)
        {
            this.keyboardMapSaveData = keyboardMapSaveData;
            this.mouseMapSaveData = mouseMapSaveData;
        }

        public KeyboardMapSaveData[] keyboardMapSaveData { get; }
        public MouseMapSaveData[] mouseMapSaveData { get; }
    }

    public class KeyboardMapSaveData
    {
        internal KeyboardMapSaveData(ControllerMap map) { this.map = map; }
        public ControllerMap map { get; }
    }

    public class MouseMapSaveData
    {
        internal MouseMapSaveData(ControllerMap map) { this.map = map; }
        public ControllerMap map { get; }
    }
}
