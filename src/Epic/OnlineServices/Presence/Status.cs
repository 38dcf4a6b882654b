/*
 * Presence states from Offline at 0 to DoNotDisturb at 4; Offline is the default.
 */
namespace Epic.OnlineServices.Presence
{
	public enum Status
	{
		Offline,
		Online,
		Away,
		ExtendedAway,
		DoNotDisturb
	}
}
