/*
 * Event payload carrying one notification. The type argument selects the listeners, since each
 * presenter subscribes to one closed event type.
 */
using Prinelix.Events;

namespace Prinelix.UI
{
	public class NewNotificationEvent<TNotification> : IEvent where TNotification : NotificationBase
	{
		public TNotification Notification
		{
			get { return _notification; }
		}
		private readonly TNotification _notification;

		public NewNotificationEvent(TNotification notification)
		{
			_notification = notification;
		}
	}
}
