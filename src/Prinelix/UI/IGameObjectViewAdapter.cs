/*
 * Exposes only an Active flag, which can be read and set.
 */
namespace Prinelix.UI
{
	public interface IGameObjectViewAdapter
	{
		bool Active { get; set; }
	}
}
