/*
 * Shop item categories: Durable is 0, Consumable is 1 and Other is 2.
 */
namespace Epic.OnlineServices.Ecom
{
	public enum EcomItemType
	{
		Durable,
		Consumable,
		Other
	}
}
