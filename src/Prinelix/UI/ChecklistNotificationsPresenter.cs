/*
 * Binds checklist notifications and their events to ChecklistController through the generic
 * presenter base.
 */
namespace Prinelix.UI
{
  public class ChecklistNotificationsPresenter : NotificationsPresenterBase<ChecklistNotification, NewNotificationEvent<ChecklistNotification>, ChecklistController>
  {
  }
}
