/*
 * Whether a session attribute is advertised; DontAdvertise is 0 and therefore the default.
 */
namespace Epic.OnlineServices.Sessions
{
	public enum SessionAttributeAdvertisementType
	{
		DontAdvertise,
		Advertise
	}
}
