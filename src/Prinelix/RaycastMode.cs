/*
 * Two modes, Collider and Rigidbody; Collider is zero and the default.
 */
namespace Prinelix
{
	public enum RaycastMode
	{
		Collider,
		Rigidbody,
	}
}
