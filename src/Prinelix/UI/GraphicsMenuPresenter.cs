/*
 * Drives the graphics page of the options menu: it fills a view's option buttons from enum
 * descriptions and the available screen sizes, shows the saved settings, and writes the chosen
 * ones back to the global options. Initialize must run before anything else, since every method
 * works through the view it stores. Show copies the global settings into a working object, selects
 * the matching entries and only then attaches event handlers; Hide detaches them again. Widget
 * changes mark the menu dirty and switch the preset to custom, while picking a preset overwrites
 * the working settings and all selections. Apply casts each selected index back into the working
 * settings, applies frame rate, vsync and resolution, and stores and saves the result.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Prinelix.Utilities;
using Renmelia;
using UnityEngine;

namespace Prinelix.UI
{
	/// <summary>
	/// Implements IOptionPanel so the parent options menu can show, hide and apply this page like
	/// its other pages.
	/// </summary>
	public class GraphicsMenuPresenter : MonoBehaviour, IOptionPanel
	{
		/// <summary>
		/// Parent menu that owns the shared apply button, the dirty flag, the tooltip line and
		/// saving.
		/// </summary>
		[SerializeField]
		private OptionsMenuPresenter _optionsMenuPresenter;

		/// <summary>
		/// Set once by Initialize; every other member reads the widgets through it.
		/// </summary>
		private IGraphicsMenuViewAdapter _view;

		/// <summary>
		/// Working settings edited while the page is open; global Options only receives them in the
		/// apply handler.
		/// </summary>
		private GraphicsSettings _settings;

		/// <summary>
		/// True while a preset is being pushed into the widgets, so the change handlers do not
		/// treat those selections as user edits.
		/// </summary>
		private bool _presetChange;

		/// <summary>
		/// Lets the parent menu place category entries inside this page's view.
		/// </summary>
		public Transform GetCategoriesContainer()
		{
			return _view.CategoriesContainer;
		}

		/// <summary>
		/// Controls are filled once here, so later Show calls only change selections and never
		/// rebuild the option lists.
		/// </summary>
		public void Initialize(IGraphicsMenuViewAdapter view)
		{
			_view = view;
			PopulateControls();
		}

		public void Show()
		{
			// Returning early when already visible keeps the event handlers from being attached a
			// second time, which would make every change fire twice.
			if (_view.Visible)
			{
				return;
			}
			// Takes over the parent menu's apply button, so pressing it runs this page's apply
			// handler.
			_view.Show();
			_optionsMenuPresenter.SetApplyButtonEvent(GraphicsMenuApplyButton_Click);
			// Starts from the current global settings, so unapplied edits from an earlier visit
			// are dropped.
			_settings = global::Options.GraphicsSettings.ShallowCopy();
			SetPresetControlSelection();
			SetResolutionControlSelection();
			SetControlsSelections(_settings);
			// Handlers are attached last, so setting the initial selections above cannot mark the
			// menu dirty or flip the preset to custom.
			WireControlEvents();
		}

		/// <summary>
		/// Detaching only when visible keeps it paired with the attach in Show.
		/// </summary>
		public void Hide()
		{
			if (_view.Visible)
			{
				_view.Hide();
				UnwireControlEvents();
			}
		}

		/// <summary>
		/// Runs the same code as the apply button; the null stands in for the sender, which the
		/// handler never reads.
		/// </summary>
		public void Apply()
		{
			GraphicsMenuApplyButton_Click(null);
		}

		/// <summary>
		/// Each handler added here has a matching removal in UnwireControlEvents; adding a widget
		/// means adding it to both.
		/// </summary>
		private void WireControlEvents()
		{
			// Click and SelectionChanged on the preset button go to separate handlers with
			// different rules.
			_view.PresetButton.Click += PresetButton_Click;
			_view.PresetButton.SelectionChanged += PresetButton_SelectionChanged;

			// Hover and selection events feed the tooltip and scrolling, separate from the
			// value-change handlers attached below.
			WireWidgetEvents(_view.ResolutionButton);
			WireWidgetEvents(_view.FixedFrameRateButton);
			WireWidgetEvents(_view.VerticalSyncButton);
			WireWidgetEvents(_view.FullScreenButton);
			WireWidgetEvents(_view.DrawDistanceButton);
			WireWidgetEvents(_view.TextureQualityButton);
			WireWidgetEvents(_view.ShadowQualityButton);
			WireWidgetEvents(_view.BillboardDensityButton);
			_view.ResolutionButton.SelectionChanged += ResolutionButton_Changed;
			_view.FixedFrameRateButton.SelectionChanged += FixedFrameRateButton_Changed;
			_view.VerticalSyncButton.SelectionChanged += VerticalSyncButton_Changed;
			_view.FullScreenButton.SelectionChanged += FullScreenButton_Changed;
			_view.ColorModeButton.SelectionChanged += OptionButton_Changed;
			_view.FieldOfViewSlider.ValueChanged += FieldOfViewSlider_Changed;
			_view.DrawDistanceButton.SelectionChanged += OptionButton_Changed;
			_view.TextureQualityButton.SelectionChanged += OptionButton_Changed;
			_view.ShadowQualityButton.SelectionChanged += OptionButton_Changed;
			_view.BillboardDensityButton.SelectionChanged += OptionButton_Changed;

			WireWidgetEvents(_view.GrassButton);
			WireWidgetEvents(_view.CloudsButton);
			_view.GrassButton.SelectionChanged += OptionButton_Changed;
			_view.CloudsButton.SelectionChanged += OptionButton_Changed;

			WireWidgetEvents(_view.WaterQualityButton);
			WireWidgetEvents(_view.WaterReflectionsButton);
			WireWidgetEvents(_view.CausticsButton);
			_view.WaterQualityButton.SelectionChanged += OptionButton_Changed;
			_view.WaterReflectionsButton.SelectionChanged += OptionButton_Changed;
			_view.CausticsButton.SelectionChanged += OptionButton_Changed;

			WireWidgetEvents(_view.AmbientOcclusionButton);
			WireWidgetEvents(_view.AntialiasingButton);
			WireWidgetEvents(_view.BloomButton);
			WireWidgetEvents(_view.LensEffectsButton);
			WireWidgetEvents(_view.MotionBlurButton);
			_view.AmbientOcclusionButton.SelectionChanged += OptionButton_Changed;
			_view.AntialiasingButton.SelectionChanged += OptionButton_Changed;
			_view.BloomButton.SelectionChanged += OptionButton_Changed;
			_view.LensEffectsButton.SelectionChanged += OptionButton_Changed;
			_view.MotionBlurButton.SelectionChanged += OptionButton_Changed;
		}

		/// <summary>
		/// Mirror of WireControlEvents, removing the same handlers in the same groups.
		/// </summary>
		private void UnwireControlEvents()
		{
			_view.PresetButton.Click -= PresetButton_Click;
			_view.PresetButton.SelectionChanged -= PresetButton_SelectionChanged;

			UnwireWidgetEvents(_view.ResolutionButton);
			UnwireWidgetEvents(_view.FixedFrameRateButton);
			UnwireWidgetEvents(_view.VerticalSyncButton);
			UnwireWidgetEvents(_view.FullScreenButton);
			UnwireWidgetEvents(_view.DrawDistanceButton);
			UnwireWidgetEvents(_view.TextureQualityButton);
			UnwireWidgetEvents(_view.ShadowQualityButton);
			UnwireWidgetEvents(_view.BillboardDensityButton);
			_view.ResolutionButton.SelectionChanged -= ResolutionButton_Changed;
			_view.FixedFrameRateButton.SelectionChanged -= FixedFrameRateButton_Changed;
			_view.VerticalSyncButton.SelectionChanged -= VerticalSyncButton_Changed;
			_view.FullScreenButton.SelectionChanged -= FullScreenButton_Changed;
			_view.ColorModeButton.SelectionChanged -= OptionButton_Changed;
			_view.FieldOfViewSlider.ValueChanged -= FieldOfViewSlider_Changed;
			_view.DrawDistanceButton.SelectionChanged -= OptionButton_Changed;
			_view.TextureQualityButton.SelectionChanged -= OptionButton_Changed;
			_view.ShadowQualityButton.SelectionChanged -= OptionButton_Changed;
			_view.BillboardDensityButton.SelectionChanged -= OptionButton_Changed;

			UnwireWidgetEvents(_view.GrassButton);
			UnwireWidgetEvents(_view.CloudsButton);
			_view.GrassButton.SelectionChanged -= OptionButton_Changed;
			_view.CloudsButton.SelectionChanged -= OptionButton_Changed;

			UnwireWidgetEvents(_view.WaterQualityButton);
			UnwireWidgetEvents(_view.WaterReflectionsButton);
			UnwireWidgetEvents(_view.CausticsButton);
			_view.WaterQualityButton.SelectionChanged -= OptionButton_Changed;
			_view.WaterReflectionsButton.SelectionChanged -= OptionButton_Changed;
			_view.CausticsButton.SelectionChanged -= OptionButton_Changed;

			UnwireWidgetEvents(_view.AmbientOcclusionButton);
			UnwireWidgetEvents(_view.AntialiasingButton);
			UnwireWidgetEvents(_view.BloomButton);
			UnwireWidgetEvents(_view.LensEffectsButton);
			UnwireWidgetEvents(_view.MotionBlurButton);
			_view.AmbientOcclusionButton.SelectionChanged -= OptionButton_Changed;
			_view.AntialiasingButton.SelectionChanged -= OptionButton_Changed;
			_view.BloomButton.SelectionChanged -= OptionButton_Changed;
			_view.LensEffectsButton.SelectionChanged -= OptionButton_Changed;
			_view.MotionBlurButton.SelectionChanged -= OptionButton_Changed;
		}

		/// <summary>
		/// Each option list comes from the DescriptionAttribute entries of an enum, and the apply
		/// handler casts selected indices straight back to that enum, so list order has to match
		/// the enum's values.
		/// </summary>
		private void PopulateControls()
		{
			// The preset list is read from Quality_Preset, which also gives the index used for
			// custom elsewhere.
			IEnumerable<DescriptionAttribute> attributes = global::Prinelix.Utilities.Reflection.Reflection.GetAttributes<DescriptionAttribute>(typeof(Quality_Preset));
			_view.PresetButton.Initialize(attributes);

			// Builds the list from the current window size plus every size in Screen.resolutions
			// as width/height pairs; Distinct drops pairs repeated across refresh rates, and
			// sorting by width then height puts 1280 x 720 before 1280 x 1024 and 1920 x 1080.
			IEnumerable<IOptionElementData> resolutions = (from res in new(int, int)[]
			{
				(Screen.width, Screen.height)
			}.Union(Screen.resolutions.Select(delegate (Resolution r)
			{
				(int, int) result = default((int, int));
				result.Item1 = r.width;
				result.Item2 = r.height;
				return result;
			})).Distinct().OrderBy(((int Width, int Height) res) => res.Width)
				.ThenBy(((int Width, int Height) res) => res.Height)
				select new OptionElementData($"{res.Item1} x {res.Item2}", "")).ToList();
			// Entry text is "width x height"; TryParseResolution and SetResolutionControlSelection
			// both depend on this exact format.
			_view.ResolutionButton.Initialize(resolutions);

			_view.FixedFrameRateButton.Initialize(global::Prinelix.Utilities.Reflection.Reflection.GetAttributes<DescriptionAttribute>(typeof(Quality_FixedFrameRate)));
			_view.VerticalSyncButton.Initialize(global::Prinelix.Utilities.Reflection.Reflection.GetAttributes<DescriptionAttribute>(typeof(Quality_VerticalSync)));
			_view.FullScreenButton.Initialize(global::Prinelix.Utilities.Reflection.Reflection.GetAttributes<DescriptionAttribute>(typeof(Quality_OFF_ON)));
			_view.ColorModeButton.Initialize(global::Prinelix.Utilities.Reflection.Reflection.GetAttributes<DescriptionAttribute>(typeof(Quality_ColorMode)));
			_view.DrawDistanceButton.Initialize(global::Prinelix.Utilities.Reflection.Reflection.GetAttributes<DescriptionAttribute>(typeof(Quality_DrawDistance)));
			_view.TextureQualityButton.Initialize(global::Prinelix.Utilities.Reflection.Reflection.GetAttributes<DescriptionAttribute>(typeof(Quality_Textures)));
			_view.ShadowQualityButton.Initialize(global::Prinelix.Utilities.Reflection.Reflection.GetAttributes<DescriptionAttribute>(typeof(Quality_Shadows)));
			_view.BillboardDensityButton.Initialize(global::Prinelix.Utilities.Reflection.Reflection.GetAttributes<DescriptionAttribute>(typeof(Quality_BillboardDensity)));

			_view.GrassButton.Initialize(global::Prinelix.Utilities.Reflection.Reflection.GetAttributes<DescriptionAttribute>(typeof(Quality_Grass)));
			_view.CloudsButton.Initialize(global::Prinelix.Utilities.Reflection.Reflection.GetAttributes<DescriptionAttribute>(typeof(Quality_VolumetricClouds)));

			_view.WaterQualityButton.Initialize(global::Prinelix.Utilities.Reflection.Reflection.GetAttributes<DescriptionAttribute>(typeof(Quality_LAPTOP_ULTRA)));
			_view.WaterReflectionsButton.Initialize(global::Prinelix.Utilities.Reflection.Reflection.GetAttributes<DescriptionAttribute>(typeof(Quality_OFF_HIGH)));
			_view.CausticsButton.Initialize(global::Prinelix.Utilities.Reflection.Reflection.GetAttributes<DescriptionAttribute>(typeof(Quality_Caustics)));

			_view.AmbientOcclusionButton.Initialize(global::Prinelix.Utilities.Reflection.Reflection.GetAttributes<DescriptionAttribute>(typeof(Quality_AmbientOcclusion)));
			_view.AntialiasingButton.Initialize(global::Prinelix.Utilities.Reflection.Reflection.GetAttributes<DescriptionAttribute>(typeof(Quality_Antialiasing)));
			_view.BloomButton.Initialize(global::Prinelix.Utilities.Reflection.Reflection.GetAttributes<DescriptionAttribute>(typeof(Quality_Bloom)));
			_view.LensEffectsButton.Initialize(global::Prinelix.Utilities.Reflection.Reflection.GetAttributes<DescriptionAttribute>(typeof(Quality_OFF_ON)));
			_view.MotionBlurButton.Initialize(global::Prinelix.Utilities.Reflection.Reflection.GetAttributes<DescriptionAttribute>(typeof(Quality_MotionBlur)));
		}

		/// <summary>
		/// The preset selection comes from the working settings, not from the individual widget
		/// values.
		/// </summary>
		private void SetPresetControlSelection()
		{
			_view.PresetButton.SelectedIndex = global::Prinelix.Utilities.Reflection.Reflection.GetIndex(_settings.Preset);
		}

		/// <summary>
		/// Selects the list entry matching the saved resolution text.
		/// </summary>
		private void SetResolutionControlSelection()
		{
			string resolution = _settings.Resolution;
			// An empty or null saved resolution falls back to the current window size, written in
			// the same "width x height" form used by the list.
			if (string.IsNullOrEmpty(resolution))
			{
				resolution = Screen.width + " x " + Screen.height;
			}
			// Matching ignores case; when no entry matches, index is -1 and the button keeps its
			// previous selection.
			int index = _view.ResolutionButton.Elements.FindIndex((IOptionElementData r) => r.Text.Equals(resolution, StringComparison.OrdinalIgnoreCase));
			if (index != -1)
			{
				_view.ResolutionButton.SelectedIndex = index;
			}
		}

		/// <summary>
		/// Pushes a full settings object into the widgets, then runs the checks that enable,
		/// disable or force dependent controls.
		/// </summary>
		private void SetControlsSelections(GraphicsSettings settings)
		{
			_view.FixedFrameRateButton.SelectedIndex = global::Prinelix.Utilities.Reflection.Reflection.GetIndex(settings.FixedFrameRate);
			_view.VerticalSyncButton.SelectedIndex = global::Prinelix.Utilities.Reflection.Reflection.GetIndex(settings.VerticalSync);
			// Full screen is read from the live Screen state rather than from settings, so it
			// always shows the real window mode.
			_view.FullScreenButton.SelectedIndex = global::Prinelix.Utilities.Reflection.Reflection.GetIndex(Screen.fullScreen ? Quality_OFF_ON.ON : Quality_OFF_ON.OFF);
			_view.ColorModeButton.SelectedIndex = global::Prinelix.Utilities.Reflection.Reflection.GetIndex(settings.ColorMode);
			_view.DrawDistanceButton.SelectedIndex = global::Prinelix.Utilities.Reflection.Reflection.GetIndex(settings.DrawDistance);
			_view.TextureQualityButton.SelectedIndex = global::Prinelix.Utilities.Reflection.Reflection.GetIndex(settings.TextureQuality);
			_view.ShadowQualityButton.SelectedIndex = global::Prinelix.Utilities.Reflection.Reflection.GetIndex(settings.ShadowQuality);
			_view.BillboardDensityButton.SelectedIndex = global::Prinelix.Utilities.Reflection.Reflection.GetIndex(settings.BillboardDensity);
			_view.FieldOfViewSlider.Value = settings.FieldOfView;
			_view.GrassButton.SelectedIndex = global::Prinelix.Utilities.Reflection.Reflection.GetIndex(settings.Grass);
			_view.CloudsButton.SelectedIndex = global::Prinelix.Utilities.Reflection.Reflection.GetIndex(settings.Clouds);
			_view.WaterQualityButton.SelectedIndex = global::Prinelix.Utilities.Reflection.Reflection.GetIndex(settings.WaterQuality);
			_view.WaterReflectionsButton.SelectedIndex = global::Prinelix.Utilities.Reflection.Reflection.GetIndex(settings.WaterReflections);
			_view.CausticsButton.SelectedIndex = global::Prinelix.Utilities.Reflection.Reflection.GetIndex(settings.Caustics);
			_view.AntialiasingButton.SelectedIndex = global::Prinelix.Utilities.Reflection.Reflection.GetIndex(settings.Antialiasing);
			_view.AmbientOcclusionButton.SelectedIndex = global::Prinelix.Utilities.Reflection.Reflection.GetIndex(settings.AmbientOcclusion);
			_view.BloomButton.SelectedIndex = global::Prinelix.Utilities.Reflection.Reflection.GetIndex(settings.Bloom);
			_view.LensEffectsButton.SelectedIndex = global::Prinelix.Utilities.Reflection.Reflection.GetIndex(settings.LensEffects);
			_view.MotionBlurButton.SelectedIndex = global::Prinelix.Utilities.Reflection.Reflection.GetIndex(settings.MotionBlur);
			// The checks run in this order: if settings have both a fixed frame rate and vsync
			// non-zero, CheckFixedFrameRate sets vsync to 0 and disables it, then
			// CheckVerticalSync sees 0 and leaves the frame rate button enabled.
			CheckFixedFrameRate();
			CheckVerticalSync();
			CheckFullScreen();
			// Refreshes the slider label to match the value just set.
			CheckFieldOfView(_view.FieldOfViewSlider.Value);
			CheckMotionBlur();
		}

		/// <summary>
		/// Reads every widget back into the working settings, applies the parts that take effect
		/// immediately, then publishes and saves.
		/// </summary>
		private void GraphicsMenuApplyButton_Click(object sender)
		{
			// Each cast takes the selected index as the enum value, for example index 2 on the
			// preset button becomes (Quality_Preset)2.
			_settings.Preset = (Quality_Preset)_view.PresetButton.SelectedIndex;
			_settings.FixedFrameRate = (Quality_FixedFrameRate)_view.FixedFrameRateButton.SelectedIndex;
			_settings.VerticalSync = (Quality_VerticalSync)_view.VerticalSyncButton.SelectedIndex;
			_settings.FullScreen = (Quality_OFF_ON)_view.FullScreenButton.SelectedIndex;
			_settings.ColorMode = (Quality_ColorMode)_view.ColorModeButton.SelectedIndex;
			_settings.DrawDistance = (Quality_DrawDistance)_view.DrawDistanceButton.SelectedIndex;
			_settings.TextureQuality = (Quality_Textures)_view.TextureQualityButton.SelectedIndex;
			_settings.ShadowQuality = (Quality_Shadows)_view.ShadowQualityButton.SelectedIndex;
			_settings.BillboardDensity = (Quality_BillboardDensity)_view.BillboardDensityButton.SelectedIndex;
			_settings.FieldOfView = _view.FieldOfViewSlider.Value;
			_settings.Grass = (Quality_Grass)_view.GrassButton.SelectedIndex;
			_settings.Clouds = (Quality_VolumetricClouds)_view.CloudsButton.SelectedIndex;
			_settings.WaterQuality = (Quality_LAPTOP_ULTRA)_view.WaterQualityButton.SelectedIndex;
			_settings.WaterReflections = (Quality_OFF_HIGH)_view.WaterReflectionsButton.SelectedIndex;
			_settings.Caustics = (Quality_Caustics)_view.CausticsButton.SelectedIndex;
			_settings.AmbientOcclusion = (Quality_AmbientOcclusion)_view.AmbientOcclusionButton.SelectedIndex;
			_settings.Antialiasing = (Quality_Antialiasing)_view.AntialiasingButton.SelectedIndex;
			_settings.Bloom = (Quality_Bloom)_view.BloomButton.SelectedIndex;
			_settings.LensEffects = (Quality_OFF_ON)_view.LensEffectsButton.SelectedIndex;
			// The resolution is stored as the entry text, the same form
			// SetResolutionControlSelection later searches for.
			_settings.Resolution = _view.ResolutionButton.SelectedElement.Text;
			// In local coop the motion blur widget is forced and disabled, so its selection is not
			// saved and the earlier value is kept.
			if (!Game.Mode.IsLocalCoop())
			{
				_settings.MotionBlur = (Quality_MotionBlur)_view.MotionBlurButton.SelectedIndex;
			}
			// Frame rate, vsync and resolution are applied here; the other fields are only stored.
			GraphicsUtilities.SetFixedFrameRate(_settings.FixedFrameRate);
			GraphicsUtilities.SetVSync(_settings.VerticalSync);
			SetResolution();
			// Global options receive the value returned by ShallowCopy of the working object, and
			// the parent menu then saves.
			global::Options.GraphicsSettings = _settings.ShallowCopy();
			_optionsMenuPresenter.Save();
		}

		/// <summary>
		/// When the preset button reports a click while index 5 is selected, the selection moves to
		/// the LAPTOP entry.
		/// </summary>
		private void PresetButton_Click(object sender)
		{
			if (_view.PresetButton.SelectedIndex == 5)
			{
				_view.PresetButton.SelectedIndex = global::Prinelix.Utilities.Reflection.Reflection.GetIndex(Quality_Preset.LAPTOP);
			}
		}

		/// <summary>
		/// Replaces the working settings with the chosen preset and shows all its values.
		/// </summary>
		private void PresetButton_SelectionChanged(IButtonViewAdapter sender)
		{
			// Ignores selection changes raised while a preset is already being applied.
			if (_presetChange)
			{
				return;
			}

			// The selected index is cast to Quality_Preset, relying on the list order set up in
			// PopulateControls.
			switch ((Quality_Preset)_view.PresetButton.SelectedIndex)
			{
				case Quality_Preset.LAPTOP:			_settings = GraphicsPreset.LAPTOP; break;
				case Quality_Preset.LOW:			_settings = GraphicsPreset.LOW; break;
				case Quality_Preset.MEDIUM:
				// Any index outside the listed cases falls into this branch and loads the MEDIUM
				// preset.
				default:							_settings = GraphicsPreset.MEDIUM; break;
				case Quality_Preset.HIGH:			_settings = GraphicsPreset.HIGH; break;
				case Quality_Preset.ULTRA:			_settings = GraphicsPreset.ULTRA; break;
				// Custom keeps the current working values and only records the preset; it returns
				// before the widgets are refreshed.
				case Quality_Preset.CUSTOM:
					_settings.Preset = Quality_Preset.CUSTOM;
					_view.PresetButton.SelectedIndex = global::Prinelix.Utilities.Reflection.Reflection.GetIndex(Quality_Preset.CUSTOM);
					return;
			}
			// The flag covers the widget refresh, so if setting a selection raises
			// SelectionChanged, OptionButton_Changed neither resets the preset to custom nor
			// changes the tooltip.
			_presetChange = true;
			SetControlsSelections(_settings);
			_optionsMenuPresenter.SetDirtySettings();
			_presetChange = false;
		}

		/// <summary>
		/// Resolution changes only mark the menu dirty; unlike other options they leave the preset
		/// as it is.
		/// </summary>
		private void ResolutionButton_Changed(IOptionWidgetViewAdapter sender)
		{
			_optionsMenuPresenter.SetDirtySettings();
		}

		private void FixedFrameRateButton_Changed(IOptionButtonViewAdapter sender)
		{
			CheckFixedFrameRate();
			OptionButton_Changed(sender);
		}

		/// <summary>
		/// Fixed frame rate and vsync exclude each other: a non-zero frame rate choice forces vsync
		/// to index 0 and disables it, while index 0 enables vsync again.
		/// </summary>
		private void CheckFixedFrameRate()
		{
			if (_view.FixedFrameRateButton.SelectedIndex == 0)
			{
				_view.VerticalSyncButton.Enabled = true;
				return;
			}
			// The reset comes before disabling, so a value chosen earlier is cleared rather than
			// kept behind a disabled button.
			_view.VerticalSyncButton.SelectedIndex = 0;
			_view.VerticalSyncButton.Enabled = false;
		}

		private void VerticalSyncButton_Changed(IOptionButtonViewAdapter sender)
		{
			CheckVerticalSync();
			OptionButton_Changed(sender);
		}

		/// <summary>
		/// Reverse of CheckFixedFrameRate: a non-zero vsync choice forces the frame rate button to
		/// index 0 and disables it.
		/// </summary>
		private void CheckVerticalSync()
		{
			if (_view.VerticalSyncButton.SelectedIndex == 0)
			{
				_view.FixedFrameRateButton.Enabled = true;
				return;
			}
			_view.FixedFrameRateButton.SelectedIndex = 0;
			_view.FixedFrameRateButton.Enabled = false;
		}

		/// <summary>
		/// Full screen is switched at once instead of waiting for apply, and only when the game
		/// state is NONE.
		/// </summary>
		private void FullScreenButton_Changed(IOptionButtonViewAdapter sender)
		{
			// In any other state the button is disabled by CheckFullScreen, so this branch is
			// skipped.
			if (Game.State == GameState.NONE)
			{
				Quality_OFF_ON fullscreen = (Quality_OFF_ON)_view.FullScreenButton.SelectedIndex;
				StartCoroutine(WaitForScreenChange(fullscreen == Quality_OFF_ON.ON));
			}
		}

		/// <summary>
		/// Disables the full screen button outside the NONE state; nothing here enables it again.
		/// </summary>
		private void CheckFullScreen()
		{
			if (Game.State != GameState.NONE)
			{
				_view.FullScreenButton.Enabled = false;
			}
		}

		/// <summary>
		/// In local coop motion blur is fixed at index 1 and cannot be changed.
		/// </summary>
		private void CheckMotionBlur()
		{
			if (Game.Mode.IsLocalCoop())
			{
				_view.MotionBlurButton.SelectedIndex = 1;
				_view.MotionBlurButton.Enabled = false;
			}
		}

		private void FieldOfViewSlider_Changed(float value)
		{
			CheckFieldOfView(value);
			_optionsMenuPresenter.SetDirtySettings();
		}

		/// <summary>
		/// Maps the slider value to a displayed angle, for example value 0.5 gives 60 + (int)15 =
		/// 75, shown as "75.0"; values between 0 and 1 give 60 to 90.
		/// </summary>
		private void CheckFieldOfView(float value)
		{
			// The cast to int truncates, so 0.99 gives 60 + 29 = 89, not 90.
			int fieldOfView = 60 + (int)(30f * value);
			_view.FieldOfViewSlider.ValueText = $"{fieldOfView:f1}";
		}

		/// <summary>
		/// Shared change handler for most option buttons.
		/// </summary>
		private void OptionButton_Changed(IOptionButtonViewAdapter sender)
		{
			// User edits show the widget's tooltip and switch the preset to custom; changes made
			// while a preset is applied are skipped.
			if (!_presetChange)
			{
				_optionsMenuPresenter.SetTooltip(sender.GetTooltip());
				SetPresetToCustom();
			}
		}

		/// <summary>
		/// Shows the hovered widget's tooltip, only when the sender is an option widget and
		/// BravaNia.IsNullOrDestroyed reports false.
		/// </summary>
		private void OptionWidget_MouseEnter(ISelectableViewAdapter sender)
		{
			if (sender is IOptionWidgetViewAdapter optionWidget && !BravaNia.IsNullOrDestroyed(optionWidget))
			{
				_optionsMenuPresenter.SetTooltip(optionWidget.GetTooltip());
			}
		}

		/// <summary>
		/// Clears the tooltip when the pointer leaves any widget.
		/// </summary>
		private void OptionWidget_MouseLeave(ISelectableViewAdapter sender)
		{
			_optionsMenuPresenter.SetTooltip(string.Empty);
		}

		/// <summary>
		/// Runs for selection by any means, for example keyboard or controller navigation.
		/// </summary>
		private void OptionWidget_Selected(ISelectableViewAdapter sender)
		{
			// Scrolls the list so the selected widget is in view before its tooltip is shown.
			_view.Scrollview.FocusElement(sender.transform);
			if (sender is IOptionWidgetViewAdapter optionWidget && !BravaNia.IsNullOrDestroyed(optionWidget))
			{
				_optionsMenuPresenter.SetTooltip(optionWidget.GetTooltip());
			}
		}

		/// <summary>
		/// Marks the menu dirty and selects the custom preset; if that raises
		/// PresetButton_SelectionChanged, the custom case only records the preset and returns.
		/// </summary>
		private void SetPresetToCustom()
		{
			_optionsMenuPresenter.SetDirtySettings();
			_view.PresetButton.SelectedIndex = global::Prinelix.Utilities.Reflection.Reflection.GetIndex(Quality_Preset.CUSTOM);
		}

		/// <summary>
		/// Hover and selection handlers shared by every option widget; UnwireWidgetEvents removes
		/// the same three.
		/// </summary>
		private void WireWidgetEvents(IOptionWidgetViewAdapter widget)
		{
			widget.MouseEnter += OptionWidget_MouseEnter;
			widget.MouseLeave += OptionWidget_MouseLeave;
			widget.Selected += OptionWidget_Selected;
		}

		private void UnwireWidgetEvents(IOptionWidgetViewAdapter widget)
		{
			widget.MouseEnter -= OptionWidget_MouseEnter;
			widget.MouseLeave -= OptionWidget_MouseLeave;
			widget.Selected -= OptionWidget_Selected;
		}

		/// <summary>
		/// Parses the "width x height" text built in PopulateControls: "1920 x 1080" splits on 'x'
		/// into "1920 " and " 1080", which are trimmed to 1920 and 1080.
		/// </summary>
		private bool TryParseResolution(string resolution, out int width, out int height)
		{
			// Splitting on the lowercase letter only; the spaces around it are removed by Trim
			// below.
			string[] parts = resolution.Split('x');
			if (!int.TryParse(parts[0].Trim(), out width))
			{
				width = 0;
				height = 0;
				return false;
			}
			if (!int.TryParse(parts[1].Trim(), out height))
			{
				width = 0;
				height = 0;
				return false;
			}
			return true;
		}

		/// <summary>
		/// Applies the selected resolution while keeping the current full screen mode; unparsable
		/// text leaves the resolution unchanged.
		/// </summary>
		private void SetResolution()
		{
			if (TryParseResolution(_view.ResolutionButton.SelectedElement.Text, out var width, out var height))
			{
				Screen.SetResolution(width, height, Screen.fullScreen);
			}
		}

		/// <summary>
		/// Coroutine that switches full screen and then sets the window size again.
		/// </summary>
		private IEnumerator WaitForScreenChange(bool fullscreen)
		{
			// The size is captured before the mode switch, so the size restored later is the one
			// in use beforehand.
			int width = Screen.width;
			int height = Screen.height;
			Screen.fullScreen = fullscreen;
			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();
			// Runs after two ends of frame, reapplying the captured size with whatever full screen
			// state Screen now reports.
			Screen.SetResolution(width, height, Screen.fullScreen);
		}
	}
}
