/*
 * Base for option rows: a selectable view with a settable Text and a tooltip string from
 * GetTooltip.
 */
using UnityEngine;

namespace Prinelix.UI
{
	public interface IOptionWidgetViewAdapter : ISelectableViewAdapter, IViewAdapter
	{
		#region Properties

		string Text { get; set; }

		#endregion

		#region Public methods

		string GetTooltip();

		#endregion
	}
}
