// Rewired action ids of the player's movement, as an enum (the values are those of RewiredAction).
namespace Prinelix
{
    public enum InputActionEnum
    {
        MOVE_HORIZONTAL = RewiredAction.Move_Horizontal,
        MOVE_VERTICAL = RewiredAction.Move_Vertical,
        JUMP = RewiredAction.Jump,
        CROUCH = RewiredAction.Crouch,
        SPRINT = RewiredAction.Sprint
    }
}
