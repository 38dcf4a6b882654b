/*
 * Per-notification presenter for skill notifications; all behavior is inherited, and the view is
 * typed as USkillNotificationViewAdapter.
 */
using Prinelix.Events;
using Prinelix.Utilities;
using MEC;
using UnityEngine;
using UnityEngine.Events;

namespace Prinelix.UI
{
	public class SkillNotificationPresenter : NotificationPresenterBase<SkillNotification, USkillNotificationViewAdapter>
	{
	}
}
