/*
 * Root view contract: a Transform, a read-only Visible flag, a settable Enabled flag, Show and
 * Hide methods, and ShowView and HideView events.
 */
using UnityEngine;

namespace Prinelix.UI
{
	public interface IViewAdapter
	{
		#region Properties

		Transform transform { get; }
		bool Visible { get; }
		bool Enabled { get; set; }
		void Show();
		void Hide();

		#endregion

		#region Events

		event EmptyEventHandler ShowView;
		event EmptyEventHandler HideView;

		#endregion
	}
}
