/*
 * Two camera modes; First is zero, so it is the default.
 */
namespace Prinelix
{
	public enum PlayerCameraMode
	{
		First,
		Third,
	}
}
