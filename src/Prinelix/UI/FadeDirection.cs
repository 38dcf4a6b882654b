/*
 * Fade direction, and whether a fade is solid or custom.
 */
namespace Prinelix.UI
{
	public enum FadeDirection
	{
		In,
		Out
	}

	public enum FadeMode
	{
		Solid,
		Custom
	}
}
