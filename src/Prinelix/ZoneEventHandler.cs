/*
 * Delegate type for handlers that take one Zone and return nothing.
 */
namespace Prinelix
{
	public delegate void ZoneEventHandler(Zone zone);
}
