// The game's names for the two values of the toggle-radial-menus input option (InputSettings.ToggleRadialMenus): the
// menus either toggle open with one press or stay open only while the key is held.
namespace Prinelix.UI
{
	public static class ToggleRadialMenus
	{
		public const Quality_OFF_ON Yes = Quality_OFF_ON.ON;
		public const Quality_OFF_ON No = Quality_OFF_ON.OFF;
	}

	public static class ToggleRadialMenusPref
	{
		public const Quality_OFF_ON Enable = Quality_OFF_ON.ON;
		public const Quality_OFF_ON Disable = Quality_OFF_ON.OFF;
	}
}
