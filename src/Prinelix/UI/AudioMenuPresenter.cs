// The game's audio options panel: one volume slider per mixer channel, written to Options.AudioSettings on Apply.
using UnityEngine;

namespace Prinelix.UI
{
	/// <summary>
	/// Audio options panel. The sliders start from the saved volumes each time the panel is shown;
	/// moving one marks the options dirty, and Apply stores all six volumes and saves the options,
	/// after which AudioManager applies them to the mixer.
	/// </summary>
	public class AudioMenuPresenter : MonoBehaviour, IOptionPanel
	{
		[SerializeField]
		private OptionsMenuPresenter _optionsMenuPresenter;

		private IAudioMenuViewAdapter _view;

		public void Initialize(IAudioMenuViewAdapter view)
		{
			_view = view;
		}

		public Transform GetCategoriesContainer()
		{
			return _view.CategoriesContainer;
		}

		public void Show()
		{
			// Returning when already visible keeps the handlers from being wired twice.
			if (_view.Visible)
			{
				return;
			}

			_view.Show();
			_optionsMenuPresenter.SetApplyButtonEvent(AudioMenuApplyButton_Click);

			// Values are set before the handlers are wired, so loading them does not mark the
			// options dirty.
			SetControlsSelections(global::Options.AudioSettings);
			WireControlEvents();
		}

		public void Hide()
		{
			if (_view.Visible)
			{
				_view.Hide();
				UnwireControlEvents();
			}
		}

		public void Apply()
		{
			AudioMenuApplyButton_Click(null);
		}

		private void SetControlsSelections(AudioSettings settings)
		{
			SetSlider(_view.MasterVolumeSlider, settings.MasterVolume);
			SetSlider(_view.MusicVolumeSlider, settings.MusicVolume);
			SetSlider(_view.EnvironmentVolumeSlider, settings.EnvironmentVolume);
			SetSlider(_view.EffectsVolumeSlider, settings.EffectsVolume);
			SetSlider(_view.VoiceVolumeSlider, settings.VoiceVolume);
			SetSlider(_view.UiVolumeSlider, settings.UIVolume);
		}

		private void WireControlEvents()
		{
			_view.MasterVolumeSlider.ValueChanged += MasterVolumeSlider_Changed;
			_view.MusicVolumeSlider.ValueChanged += MusicVolumeSlider_Changed;
			_view.EnvironmentVolumeSlider.ValueChanged += EnvironmentVolumeSlider_Changed;
			_view.EffectsVolumeSlider.ValueChanged += EffectsVolumeSlider_Changed;
			_view.VoiceVolumeSlider.ValueChanged += VoiceVolumeSlider_Changed;
			_view.UiVolumeSlider.ValueChanged += UiVolumeSlider_Changed;
		}

		private void UnwireControlEvents()
		{
			_view.MasterVolumeSlider.ValueChanged -= MasterVolumeSlider_Changed;
			_view.MusicVolumeSlider.ValueChanged -= MusicVolumeSlider_Changed;
			_view.EnvironmentVolumeSlider.ValueChanged -= EnvironmentVolumeSlider_Changed;
			_view.EffectsVolumeSlider.ValueChanged -= EffectsVolumeSlider_Changed;
			_view.VoiceVolumeSlider.ValueChanged -= VoiceVolumeSlider_Changed;
			_view.UiVolumeSlider.ValueChanged -= UiVolumeSlider_Changed;
		}

		private void AudioMenuApplyButton_Click(object sender)
		{
			AudioSettings settings = global::Options.AudioSettings;
			settings.MasterVolume = Mathf.Clamp01(_view.MasterVolumeSlider.Value);
			settings.MusicVolume = Mathf.Clamp01(_view.MusicVolumeSlider.Value);
			settings.EnvironmentVolume = Mathf.Clamp01(_view.EnvironmentVolumeSlider.Value);
			settings.EffectsVolume = Mathf.Clamp01(_view.EffectsVolumeSlider.Value);
			settings.VoiceVolume = Mathf.Clamp01(_view.VoiceVolumeSlider.Value);
			settings.UIVolume = Mathf.Clamp01(_view.UiVolumeSlider.Value);

			// Saving clears the dirty flag, which raises OptionsAppliedEvent for the mixer.
			_optionsMenuPresenter.Save();
		}

		private void MasterVolumeSlider_Changed(float value) { SliderChanged(_view.MasterVolumeSlider, value); }
		private void MusicVolumeSlider_Changed(float value) { SliderChanged(_view.MusicVolumeSlider, value); }
		private void EnvironmentVolumeSlider_Changed(float value) { SliderChanged(_view.EnvironmentVolumeSlider, value); }
		private void EffectsVolumeSlider_Changed(float value) { SliderChanged(_view.EffectsVolumeSlider, value); }
		private void VoiceVolumeSlider_Changed(float value) { SliderChanged(_view.VoiceVolumeSlider, value); }
		private void UiVolumeSlider_Changed(float value) { SliderChanged(_view.UiVolumeSlider, value); }

		private void SliderChanged(ISliderViewAdapter slider, float value)
		{
			SetValueText(slider, value);
			_optionsMenuPresenter.SetDirtySettings();
		}

		private static void SetSlider(ISliderViewAdapter slider, float value)
		{
			slider.Value = value;
			SetValueText(slider, value);
		}

		/// <summary>
		/// Shows the volume as a whole percentage, 0.5 as "50%".
		/// </summary>
		private static void SetValueText(ISliderViewAdapter slider, float value)
		{
			slider.ValueText = Mathf.RoundToInt(Mathf.Clamp01(value) * 100f) + "%";
		}
	}
}
