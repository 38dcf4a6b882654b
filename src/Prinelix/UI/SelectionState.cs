/*
 * Four selection states for a selectable; Normal is zero and so the default.
 */
namespace Prinelix.UI
{
	public enum SelectionState
	{
		Normal,
		Highlighted,
		Pressed,
		Disabled,
	}
}
