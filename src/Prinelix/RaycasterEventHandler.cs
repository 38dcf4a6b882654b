/*
 * Callback signature that takes one IBase argument and returns nothing.
 */
namespace Prinelix
{
	public delegate void RaycasterEventHandler(IBase obj);
}
