// The game's names for the "on" value of the toggle-radial-menus input option (InputSettings.ToggleRadialMenus): the
// menus toggle open with one press instead of staying open only while the key is held.
namespace Prinelix.UI
{
	public static class ToggleRadialMenus
	{
		public const Quality_OFF_ON Yes = Quality_OFF_ON.ON;
	}

	public static class ToggleRadialMenusPref
	{
		public const Quality_OFF_ON Enable = Quality_OFF_ON.ON;
	}
}
