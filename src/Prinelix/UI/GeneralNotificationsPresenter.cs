/*
 * Binds localized notifications and their events to GeneralNotificationPresenter via the generic
 * base.
 */
namespace Prinelix.UI
{
  public class GeneralNotificationsPresenter : NotificationsPresenterBase<LocalizedNotification, NewNotificationEvent<LocalizedNotification>, GeneralNotificationPresenter>
  {
  }
}
