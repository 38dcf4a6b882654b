/*
 * View adapter for options panels that exposes a CategoriesContainer transform.
 */
using Prinelix.UI;
using UnityEngine;

namespace Prinelix.UI
{
	public interface IOptionsPanelView : IViewAdapter
	{
		#region Properties

		Transform CategoriesContainer { get; }

		#endregion
	}
}
