/*
 * Modes passed to IRefresh.Refresh; Clear is zero and so the default.
 */
namespace Prinelix.UI
{
	public enum RefreshUIMode
	{
		Clear,
		Refresh,
		Destroy
	}
}
