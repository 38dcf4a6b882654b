// The game's view adapter contract for a button that shows a text label (ULabelButtonViewAdapter, TMPLabelButtonViewAdapter).
using UnityEngine;

namespace Prinelix.UI
{
	/// <summary>
	/// A button with a label: Text and Color belong to the label, clicks and selection to the button.
	/// </summary>
	public interface ILabelButtonViewAdapter : ILabelViewAdapter, IButtonViewAdapter
	{
		#region Properties

		/// <summary>
		/// Both bases declare Color; this one settles it for the label.
		/// </summary>
		new Color Color { get; set; }

		#endregion
	}
}
