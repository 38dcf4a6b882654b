/*
 * Text label adapter whose string and Color can be read and set.
 */
using UnityEngine;

namespace Prinelix.UI
{
	public interface ILabelViewAdapter : IViewAdapter
	{
		#region Properties

		string Text { get; set; }
		Color Color { get; set; }

		#endregion
	}
}
