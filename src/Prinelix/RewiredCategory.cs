// Groups of Rewired map categories the player's controllers switch between (see RewiredMapCategory).
namespace Prinelix
{
    public static class RewiredCategory
    {
        /// <summary>
        /// Map categories of one player that the watch switches: while it is looked at only the watch's map is on
        /// (its button, its modes), and the default map (moving, the menus' keys) is on again when it is put away.
        /// </summary>
        public static class PlayerMapFlags
        {
            public const int PhysicalPlayer = RewiredMapCategory.Watch;
            public const int PlayerUI = RewiredMapCategory.Default;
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
