/*
 * General options panel with seven option buttons, for HUD info, crosshair, highlighting,
 * temperature units, tutorial, camera view mode and language, plus an ocean rotation slider.
 */
namespace Prinelix.UI
{
	public interface IGeneralMenuViewAdapter : IOptionsPanelView
	{		
		IOptionButtonViewAdapter HudInformationButton { get; }
		IOptionButtonViewAdapter CrosshairButton { get; }
		IOptionButtonViewAdapter HighlightingButton { get; }
		IOptionButtonViewAdapter TemperatureUnitsButton { get; }
		IOptionButtonViewAdapter TutorialButton { get; }
		IOptionButtonViewAdapter CameraViewModeButton { get; }	
		IOptionSliderViewAdapter OceanRotationSlider { get; }
		IOptionButtonViewAdapter LanguageButton { get; }
	}
}
