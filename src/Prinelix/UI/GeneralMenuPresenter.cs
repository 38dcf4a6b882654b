// The game's general options panel: HUD information, crosshair, highlighting, temperature units, tutorial, camera view,
// ocean rotation and language, written to Options.GeneralSettings on Apply.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Prinelix.Language;
using UnityEngine;
using Prinelix.Utilities;

namespace Prinelix.UI
{
	/// <summary>
	/// General options panel. Each option button lists the members of its enum in declaration
	/// order, so a button's selected index is the enum value. The language button lists the
	/// languages the localization knows; the saved language path changes only when that button
	/// was changed.
	/// </summary>
	public class GeneralMenuPresenter : MonoBehaviour, IOptionPanel
	{
		[SerializeField]
		private OptionsMenuPresenter _optionsMenuPresenter;

		private IGeneralMenuViewAdapter _view;

		private List<Prinelix.Language.Language> _languages = new List<Prinelix.Language.Language>();

		private bool _languageChanged;

		public Transform GetCategoriesContainer()
		{
			return _view.CategoriesContainer;
		}

		public void Initialize(IGeneralMenuViewAdapter view)
		{
			_view = view;
			PopulateControls();
		}

		public void Show()
		{
			// Returning when already visible keeps the handlers from being wired twice.
			if (_view.Visible)
			{
				return;
			}

			_view.Show();
			_optionsMenuPresenter.SetApplyButtonEvent(GeneralMenuApplyButton_Click);
			PopulateLanguages();
			// Selections are set before the handlers are wired, so loading them does not mark the
			// options dirty.
			SetControlsSelections(global::Options.GeneralSettings);
			_languageChanged = false;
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
			GeneralMenuApplyButton_Click(null);
		}

		private void PopulateControls()
		{
			_view.HudInformationButton.Initialize(GetElements<Quality_HUDInformation>());
			_view.CrosshairButton.Initialize(GetElements<Quality_OFF_ON>());
			_view.HighlightingButton.Initialize(GetElements<Quality_OFF_ON>());
			_view.TemperatureUnitsButton.Initialize(GetElements<Temperature>());
			_view.TutorialButton.Initialize(GetElements<Quality_OFF_ON>());
			_view.CameraViewModeButton.Initialize(GetElements<CameraViewMode>());
		}

		/// <summary>
		/// Lists the languages of the scene's localization; without one, only the saved language
		/// is listed.
		/// </summary>
		private void PopulateLanguages()
		{
			_languages.Clear();
			LocalizationHandler localization = SceneLocalization.Instance != null ? SceneLocalization.Instance.GetLocalization() : null;
			if (localization != null)
			{
				_languages.AddRange(localization.GetLanguages().Where(l => l != null).OrderBy(l => l.Name, StringComparer.OrdinalIgnoreCase));
			}

			string langPath = global::Options.GeneralSettings.LangPath;
			if (!string.IsNullOrEmpty(langPath) && FindLanguageIndex(langPath) == -1)
			{
				_languages.Add(new Prinelix.Language.Language(langPath, langPath, langPath));
			}

			_view.LanguageButton.Initialize(_languages.Select(l => (IOptionElementData)new OptionElementData(l.Name, "")).ToList());
		}

		private void SetControlsSelections(GeneralSettings settings)
		{
			_view.HudInformationButton.SelectedIndex = GetIndex(settings.HudInformation);
			_view.CrosshairButton.SelectedIndex = GetIndex(settings.ShowCrosshair);
			_view.HighlightingButton.SelectedIndex = GetIndex(settings.ShowHighlighting);
			_view.TemperatureUnitsButton.SelectedIndex = GetIndex(settings.Temperature);
			_view.TutorialButton.SelectedIndex = GetIndex(settings.Tutorial);
			_view.CameraViewModeButton.SelectedIndex = GetIndex(settings.CameraViewMode);
			_view.OceanRotationSlider.Value = settings.OceanRotationIntensity;
			SetOceanRotationText(settings.OceanRotationIntensity);
			_view.OceanRotationSlider.Refresh();

			int languageIndex = FindLanguageIndex(settings.LangPath);
			if (languageIndex != -1)
			{
				_view.LanguageButton.SelectedIndex = languageIndex;
			}
		}

		private void GeneralMenuApplyButton_Click(object sender)
		{
			GeneralSettings settings = global::Options.GeneralSettings;
			settings.HudInformation = GetValue<Quality_HUDInformation>(_view.HudInformationButton);
			settings.ShowCrosshair = GetValue<Quality_OFF_ON>(_view.CrosshairButton);
			settings.ShowHighlighting = GetValue<Quality_OFF_ON>(_view.HighlightingButton);
			settings.Temperature = GetValue<Temperature>(_view.TemperatureUnitsButton);
			settings.Tutorial = GetValue<Quality_OFF_ON>(_view.TutorialButton);
			settings.CameraViewMode = GetValue<CameraViewMode>(_view.CameraViewModeButton);
			settings.OceanRotationIntensity = Mathf.Clamp01(_view.OceanRotationSlider.Value);

			// The language is stored only when the player picked one, so an empty path keeps
			// following the system language.
			int languageIndex = _view.LanguageButton.SelectedIndex;
			if (_languageChanged && languageIndex >= 0 && languageIndex < _languages.Count)
			{
				settings.LangPath = _languages[languageIndex].Path;
			}
			_languageChanged = false;

			// Saving clears the dirty flag, which raises OptionsAppliedEvent.
			_optionsMenuPresenter.Save();
		}

