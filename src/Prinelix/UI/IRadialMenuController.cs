/*
 * Radial menu control with Show, Hide and an OpenState that reports whether the menu is open.
 */
using UnityEngine;

namespace Prinelix.UI
{
	public interface IRadialMenuController
	{
		#region Properties

		OpenState Open { get; }

		#endregion

		#region Public Methods

		void Show();
		void Hide();

		#endregion
	}
}
