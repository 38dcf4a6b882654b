// A storage that crafting and the hotkey bar take items from.
namespace Prinelix
{
    public interface ICraftStorage
    {
    }
}
