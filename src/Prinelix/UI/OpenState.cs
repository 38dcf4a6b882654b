/*
 * Close and Closed share the value 0, so either name compares equal to the other.
 */
namespace Prinelix.UI
{
	public enum OpenState
	{
		Close = 0,
		Closed = Close,
		Open = 1,
		Reserved = 2
	}
}
