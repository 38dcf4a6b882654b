// The mark of a game event that EventManager raises to the listeners of its type.
namespace Prinelix.Events
{
    public interface IEvent
    {
    }
}
