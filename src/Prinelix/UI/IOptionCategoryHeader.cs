/*
 * Category header with a label, an ElementsContainer transform and a settable integer Id.
 */
using UnityEngine;

namespace Prinelix.UI
{
	public interface IOptionCategoryHeader
	{
		#region Properties

		Transform transform { get; }
		ILabelViewAdapter Label { get; }
		Transform ElementsContainer { get; }
		int Id { get; set; }

		#endregion
	}
}
