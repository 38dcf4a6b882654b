/*
 * Option panel contract: show, hide, apply, and return the categories container.
 */
using Prinelix.UI;
using UnityEngine;

namespace Prinelix.UI
{
	public interface IOptionPanel
	{
		#region Public Methods

		Transform GetCategoriesContainer();
		void Show();
		void Hide();
		void Apply();

		#endregion
	}
}
