/*
 * Input field button kind, Add or ReassignOrRemove, plus a delegate that carries a string value.
 */
namespace Prinelix.UI
{
	public enum InputFieldButtonType
	{
		Add,
		ReassignOrRemove
	}

	public delegate void InputFieldEventHandler(string value);
}
