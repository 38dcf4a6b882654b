// Stand-in for Rewired: the enumerations the game uses.
using System;

namespace Rewired
{
    public enum ControllerType
    {
        Keyboard = 0,
        Mouse = 1,
        Joystick = 2,
    }

    public enum ControllerElementType
    {
        Axis = 0,
        Button = 1,
    }

    public enum InputActionType
    {
        Axis = 0,
        Button = 1,
    }

    public enum InputActionEventType
    {
        ButtonJustPressed,
        ButtonJustReleased,
        ButtonLongPressed,
    }

    public enum UpdateLoopType
    {
        Update = 0,
    }

    public enum AxisRange
    {
        Full = 0,
        Positive = 1,
        Negative = 2,
    }

    /// <summary>None for a button element, Normal for a full axis, Split for a half axis.</summary>
    public enum AxisType
    {
        None = 0,
        Normal = 1,
        Split = 2,
    }

    public enum Pole
    {
        Positive = 0,
        Negative = 1,
    }

    public enum AxisCoordinateMode
    {
        Absolute = 0,
        Relative = 1,
    }

    [Flags]
    public enum ModifierKeyFlags
    {
        None = 0,
        Control = 1,
        Alt = 2,
        Shift = 4,
        Command = 8,
    }
}
