// The game's Rewired action ids that the fire lighting handler reads (see Prinelix.RewiredAction).
namespace Zentania.Input
{
    /// <summary>
    /// Actions of the fire lighting map: the two alternating rod actions, and the actions that
    /// stop lighting (cancel, jump, leaving the object). Leaving the object has no action of its
    /// own in RewiredAction; its id is one that RewiredAction leaves free.
    /// </summary>
    public static class GameAction
    {
        public const int FIRE_ROD_LIGHT_LEFT = Prinelix.RewiredAction.Fire_Lighting_Action_1;
        public const int FIRE_ROD_LIGHT_RIGHT = Prinelix.RewiredAction.Fire_Lighting_Action_2;
        public const int CANCEL = Prinelix.RewiredAction.UI_Cancel;
        public const int JUMP = Prinelix.RewiredAction.Jump;
        public const int CHARACTER_EXIT_OBJECT = 38;
    }
}
