// The game's marker for scene singletons that SaveManager saves under "Persistent", keyed by their type name.
namespace Prinelix
{
	public interface IPersistentSaveable : ISaveable
	{
	}
}
