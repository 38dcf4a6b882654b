/*
 * Crosshair states for the HUD: DEFAULT (0) or INTERACTING (1).
 */
namespace Prinelix.UI
{
	public enum HudCrosshair
	{
		DEFAULT,
		INTERACTING,
	}
}
