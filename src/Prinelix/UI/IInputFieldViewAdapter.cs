/*
 * Text input adapter: Text can be set from code, ValueChanged and KeyDown pass a string through
 * InputFieldEventHandler, and Select lets code select the field.
 */
using Prinelix.UI;
using UnityEngine;

namespace Prinelix.UI
{
	public interface IInputFieldViewAdapter : IViewAdapter
	{
		#region Properties

		string Text { get; set; }

		#endregion

		#region Events

		event InputFieldEventHandler ValueChanged;
		event InputFieldEventHandler KeyDown;

		#endregion

		#region Public Methods

		void Select();

		#endregion
	}
}
