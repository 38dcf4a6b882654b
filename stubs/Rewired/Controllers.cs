// Stand-in for Rewired: controllers (keyboard, mouse, joysticks) over the engine stand-in's Input.
using System;
using System.Text;
using UnityEngine;

namespace Rewired
{
    public abstract class Controller
    {
        /// <summary>One element (key, button or axis) of a controller.</summary>
        public sealed class Element
        {
            public int id { get; internal set; }
            public string name { get; internal set; }
            public ControllerElementType type { get; internal set; }
        }

        public int id { get; internal set; }
        public string name { get; internal set; }
        public ControllerType type { get; internal set; }
        public Guid deviceInstanceGuid { get; internal set; } = Guid.NewGuid();
        public Guid hardwareTypeGuid { get; internal set; } = Guid.Empty;
        public bool isConnected { get; internal set; } = true;

        public abstract Element GetElementById(int elementIdentifierId);
    }

    /// <summary>The keyboard: one button element per KeyCode, its id the KeyCode's value.</summary>
    public sealed class Keyboard : Controller
    {
        internal Keyboard()
        {
            id = 0;
            name = "Keyboard";
            type = ControllerType.Keyboard;
        }

        public override Element GetElementById(int elementIdentifierId)
        {
            if (elementIdentifierId < 0)
                return null;
            return new Element { id = elementIdentifierId, name = KeyName((KeyCode)elementIdentifierId), type = ControllerElementType.Button };
        }

        /// <summary>"LeftShift" reads "Left Shift", "Alpha1" reads "1".</summary>
        internal static string KeyName(KeyCode key)
        {
            if (key == KeyCode.None)
                return "None";
            string raw = key.ToString();
            if (raw.StartsWith("Alpha", StringComparison.Ordinal) && raw.Length == 6)
                return raw.Substring(5);
            StringBuilder name = new StringBuilder(raw.Length + 4);
            for (int i = 0; i < raw.Length; i++)
            {
                if (i > 0 && char.IsUpper(raw[i]) && !char.IsUpper(raw[i - 1]))
                    name.Append(' ');
                name.Append(raw[i]);
            }
            return name.ToString();
        }
    }

    /// <summary>The mouse: elements 0 horizontal, 1 vertical, 2 wheel (axes), 3.. buttons (Mouse0..Mouse6).</summary>
    public sealed class Mouse : Controller
    {
        internal const int ButtonCount = 7;

        internal Mouse()
        {
            id = 0;
            name = "Mouse";
            type = ControllerType.Mouse;
        }

        public override Element GetElementById(int elementIdentifierId)
        {
            if (elementIdentifierId < 0 || elementIdentifierId >= 3 + ButtonCount)
                return null;
            return new Element
            {
                id = elementIdentifierId,
                name = ElementName(elementIdentifierId),
                type = elementIdentifierId < 3 ? ControllerElementType.Axis : ControllerElementType.Button,
            };
        }

        internal static string ElementName(int elementIdentifierId)
        {
            switch (elementIdentifierId)
            {
                case 0: return "Mouse Horizontal";
                case 1: return "Mouse Vertical";
                case 2: return "Mouse Wheel";
                case 3: return "Left Mouse Button";
                case 4: return "Right Mouse Button";
                default: return "Mouse Button " + (elementIdentifierId - 2);
            }
        }

        /// <summary>The value of an axis element this frame.</summary>
        internal static float AxisValue(int elementIdentifierId)
        {
            switch (elementIdentifierId)
            {
                case 0: return UnityEngine.Input.GetAxis("Mouse X");
                case 1: return UnityEngine.Input.GetAxis("Mouse Y");
                case 2: return UnityEngine.Input.GetAxis("Mouse ScrollWheel");
                default: return 0f;
            }
        }

        internal static KeyCode ButtonKey(int elementIdentifierId) => KeyCode.Mouse0 + (elementIdentifierId - 3);
    }

    /// <summary>A game pad or joystick. None is connected in this stand-in.</summary>
    public sealed class Joystick : Controller
    {
        internal Joystick(int id, string name)
        {
            this.id = id;
            this.name = name;
            type = ControllerType.Joystick;
        }

        /// <summary>
        /// Rewired returns the joystick's button or axis element with that id. This stub always
        /// gives null, so ActionElementMap.elementIdentifierName shows "None" for any joystick
        /// binding.
        /// </summary>
        public override Element GetElementById(int elementIdentifierId) => null;
    }

    public class ControllerStatusChangedEventArgs : EventArgs
    {
        public ControllerStatusChangedEventArgs(string name, int controllerId, ControllerType controllerType)
        {
            this.name = name;
            this.controllerId = controllerId;
            this.controllerType = controllerType;
        }

        public string name { get; }
        public int controllerId { get; }
        public ControllerType controllerType { get; }
        public Controller controller => ReInput.controllers.GetController(controllerType, controllerId);
    }

    public interface IControllerTemplate
    {
    }

    public interface IControllerTemplateAxis
    {
    }
}
