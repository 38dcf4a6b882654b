/*
 * Screen corners for notifications, from TopLeft at 0 to BottomRight at 3.
 */
namespace Epic.OnlineServices.UI
{
	public enum NotificationLocation
	{
		TopLeft,
		TopRight,
		BottomLeft,
		BottomRight
	}
}
