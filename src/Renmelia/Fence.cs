/*
 * Fence stages, from Shark at 0 to FinishLoading at 5.
 */
namespace Renmelia
{
	public enum Fence
	{
		Shark,
		Eel,
		GiantSquid,
		Ship,
		ProcessLoading,
		FinishLoading
	}
}
