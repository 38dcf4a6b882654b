/*
 * Two metrics account id kinds, with values 0 and 1.
 */
namespace Epic.OnlineServices.Metrics
{
	public enum MetricsAccountIdType
	{
		Epic,
		External
	}
}
