/*
 * Four navigation directions; Left is zero and so the default.
 */
namespace Prinelix.UI
{
	public enum NavigationDirection
	{
		Left,
		Right,
		Up,
		Down
	}
}
