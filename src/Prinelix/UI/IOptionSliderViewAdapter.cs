/*
 * Slider option row; both IOptionWidgetViewAdapter and ISliderViewAdapter declare Text, and
 * redeclaring it with new removes the ambiguity when it is used through this interface.
 */
namespace Prinelix.UI
{
	public interface IOptionSliderViewAdapter : IOptionWidgetViewAdapter, ISelectableViewAdapter, IViewAdapter, ISliderViewAdapter
	{
		#region Public methods

		void Refresh();

		new string Text { get; set; }

		#endregion
	}
}
