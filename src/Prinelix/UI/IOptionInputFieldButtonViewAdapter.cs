/*
 * Option row holding a list of input field buttons; CreateButton returns a new one, and
 * SetNavigation takes no arguments.
 */
using System.Collections.Generic;

namespace Prinelix.UI
{
	public interface IOptionInputFieldButtonViewAdapter : IOptionWidgetViewAdapter, ISelectableViewAdapter, IViewAdapter
	{
		#region Properties

		IList<IInputFieldButtonViewAdapter> Buttons { get; }

		#endregion

		#region Public Methods

		IInputFieldButtonViewAdapter CreateButton();
		void SetNavigation();

		#endregion
	}
}
