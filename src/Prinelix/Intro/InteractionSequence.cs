/*
 * Intro interaction steps in declared order, from CheckSystems = 0 to TakeOff = 5.
 */
namespace Prinelix.Intro
{
	public enum InteractionSequence
	{
		CheckSystems,
		StartEngine,
		CloseCockpit,
		EngageRail,
		EngageEngine,
		TakeOff
	}
}
