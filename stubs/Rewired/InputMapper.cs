// Stand-in for Rewired: InputMapper, which waits for the next key, mouse button or mouse axis and binds it to an action.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Rewired
{
    public class InputMapper
    {
        public enum ConflictResponse
        {
            Cancel = 0,
            Replace = 1,
            Add = 2,
            Ignore = 3,
        }

        public class Options
        {
            public float timeout = 5f;
            public bool allowButtons = true;
            public bool allowAxes = true;
            public bool allowKeyboardKeysWithModifiers = true;
            public bool allowKeyboardModifierKeyAsPrimary = true;
            public bool checkForConflicts = true;
        }

        /// <summary>What to bind: the action (and side), the map, and the binding to replace if any.</summary>
        public class Context
        {
            public int actionId;
            public AxisRange actionRange;
            public ControllerMap controllerMap;
            public ActionElementMap actionElementMapToReplace;
        }

        public class EventData
        {
            internal EventData(InputMapper inputMapper) { this.inputMapper = inputMapper; }
            public InputMapper inputMapper { get; }
        }

        public class StartedEventData : EventData { internal StartedEventData(InputMapper m) : base(m) { } }
        public class StoppedEventData : EventData { internal StoppedEventData(InputMapper m) : base(m) { } }
        public class CanceledEventData : EventData { internal CanceledEventData(InputMapper m) : base(m) { } }
        public class TimedOutEventData : EventData { internal TimedOutEventData(InputMapper m) : base(m) { } }

        public class ErrorEventData : EventData { internal ErrorEventData(InputMapper m) : base(m) { } }

        public class InputMappedEventData : EventData
        {
            internal InputMappedEventData(InputMapper m, ActionElementMap actionElementMap) : base(m) { this.actionElementMap = actionElementMap; }
            public ActionElementMap actionElementMap { get; }
        }

        /// <summary>The element being assigned, as the conflict event shows it.</summary>
        public class AssignmentInfo
        {
            internal AssignmentInfo(InputAction action, string elementDisplayName)
            {
                this.action = action;
                this.elementDisplayName = elementDisplayName;
            }

            public InputAction action { get; }
            public string elementDisplayName { get; }
        }

        public class ConflictFoundEventData : EventData
        {
            internal ConflictFoundEventData(InputMapper m, AssignmentInfo assignment, IList<ElementAssignmentConflictInfo> conflicts, Action<ConflictResponse> responseCallback) : base(m)
            {
                this.assignment = assignment;
                this.conflicts = conflicts;
                this.responseCallback = responseCallback;
            }

            public AssignmentInfo assignment { get; }
            public IList<ElementAssignmentConflictInfo> conflicts { get; }
            public Action<ConflictResponse> responseCallback { get; }
        }

        private static InputMapper _default;

        private Context _context;
        private bool _running;
        private bool _waitingForResponse;

        public static InputMapper Default => _default ??= new InputMapper();

        public Options options { get; private set; } = new Options();
        public float timeRemaining { get; private set; }

        public event Action<InputMappedEventData> InputMappedEvent;
        public event Action<ConflictFoundEventData> ConflictFoundEvent;
        public event Action<StartedEventData> StartedEvent;
        public event Action<StoppedEventData> StoppedEvent;
        public event Action<CanceledEventData> CanceledEvent;
        public event Action<ErrorEventData> ErrorEvent;
        public event Action<TimedOutEventData> TimedOutEvent;

        public bool Start(Context context)
        {
            if (context == null || context.controllerMap == null)
            {
                ErrorEvent?.Invoke(new ErrorEventData(this));
                return false;
            }
            if (_running)
                Stop();
            ReInput.Hook();
            _context = context;
            _running = true;
            _waitingForResponse = false;
            timeRemaining = options.timeout;
            StartedEvent?.Invoke(new StartedEventData(this));
            return true;
        }

        public void Stop()
        {
            if (!_running)
                return;
            _running = false;
            _waitingForResponse = false;
            _context = null;
            StoppedEvent?.Invoke(new StoppedEventData(this));
        }

        /// <summary>EngineLoop.Reset: the default mapper is dropped, with its mapping in progress and its listeners.</summary>
        internal static void ResetDefault()
        {
            _default = null;
        }

        /// <summary>Once a frame while running: counts down, and binds the first input seen.</summary>
        internal void Update()
        {
            if (!_running || _waitingForResponse)
                return;

            if (options.timeout > 0f)
            {
                timeRemaining -= Time.unscaledDeltaTime;
                if (timeRemaining <= 0f)
                {
                    timeRemaining = 0f;
                    TimedOutEvent?.Invoke(new TimedOutEventData(this));
                    Stop();
                    return;
                }
            }

            if (!TryReadInput(out ElementAssignment assignment))
                return;

            Context context = _context;
            List<ElementAssignmentConflictInfo> conflicts = options.checkForConflicts ? FindConflicts(context, assignment) : new List<ElementAssignmentConflictInfo>();
            if (conflicts.Count == 0)
            {
                Assign(context, assignment);
                return;
            }

            _waitingForResponse = true;
            bool answered = false;
            void Respond(ConflictResponse response)
            {
                if (answered || _context != context)
                    return;
                answered = true;
                _waitingForResponse = false;
                switch (response)
                {
                    case ConflictResponse.Replace:
                        foreach (ElementAssignmentConflictInfo conflict in conflicts)
                            Clear(conflict.elementMap);
                        Assign(context, assignment);
                        break;
                    case ConflictResponse.Add:
                    case ConflictResponse.Ignore:
                        Assign(context, assignment);
                        break;
                    default:
                        _running = false;
                        _context = null;
                        CanceledEvent?.Invoke(new CanceledEventData(this));
                        StoppedEvent?.Invoke(new StoppedEventData(this));
                        break;
                }
            }

            string elementName = ElementName(context.controllerMap, assignment);
            if (ConflictFoundEvent == null)
            {
                Respond(ConflictResponse.Replace);
                return;
            }
            ConflictFoundEvent(new ConflictFoundEventData(this, new AssignmentInfo(ReInput.mapping.GetAction(context.actionId), elementName), conflicts, Respond));
        }

        private void Assign(Context context, ElementAssignment assignment)
        {
            ControllerMap map = context.controllerMap;
            ActionElementMap result;
            bool ok;
            if (context.actionElementMapToReplace != null && context.actionElementMapToReplace.controllerMap == map)
            {
                assignment.elementMapId = context.actionElementMapToReplace.id;
                ok = map.ReplaceElementMap(assignment, out result);
            }
            else
            {
                ok = map.CreateElementMap(assignment, out result);
            }

            if (!ok)
            {
                ErrorEvent?.Invoke(new ErrorEventData(this));
                Stop();
                return;
            }
            InputMappedEvent?.Invoke(new InputMappedEventData(this, result));
            Stop();
        }

        private static void Clear(ActionElementMap elementMap)
        {
            ElementAssignment cleared = new ElementAssignment(elementMap.controllerMap.controllerType, elementMap.elementType, -1, elementMap.axisRange, KeyCode.None, ModifierKeyFlags.None, elementMap.actionId, elementMap.axisContribution, false, elementMap.id);
            elementMap.controllerMap.ReplaceElementMap(cleared, out _);
        }

        /// <summary>The bindings of the same element in the player's other enabled or same-category maps of that controller.</summary>
        private static List<ElementAssignmentConflictInfo> FindConflicts(Context context, ElementAssignment assignment)
        {
            ControllerMap target = context.controllerMap;
            List<ElementAssignmentConflictInfo> conflicts = new List<ElementAssignmentConflictInfo>();
            IEnumerable<ControllerMap> maps = target.player != null
                ? target.player.controllers.maps.GetAllMaps(target.controllerType).Where(m => m.categoryId == target.categoryId)
                : new[] { target };
            foreach (ControllerMap map in maps)
            {
                foreach (ActionElementMap aem in map.AllMaps)
                {
                    if (aem == context.actionElementMapToReplace)
                        continue;
                    if (aem.elementIdentifierId == assignment.elementIdentifierId && aem.elementIdentifierId >= 0
                        && !(aem.actionId == context.actionId && aem.axisContribution != assignment.axisContribution))
                        conflicts.Add(new ElementAssignmentConflictInfo(aem));
                }
            }
            return conflicts;
        }

        /// <summary>Reads the first key, mouse button or mouse axis of the map's controller that went active this frame.</summary>
        private bool TryReadInput(out ElementAssignment assignment)
        {
            Context context = _context;
            ControllerType type = context.controllerMap.controllerType;
            Pole pole = context.actionRange == AxisRange.Negative ? Pole.Negative : Pole.Positive;
            assignment = default;

            if (type == ControllerType.Keyboard && options.allowButtons)
            {
                foreach (KeyCode key in Enum.GetValues(typeof(KeyCode)))
                {
                    if (key == KeyCode.None || key >= KeyCode.Mouse0 || !UnityEngine.Input.GetKeyDown(key))
                        continue;
                    if (!options.allowKeyboardModifierKeyAsPrimary && IsModifier(key))
                        continue;
                    // The allowKeyboardKeysWithModifiers option is never read: every keyboard
                    // assignment here carries ModifierKeyFlags.None, so a held Shift, Control or
                    // Alt is not captured with the key. In Rewired, that option lets the mapper
                    // bind a key together with its held modifier keys.
                    assignment = new ElementAssignment(ControllerType.Keyboard, ControllerElementType.Button, (int)key, AxisRange.Positive, key, ModifierKeyFlags.None, context.actionId, pole, false);
                    return true;
                }
            }
            else if (type == ControllerType.Mouse)
            {
                if (options.allowButtons)
                {
                    for (int element = 3; element < 3 + Mouse.ButtonCount; element++)
                    {
                        if (!UnityEngine.Input.GetKeyDown(Mouse.ButtonKey(element)))
                            continue;
                        assignment = new ElementAssignment(ControllerType.Mouse, ControllerElementType.Button, element, AxisRange.Positive, KeyCode.None, ModifierKeyFlags.None, context.actionId, pole, false);
                        return true;
                    }
                }
                if (options.allowAxes)
                {
                    for (int element = 0; element < 3; element++)
                    {
                        float value = Mouse.AxisValue(element);
                        if (Math.Abs(value) < 0.5f)
                            continue;
                        AxisRange range = context.actionRange == AxisRange.Full ? AxisRange.Full : (value > 0f ? AxisRange.Positive : AxisRange.Negative);
                        assignment = new ElementAssignment(ControllerType.Mouse, ControllerElementType.Axis, element, range, KeyCode.None, ModifierKeyFlags.None, context.actionId, pole, false);
                        return true;
                    }
                }
            }
            // This stub reads only keyboard keys and mouse buttons and axes, so a mapping started
            // on a joystick map never finds input and can only end by timeout, cancel or Stop.
            // Rewired's InputMapper also polls joystick buttons and axes.
            return false;
        }

        private static bool IsModifier(KeyCode key)
        {
            return key == KeyCode.LeftShift || key == KeyCode.RightShift || key == KeyCode.LeftControl || key == KeyCode.RightControl
                || key == KeyCode.LeftAlt || key == KeyCode.RightAlt;
        }

        /// <summary>The display name an assignment would have in a map.</summary>
        private static string ElementName(ControllerMap map, ElementAssignment assignment)
        {
            if (map.controllerType == ControllerType.Keyboard)
                return Keyboard.KeyName(assignment.keyboardKey);
            if (map.controllerType == ControllerType.Mouse)
                return Mouse.ElementName(assignment.elementIdentifierId);
            return map.controller.GetElementById(assignment.elementIdentifierId)?.name ?? "None";
        }
    }
}
