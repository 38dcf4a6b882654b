// The input actions that a replicated user reads (Crafting/User.cs), by the game's Rewired action ids.
namespace Renmelia.Replication
{
    public static class Controls
    {
        /// <summary>
        /// Primary uses the held item; secondary charges or aims it (the same buttons as Buttons.PRIMARY
        /// and Buttons.PRIMARY_ALT).
        /// </summary>
        public enum Action
        {
            Action_Primary = Prinelix.RewiredAction.Use_Item,
            Action_Secondary = Prinelix.RewiredAction.Drag_Item
        }
    }
}
