/*
 * Slider adapter with a caption, separate value text and a float Value; ValueChanged is raised
 * through FloatEventHandler.
 */
using Prinelix.UI;
using UnityEngine.Events;

namespace Prinelix.UI
{
	public interface ISliderViewAdapter : IViewAdapter
	{
		#region Properties

		string Text { get; set; }
		string ValueText { get; set; }
		float Value { get; set; }

		#endregion

		#region Events

		event FloatEventHandler ValueChanged;

		#endregion
	}
}
