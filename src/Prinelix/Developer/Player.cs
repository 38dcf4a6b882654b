// Local player slots by number, as Rewired ids them (player one is id 0).
namespace Prinelix.Developer
{
	public enum Player
	{
		One = 0,
		Two = 1,
		Three = 2,
		Four = 3
	}
}
