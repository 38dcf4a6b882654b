/*
 * Describes the input options panel as a factory for its rows: each Create method takes the
 * category header the new widget belongs under and returns a button, slider, subheader, input
 * field or layout image. Destroy methods exist for buttons, sliders and input fields, but none for
 * subheaders or layout images, and SetNavigation receives the list of category headers.
 */
using Prinelix.UI;
using System.Collections.Generic;
using UnityEngine;

namespace Prinelix.UI
{
	public interface IInputMenuViewAdapter : IOptionsPanelView
	{
		#region Properties

		IScrollviewViewAdapter Scrollview { get; }
		ILabelButtonViewAdapter DefaultButton { get; }

		#endregion

		#region Public Methods

		IOptionButtonViewAdapter CreateInputOptionButton(IOptionCategoryHeader header);
		IOptionSliderViewAdapter CreateInputOptionSlider(IOptionCategoryHeader header);
		IInputMapCategoryHeader CreateInputCategorySubheader(IOptionCategoryHeader header);
		IOptionInputFieldButtonViewAdapter CreateInputField(IOptionCategoryHeader header);
		ISelectableViewAdapter CreateControllerLayoutImage(IOptionCategoryHeader header);

		void DestroyInputOptionButtons();
		void DestroyInputOptionSliders();
		void DestroyInputFields();

		void SetNavigation(IList<IOptionCategoryHeader> categories);

		#endregion
	}
}
