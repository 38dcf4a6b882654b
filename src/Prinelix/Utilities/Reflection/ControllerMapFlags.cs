// Rewired map categories of the menus: the basic menu maps, and the maps of a dialog that takes
// all input (see RewiredMapCategory).
namespace Prinelix.Utilities.Reflection
{
    public static class ControllerMapFlags
    {
        public const int BasicUI = RewiredMapCategory.Menu;
        public const int ChatUI = RewiredMapCategory.Dialogue;
    }
}
