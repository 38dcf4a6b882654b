/*
 * Choices of button set for an options panel, with or without Default.
 */
namespace Prinelix.UI
{
	public enum OptionsPanelButtons
	{
		ApplyReset,
		DefaultApplyReset
	}
}
