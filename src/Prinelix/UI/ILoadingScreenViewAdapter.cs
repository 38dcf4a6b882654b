/*
 * Loading screen view exposing two labels, one for status text and one for hints.
 */
using Prinelix.UI;

namespace Prinelix.UI
{
	public interface ILoadingScreenViewAdapter : IViewAdapter
	{
		#region Properties

		ILabelViewAdapter LoadingStatusLabel { get; }
		ILabelViewAdapter HintLabel { get; }

		#endregion
	}
}
