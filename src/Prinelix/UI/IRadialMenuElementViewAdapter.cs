/*
 * Radial slice view that pairs a SelectableBase with a filled image adapter.
 */
using UnityEngine.Events;

namespace Prinelix.UI
{
	public interface IRadialMenuElementViewAdapter
	{
		#region Properties

		SelectableBase Selectable { get; }
		IFilledImageViewAdapter Image { get; }

		#endregion
	}
}
