/*
 * Priorities run Low 0, Normal 1 and High 2, with Immediate set apart at 256.
 */
namespace Prinelix.UI
{
	public enum NotificationPriority
	{
		Low,
		Normal,
		High,
		Immediate = 256
	}
}
