// The game's id of a TextButton, set in the inspector.
/// <summary>
/// Names a TextButton so code can tell the buttons of a menu apart.
/// </summary>
public enum ButtonId
{
    None
}