		private void WireControlEvents()
		{
			foreach (IOptionButtonViewAdapter button in Buttons())
			{
				WireWidgetEvents(button);
				button.SelectionChanged += OptionButton_Changed;
			}
			WireWidgetEvents(_view.OceanRotationSlider);
			_view.OceanRotationSlider.ValueChanged += OceanRotationSlider_Changed;
			_view.LanguageButton.SelectionChanged += LanguageButton_Changed;
		}

		private void UnwireControlEvents()
		{
			foreach (IOptionButtonViewAdapter button in Buttons())
			{
				UnwireWidgetEvents(button);
				button.SelectionChanged -= OptionButton_Changed;
			}
			UnwireWidgetEvents(_view.OceanRotationSlider);
			_view.OceanRotationSlider.ValueChanged -= OceanRotationSlider_Changed;
			_view.LanguageButton.SelectionChanged -= LanguageButton_Changed;
		}

		private IEnumerable<IOptionButtonViewAdapter> Buttons()
		{
			yield return _view.HudInformationButton;
			yield return _view.CrosshairButton;
			yield return _view.HighlightingButton;
			yield return _view.TemperatureUnitsButton;
			yield return _view.TutorialButton;
			yield return _view.CameraViewModeButton;
			yield return _view.LanguageButton;
		}

		private void OptionButton_Changed(IOptionButtonViewAdapter sender)
		{
			_optionsMenuPresenter.SetTooltip(sender.GetTooltip());
			_optionsMenuPresenter.SetDirtySettings();
		}

		private void LanguageButton_Changed(IOptionButtonViewAdapter sender)
		{
			_languageChanged = true;
		}

		private void OceanRotationSlider_Changed(float value)
		{
			SetOceanRotationText(value);
			_optionsMenuPresenter.SetDirtySettings();
		}

		private void SetOceanRotationText(float value)
		{
			_view.OceanRotationSlider.ValueText = Mathf.RoundToInt(Mathf.Clamp01(value) * 100f) + "%";
		}

		private void OptionWidget_MouseEnter(ISelectableViewAdapter sender)
		{
			if (sender is IOptionWidgetViewAdapter optionWidget && !BravaNia.IsNullOrDestroyed(optionWidget))
			{
				_optionsMenuPresenter.SetTooltip(optionWidget.GetTooltip());
			}
		}

		private void OptionWidget_MouseLeave(ISelectableViewAdapter sender)
		{
			_optionsMenuPresenter.SetTooltip(string.Empty);
		}

		private void WireWidgetEvents(IOptionWidgetViewAdapter widget)
		{
			widget.MouseEnter += OptionWidget_MouseEnter;
			widget.MouseLeave += OptionWidget_MouseLeave;
			widget.Selected += OptionWidget_MouseEnter;
		}

		private void UnwireWidgetEvents(IOptionWidgetViewAdapter widget)
		{
			widget.MouseEnter -= OptionWidget_MouseEnter;
			widget.MouseLeave -= OptionWidget_MouseLeave;
			widget.Selected -= OptionWidget_MouseEnter;
		}

		private int FindLanguageIndex(string langPath)
		{
			if (string.IsNullOrEmpty(langPath))
				return -1;

			return _languages.FindIndex(l => string.Equals(l.Path, langPath, StringComparison.OrdinalIgnoreCase)
			                                 || string.Equals(l.Code, langPath, StringComparison.OrdinalIgnoreCase));
		}

		/// <summary>
		/// One element per enum member, in declaration order: its Description when it has one,
		/// else its name.
		/// </summary>
		private static IEnumerable<IOptionElementData> GetElements<TEnum>() where TEnum : struct, Enum
		{
			var elements = new List<IOptionElementData>();
			foreach (FieldInfo field in typeof(TEnum).GetFields(BindingFlags.Public | BindingFlags.Static))
			{
				var description = field.GetCustomAttribute<DescriptionAttribute>();
				elements.Add(description != null ? (IOptionElementData)description : new OptionElementData(field.Name, ""));
			}
			return elements;
		}

		private static int GetIndex<TEnum>(TEnum value) where TEnum : struct, Enum
		{
			return Array.IndexOf(Enum.GetValues(typeof(TEnum)), value);
		}

		/// <summary>
		/// An index outside the enum gives its first member.
		/// </summary>
		private static TEnum GetValue<TEnum>(IOptionButtonViewAdapter button) where TEnum : struct, Enum
		{
			Array values = Enum.GetValues(typeof(TEnum));
			int index = button.SelectedIndex;
			return (TEnum)values.GetValue(index >= 0 && index < values.Length ? index : 0);
		}
	}
}
