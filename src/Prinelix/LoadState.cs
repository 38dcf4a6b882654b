/*
 * Three load states; Idle is zero, so it is the default value.
 */
namespace Prinelix
{
	public enum LoadState
	{
		Idle,
		Loading,
		Loaded,
	}
}
