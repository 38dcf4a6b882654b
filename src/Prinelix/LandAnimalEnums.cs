/*
 * Enumerations for land animal behaviour states, species and terrain types; each starts at zero.
 */
namespace Prinelix
{
	public enum LandAnimalState
	{
	  Idle,
	  Explore,
	  AttackStance,
	  Flee,
	  Hide,
	  Chase,
	  Dying,
	  Climb,
	}

	public enum LandSpecies
	{
		None,
		Snake,
		Boar,
		Crab,
	}

	public enum LandType
	{
		Ground,
		Water,
	}
}
