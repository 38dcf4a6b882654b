/*
 * Marks a UI element that exposes Close so that callers can shut it.
 */
namespace Prinelix.UI
{
	public interface ICloseOnFallthrough
	{
		void Close();
	}
}
