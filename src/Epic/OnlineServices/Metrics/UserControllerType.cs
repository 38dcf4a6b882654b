/*
 * Controller kinds for metrics; Unknown is 0 and therefore the default.
 */
namespace Epic.OnlineServices.Metrics
{
	public enum UserControllerType
	{
		Unknown,
		MouseKeyboard,
		GamepadControl,
		TouchControl
	}
}
