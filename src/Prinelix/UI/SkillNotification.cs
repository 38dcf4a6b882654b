/*
 * Wraps another notification and raises it as a SkillNotification event, reaching presenters that
 * listen for that type, such as SkillNotificationsPresenter.
 */
using Prinelix.Events;

namespace Prinelix.UI
{
	public class SkillNotification : NotificationDecoratorBase
	{
		public SkillNotification(NotificationBase notification) : base(notification)
		{

		}

		public override void Raise()
		{
			EventManager.RaiseEvent(new NewNotificationEvent<SkillNotification>(this));
		}
	}
}
