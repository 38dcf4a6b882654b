/*
 * Option button that picks one entry from a read-only list of IOptionElementData supplied through
 * Initialize. The selection is exposed as an index, an element and a text, and SelectionChanged
 * passes the button itself to each handler.
 */
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace Prinelix.UI
{
	public interface IOptionButtonViewAdapter : IOptionWidgetViewAdapter, ISelectableViewAdapter, IViewAdapter, IButtonViewAdapter
	{
		#region Properties

		IReadOnlyList<IOptionElementData> Elements { get; }
		IOptionElementData SelectedElement { get; }
		int SelectedIndex { get; set; }
		string SelectedText { get; set; }

		#endregion

		#region Public methods

		void Initialize(IEnumerable<IOptionElementData> items);
		event Action<IOptionButtonViewAdapter> SelectionChanged;

		#endregion
	}
}
