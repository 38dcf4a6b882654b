/*
 * Button adapter that also carries a type, either Add or ReassignOrRemove, an info object and
 * display text.
 */
using Prinelix.UI;
using UnityEngine;

namespace Prinelix.UI
{
	public interface IInputFieldButtonViewAdapter : IButtonViewAdapter
	{
		#region Properties

		InputFieldButtonType Type { get; set; }
		InputFieldButtonInfo Info { get; set; }
		string Text { get; set; }

		#endregion
	}
}
