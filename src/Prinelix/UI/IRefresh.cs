/*
 * Refresh hook that takes a RefreshUIMode: Clear, Refresh or Destroy.
 */
namespace Prinelix.UI
{
	public interface IRefresh
	{
		#region Public Methods

		void Refresh(RefreshUIMode mode);

		#endregion
	}
}
