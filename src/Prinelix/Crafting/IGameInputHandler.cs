/*
 * An input handler receives its controller through Initialize and is then polled through
 * CheckInput.
 */
namespace Prinelix.Crafting
{
	public interface IGameInputHandler
	{
		void Initialize(IGameInputController controller);
		void CheckInput();
	}
}
