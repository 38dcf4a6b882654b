/*
 * Scroll view adapter with a content transform and settable normalized horizontal and vertical
 * positions.
 */
using Prinelix.UI;
using UnityEngine;

namespace Prinelix.UI
{
	public interface IScrollviewViewAdapter : IViewAdapter
	{
		#region Properties

		ITransformViewAdapter Content { get; }
		float NormalizedHorizontalPosition { get; set; }
		float NormalizedVerticalPosition { get; set; }

		#endregion
	}
}
