/*
 * Model for radial menu entries that supplies a display name and a description string.
 */
namespace Prinelix.UI
{
	public interface IRadialMenuModel
	{
		#region Public Methods

		string GetDisplayName();
		string GetDescription();

		#endregion
	}
}
