/*
 * Queueing presenter for skill notifications, which closes the generic base over the skill event
 * and presenter types.
 */
using Prinelix.Events;
using Prinelix.Utilities;
using Rewired;
using UnityEngine;

namespace Prinelix.UI
{
	public class SkillNotificationsPresenter : NotificationsPresenterBase<SkillNotification, NewNotificationEvent<SkillNotification>, SkillNotificationPresenter>
	{
	}
}
