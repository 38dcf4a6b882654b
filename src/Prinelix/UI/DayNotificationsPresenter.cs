/*
 * Notification presenter for day notifications, with a helper that posts one.
 */
using static Prinelix.Player;

namespace Prinelix.UI
{
  public class DayNotificationsPresenter : NotificationsPresenterBase<DayNotification, NewNotificationEvent<DayNotification>, DayNotificationPresenter>
  {
    /// <summary>
    /// Wraps a plain Notification with Immediate priority and an 8 s duration, using the day count
    /// as message text; for example, 3 becomes "3".
    /// </summary>
    public void NewDayNotification(int days)
    {
      var notification = new DayNotification(new Notification()
      {
        Priority = NotificationPriority.Immediate,
        Duration = 8f,
        MessageText = days.ToString()
      }
      );

      notification.Raise();
    }
  }
}
