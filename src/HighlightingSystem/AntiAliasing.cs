/*
 * Anti-aliasing choices: QualitySettings is 0, followed by Disabled and three MSAA levels.
 */
namespace HighlightingSystem
{
	public enum AntiAliasing
	{
		QualitySettings,
		Disabled,
		MSAA2x,
		MSAA4x,
		MSAA8x
	}
}
