/*
 * Destroy delay levels with the explicit values 0, 10 and 30; the default is NOW.
 */
namespace Renmelia
{
	public enum DestroyDelay
	{
		NOW = 0,
		SAFE = 10,
		LATE = 30
	}
}
