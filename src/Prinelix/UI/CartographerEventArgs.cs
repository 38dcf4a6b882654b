/*
 * Holds one count, the number of maps inserted, in a public field.
 */
namespace Prinelix.UI
{
	public class CartographerEventArgs
	{
		public int MapsInserted;
	}
}
