// The game's first-person animation kinds that held items name for their idle, use, charge and reload moves (played by the character's Animater).
/// <summary>
/// Which first-person animation to play. Items keep one per move in their inspector fields; NONE,
/// the default of those fields, plays nothing.
/// </summary>
public enum AnimationType
{
    NONE,
    SPEAR_SECONDARY,
    SPYGLASS_IDLE,
    SPYGLASS_OUT,
    FISHINGROD_SECONDARY_IDLE
}
