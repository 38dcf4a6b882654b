// Stand-in for Rewired: controller maps, their action element maps (bindings) and element assignments.
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Rewired
{
    /// <summary>The bindings of one controller for one map category of one player.</summary>
    public class ControllerMap
    {
        private static int _nextId;
        private readonly List<ActionElementMap> _elementMaps = new List<ActionElementMap>();

        internal ControllerMap(Player player, Controller controller, int categoryId, int layoutId)
        {
            id = ++_nextId;
            this.player = player;
            this.controller = controller;
            this.categoryId = categoryId;
            this.layoutId = layoutId;
        }

        internal static ControllerMap Create(Player player, Controller controller, int categoryId, int layoutId)
        {
            switch (controller.type)
            {
                case ControllerType.Keyboard: return new KeyboardMap(player, controller, categoryId, layoutId);
                case ControllerType.Mouse: return new MouseMap(player, controller, categoryId, layoutId);
                case ControllerType.Joystick: return new JoystickMap(player, controller, categoryId, layoutId);
                default: return new ControllerMap(player, controller, categoryId, layoutId);
            }
        }

        public int id { get; }
        public int categoryId { get; }
        public int layoutId { get; }
        public Player player { get; }
        public Controller controller { get; }
        public ControllerType controllerType => controller.type;
        public int controllerId => controller.id;
        public Guid hardwareGuid => controller.hardwareTypeGuid;
        public bool enabled { get; set; }

        public IEnumerable<ActionElementMap> AllMaps => _elementMaps;

        public ActionElementMap GetElementMap(int elementMapId)
        {
            return _elementMaps.Find(aem => aem.id == elementMapId);
        }

        public ActionElementMap[] GetElementMapsWithAction(int actionId)
        {
            return _elementMaps.FindAll(aem => aem.actionId == actionId).ToArray();
        }

        public ActionElementMap GetFirstElementMapMatch(Predicate<ActionElementMap> predicate)
        {
            return _elementMaps.Find(predicate);
        }

        /// <summary>Changes the binding whose id is assignment.elementMapId; false if there is none.</summary>
        public bool ReplaceElementMap(ElementAssignment elementAssignment, out ActionElementMap result)
        {
            result = GetElementMap(elementAssignment.elementMapId);
            if (result == null)
                return false;
            result.Assign(elementAssignment);
            return true;
        }

        /// <summary>Adds a new binding.</summary>
        public bool CreateElementMap(ElementAssignment elementAssignment, out ActionElementMap result)
        {
            // Rewired returns false when it cannot create the binding. This stub checks nothing in
            // the assignment (neither the action id nor the element id), so it always adds a
            // binding and returns true.
            result = new ActionElementMap(this);
            result.Assign(elementAssignment);
            _elementMaps.Add(result);
            return true;
        }

        internal void Add(ActionElementMap elementMap)
        {
            _elementMaps.Add(elementMap);
        }

        /// <summary>The map as JSON: its category, layout and bindings.</summary>
        public string ToJsonString()
        {
            JArray elements = new JArray();
            foreach (ActionElementMap aem in _elementMaps)
            {
                elements.Add(new JObject
                {
                    ["actionId"] = aem.actionId,
                    ["elementType"] = (int)aem.elementType,
                    ["elementIdentifierId"] = aem.elementIdentifierId,
                    ["axisRange"] = (int)aem.axisRange,
                    ["keyCode"] = (int)aem.keyCode,
                    ["modifierKeyFlags"] = (int)aem.modifierKeyFlags,
                    ["axisContribution"] = (int)aem.axisContribution,
                    ["invert"] = aem.invert,
                });
            }
            JObject map = new JObject
            {
                ["controllerType"] = (int)controllerType,
                ["categoryId"] = categoryId,
                ["layoutId"] = layoutId,
                ["buttonMaps"] = elements,
            };
            return map.ToString(Newtonsoft.Json.Formatting.None);
        }

        /// <summary>Reads a map written by ToJsonString; null if the text is not one.</summary>
        internal static ControllerMap FromJson(Player player, Controller controller, string json)
        {
            JObject data;
            try
            {
                data = JObject.Parse(json);
            }
            catch (Newtonsoft.Json.JsonException)
            {
                return null;
            }
            if (data["categoryId"] == null || data["buttonMaps"] is not JArray elements)
                return null;

            ControllerMap map = Create(player, controller, (int)data["categoryId"], (int?)data["layoutId"] ?? 0);
            foreach (JToken element in elements)
            {
                ElementAssignment assignment = new ElementAssignment(
                    controller.type,
                    (ControllerElementType)((int?)element["elementType"] ?? 1),
                    (int?)element["elementIdentifierId"] ?? -1,
                    (AxisRange)((int?)element["axisRange"] ?? 0),
                    (KeyCode)((int?)element["keyCode"] ?? 0),
                    (ModifierKeyFlags)((int?)element["modifierKeyFlags"] ?? 0),
                    (int?)element["actionId"] ?? -1,
                    (Pole)((int?)element["axisContribution"] ?? 0),
                    (bool?)element["invert"] ?? false);
                map.CreateElementMap(assignment, out _);
            }
            return map;
        }

        /// <summary>The action's value from this map's bindings (the largest magnitude), this frame or the frame before.</summary>
        internal float Value(int actionId, bool previousFrame)
        {
            float value = 0f;
            foreach (ActionElementMap aem in _elementMaps)
            {
                if (aem.actionId != actionId)
                    continue;
                float v = aem.Value(previousFrame);
                if (Math.Abs(v) > Math.Abs(value))
                    value = v;
            }
            return value;
        }
    }

    public class KeyboardMap : ControllerMap
    {
        internal KeyboardMap(Player player, Controller controller, int categoryId, int layoutId) : base(player, controller, categoryId, layoutId) { }
    }

    public class MouseMap : ControllerMap
    {
        internal MouseMap(Player player, Controller controller, int categoryId, int layoutId) : base(player, controller, categoryId, layoutId) { }
    }

    public class JoystickMap : ControllerMap
    {
        internal JoystickMap(Player player, Controller controller, int categoryId, int layoutId) : base(player, controller, categoryId, layoutId) { }
    }

    /// <summary>One binding: an element of a controller to the positive or negative side of an action.</summary>
    public class ActionElementMap
    {
        private static int _nextId;

        internal ActionElementMap(ControllerMap controllerMap)
        {
            id = ++_nextId;
            this.controllerMap = controllerMap;
        }

        public int id { get; }
        public ControllerMap controllerMap { get; }
        public int actionId { get; private set; }
        public ControllerElementType elementType { get; private set; }
        public int elementIdentifierId { get; private set; }
        public AxisRange axisRange { get; private set; }
        public KeyCode keyCode { get; private set; }
        public ModifierKeyFlags modifierKeyFlags { get; private set; }
        public Pole axisContribution { get; private set; }
        public bool invert { get; private set; }
        public AxisType axisType
        {
            get
            {
                if (elementType == ControllerElementType.Button)
                    return AxisType.None;
                return axisRange == AxisRange.Full ? AxisType.Normal : AxisType.Split;
            }
        }

        public string elementIdentifierName
        {
            get
            {
                if (elementIdentifierId < 0)
                    return "None";
                switch (controllerMap.controllerType)
                {
                    case ControllerType.Keyboard:
                        return Keyboard.KeyName(keyCode);
                    case ControllerType.Mouse:
                        return Mouse.ElementName(elementIdentifierId);
                    default:
                        return controllerMap.controller.GetElementById(elementIdentifierId)?.name ?? "None";
                }
            }
        }

        internal void Assign(ElementAssignment assignment)
        {
            actionId = assignment.actionId;
            elementType = assignment.elementType;
            axisRange = assignment.axisRange;
            modifierKeyFlags = assignment.modifierKeyFlags;
            axisContribution = assignment.axisContribution;
            invert = assignment.invert;
            elementIdentifierId = assignment.elementIdentifierId;
            keyCode = assignment.keyboardKey;
            if (controllerMap.controllerType == ControllerType.Keyboard)
            {
                // A keyboard element's id is its KeyCode.
                if (keyCode != KeyCode.None)
                    elementIdentifierId = (int)keyCode;
                else if (elementIdentifierId > 0)
                    keyCode = (KeyCode)elementIdentifierId;
                elementType = ControllerElementType.Button;
            }
            else if (controllerMap.controllerType == ControllerType.Mouse && elementIdentifierId >= 0)
            {
                elementType = elementIdentifierId < 3 ? ControllerElementType.Axis : ControllerElementType.Button;
            }
        }

        /// <summary>The binding's contribution to its action: -1..1 for buttons, the raw delta for mouse axes.</summary>
        internal float Value(bool previousFrame)
        {
            if (elementIdentifierId < 0)
                return 0f;
            float sign = axisContribution == Pole.Negative ? -1f : 1f;
            switch (controllerMap.controllerType)
            {
                case ControllerType.Keyboard:
                    if (keyCode == KeyCode.None || !ModifiersHeld(previousFrame))
                        return 0f;
                    return KeyHeld(keyCode, previousFrame) ? sign : 0f;
                case ControllerType.Mouse:
                    if (elementIdentifierId >= 3)
                        return KeyHeld(Mouse.ButtonKey(elementIdentifierId), previousFrame) ? sign : 0f;
                    // Rewired reports a mouse axis's value from the frame before. This stub keeps
                    // no record of it, so a mouse axis binding always gives 0 for the previous
                    // frame.
                    if (previousFrame)
                        return 0f;
                    float axis = Mouse.AxisValue(elementIdentifierId);
                    if (invert)
                        axis = -axis;
                    switch (axisRange)
                    {
                        case AxisRange.Positive: return axis > 0f ? sign * axis : 0f;
                        case AxisRange.Negative: return axis < 0f ? sign * -axis : 0f;
                        default: return axis;
                    }
                // Rewired reads the elements of joysticks and other controllers. Here every
                // binding of a controller that is neither keyboard nor mouse gives 0.
                default:
                    return 0f;
            }
        }

        private bool ModifiersHeld(bool previousFrame)
        {
            if ((modifierKeyFlags & ModifierKeyFlags.Control) != 0 && !KeyHeld(KeyCode.LeftControl, previousFrame) && !KeyHeld(KeyCode.RightControl, previousFrame))
                return false;
            if ((modifierKeyFlags & ModifierKeyFlags.Alt) != 0 && !KeyHeld(KeyCode.LeftAlt, previousFrame) && !KeyHeld(KeyCode.RightAlt, previousFrame))
                return false;
            if ((modifierKeyFlags & ModifierKeyFlags.Shift) != 0 && !KeyHeld(KeyCode.LeftShift, previousFrame) && !KeyHeld(KeyCode.RightShift, previousFrame))
                return false;
            return true;
        }

        /// <summary>Held now, or (previousFrame) held the frame before, as told by this frame's key state.</summary>
        internal static bool KeyHeld(KeyCode key, bool previousFrame)
        {
            if (!previousFrame)
                return UnityEngine.Input.GetKey(key);
            // Rewired keeps the previous frame's button states. This stub rebuilds them from the
            // current frame only: a key counts as held the frame before if it is held now but was
            // not pressed this frame, or if it was released this frame.
            return (UnityEngine.Input.GetKey(key) && !UnityEngine.Input.GetKeyDown(key)) || UnityEngine.Input.GetKeyUp(key);
        }
    }

    /// <summary>What a binding is set to, for ControllerMap.CreateElementMap and ReplaceElementMap.</summary>
    public struct ElementAssignment
    {
        public ControllerType type;
        public ControllerElementType elementType;
        public int elementIdentifierId;
        public AxisRange axisRange;
        public KeyCode keyboardKey;
        public ModifierKeyFlags modifierKeyFlags;
        public int actionId;
        public Pole axisContribution;
        public bool invert;
        public int elementMapId;

        public ElementAssignment(ControllerType type, ControllerElementType elementType, int elementIdentifierId, AxisRange axisRange, KeyCode keyCode, ModifierKeyFlags modifierKeyFlags, int actionId, Pole axisContribution, bool invert)
            : this(type, elementType, elementIdentifierId, axisRange, keyCode, modifierKeyFlags, actionId, axisContribution, invert, -1)
        {
        }

        public ElementAssignment(ControllerType type, ControllerElementType elementType, int elementIdentifierId, AxisRange axisRange, KeyCode keyCode, ModifierKeyFlags modifierKeyFlags, int actionId, Pole axisContribution, bool invert, int elementMapId)
        {
            this.type = type;
            this.elementType = elementType;
            this.elementIdentifierId = elementIdentifierId;
            this.axisRange = axisRange;
            keyboardKey = keyCode;
            this.modifierKeyFlags = modifierKeyFlags;
            this.actionId = actionId;
            this.axisContribution = axisContribution;
            this.invert = invert;
            this.elementMapId = elementMapId;
        }
    }

    /// <summary>A binding that clashes with the one being assigned.</summary>
    public struct ElementAssignmentConflictInfo
    {
        internal ElementAssignmentConflictInfo(ActionElementMap elementMap)
        {
            this.elementMap = elementMap;
        }

        internal ActionElementMap elementMap { get; }
        public int actionId => elementMap.actionId;
        public InputAction action => ReInput.mapping.GetAction(elementMap.actionId);
        public int elementMapId => elementMap.id;
        public string elementDisplayName => elementMap.elementIdentifierName;
    }
}
