/*
 * Five radial element kinds for the quick crafter; Base is zero and so the default.
 */
namespace Prinelix.UI
{
	public enum QuickCrafterRadialElementType
	{
		Base,
		Repeat,
		Pile,
		Standard,
		Previous
	}
}
