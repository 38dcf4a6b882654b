// Groups of Rewired map categories the player's controllers switch between (see RewiredMapCategory).
namespace Prinelix
{
    public static class RewiredCategory
    {
        /// <summary>
        /// Map categories of one player: moving the body in the world, or working the player's menus.
        /// </summary>
        public static class PlayerMapFlags
        {
            public const int PhysicalPlayer = RewiredMapCategory.Default;
            public const int PlayerUI = RewiredMapCategory.Inventory;
        }
    }

    /// <summary>
    /// Map categories by what the actions in them do: interacting with the world, or the menus.
    /// </summary>
    public enum RewiredActionCategory
    {
        INTERACTION = RewiredMapCategory.Default,
        UI = RewiredMapCategory.Menu
    }
}
