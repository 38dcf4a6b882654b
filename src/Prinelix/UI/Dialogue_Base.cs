/*
 * Dialogue button layout, icon and type choices. None is 0 for icons but the last value for
 * buttons.
 */
using Prinelix.UI;

namespace Prinelix.UI
{
	public enum DialogueButton
	{
		Ok,
		OkCancel,
		YesNo,
		YesNoCancel,
		Custom,
		None
	}

	public enum DialogueIcon
	{
		None,
		Information,
		Warning
	}

	public enum DialogueType
	{
		Base,
		Input
	}
}
