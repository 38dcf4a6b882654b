/*
 * Menu panel contract tied to a Rewired Player: SetInput supplies the player because Input has no
 * setter of its own, and the panel can return or select its first button.
 */
using Prinelix.UI;
using Rewired;

namespace Prinelix.UI
{
	using Player = global::Rewired.Player;
	public interface IMenuPanel
	{
		#region Properties

		bool Active { get; }
		Player Input { get; }

		#endregion

		#region Public Methods

		void SetInput(Player input);

		#endregion

		#region Public Methods

		IButtonViewAdapter GetFirstButton();
		void SelectFirstButton();

		#endregion
	}
}
