/*
 * Header object exposing its Transform, a label and a container adapter for subheadings.
 */
using UnityEngine;

namespace Prinelix.UI
{
	public interface IInputMapCategoryHeader
	{
		#region Properties

		Transform transform { get; }
		ILabelViewAdapter Label { get; }
		IGameObjectViewAdapter SubheadingsContainer { get; }

		#endregion
	}
}
