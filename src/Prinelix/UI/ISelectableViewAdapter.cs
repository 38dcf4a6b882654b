/*
 * Selectable view with an Interactable flag; Selected, MouseEnter and MouseLeave each pass the
 * adapter itself to their handlers.
 */
using System;

namespace Prinelix.UI
{
	public interface ISelectableViewAdapter : IViewAdapter
	{
		#region Properties

		bool Interactable { get; set; }

		#endregion

		#region Events

		event Action<ISelectableViewAdapter> Selected;
		event Action<ISelectableViewAdapter> MouseEnter;
		event Action<ISelectableViewAdapter> MouseLeave;

		#endregion
	}
}
