/*
 * Event telling listeners to freeze notifications or, with false, release them.
 */
using Prinelix.Events;

namespace Prinelix.UI
{
  public class FreezeNotificationsEvent : IEvent
  {
    public readonly bool Freeze;
    public FreezeNotificationsEvent(bool freeze)
    {
      Freeze = freeze;
    }
  }
}
