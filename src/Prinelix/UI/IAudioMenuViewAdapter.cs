/*
 * Audio options panel that exposes six volume sliders: master, music, environment, effects, voice
 * and UI.
 */
namespace Prinelix.UI
{
	public interface IAudioMenuViewAdapter : IOptionsPanelView
	{
		ISliderViewAdapter MasterVolumeSlider { get; }
		ISliderViewAdapter MusicVolumeSlider { get; }
		ISliderViewAdapter EnvironmentVolumeSlider { get; }
		ISliderViewAdapter EffectsVolumeSlider { get; }
		ISliderViewAdapter VoiceVolumeSlider { get; }
		ISliderViewAdapter UiVolumeSlider { get; }
	}
}
