/*
 * Radial menu element over a list of models, where TModel is a reference type implementing
 * IRadialMenuModel; SelectedValue can be null since TModel is a class.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Prinelix.UI
{
	public interface IRadialMenuElement<TModel> where TModel : class, IRadialMenuModel
	{
		#region Properties

		Transform transform { get; }
		TModel SelectedValue { get; }

		#endregion

		#region Public Methods

		void Initialize(IList<TModel> data);

		void Enter();
		void Exit();
		bool NavigateLeft();
		bool NavigateRight();

		#endregion
	}
}
