/*
 * Wraps another notification and raises it under its own event type, so it reaches only listeners
 * registered for DayNotification events.
 */
using Prinelix.Events;

namespace Prinelix.UI
{
	public class DayNotification : NotificationDecoratorBase
	{
		public DayNotification(NotificationBase notification) : base(notification)
		{

		}

		public override void Raise()
		{
			EventManager.RaiseEvent(new NewNotificationEvent<DayNotification>(this));
		}
	}
}
