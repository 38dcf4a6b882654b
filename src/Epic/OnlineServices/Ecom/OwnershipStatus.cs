/*
 * Ownership states; NotOwned is 0, so an unset value reads as not owned.
 */
namespace Epic.OnlineServices.Ecom
{
	public enum OwnershipStatus
	{
		NotOwned,
		Owned
	}
}
