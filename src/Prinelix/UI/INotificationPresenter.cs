/*
 * Presents one notification type; because TNotification is declared 'in', a presenter for a base
 * notification type can be used wherever a presenter for a derived type is expected.
 */
namespace Prinelix.UI
{
	public interface INotificationPresenter<in TNotification> where TNotification : NotificationBase
	{
		#region Public Methods

		void Initialize(TNotification notification);
		float Show_Yieldable();
		float Hide_Yieldable();
		void ForceHide();

		#endregion
	}
}
