/*
 * Scrollbar adapter exposing a settable float Value.
 */
using Prinelix.UI;
using UnityEngine;

namespace Prinelix.UI
{
	public interface IScrollbarViewAdapter : IViewAdapter
	{
		#region Properties

		float Value { get; set; }

		#endregion
	}
}
