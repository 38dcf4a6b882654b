/*
 * Receives loading progress as a float through UpdateProgress; no range is fixed here.
 */
namespace Prinelix.UI
{
	public interface ILoadingProgressView
	{
		#region Public Methods

		void UpdateProgress(float progress);

		#endregion
	}
}
