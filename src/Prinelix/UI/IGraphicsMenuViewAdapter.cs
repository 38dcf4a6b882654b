/*
 * Describes the graphics options panel as a set of view adapters, and builds on IOptionsPanelView
 * so it also carries the categories container and the base view members. Each setting is reached
 * through its own getter, and a Scrollview exposes the scrollable area of the panel.
 */
using Prinelix.UI;
using UnityEngine;

namespace Prinelix.UI
{
	public interface IGraphicsMenuViewAdapter : IOptionsPanelView
	{
		#region Properties

		/// <summary>
		/// Scroll area of the panel, whose content transform and normalized positions callers can
		/// read and set.
		/// </summary>
		IScrollviewViewAdapter Scrollview { get; }
		IOptionButtonViewAdapter PresetButton { get; }
		IOptionButtonViewAdapter ResolutionButton { get; }
		IOptionButtonViewAdapter FullScreenButton { get; }
		IOptionButtonViewAdapter FixedFrameRateButton { get; }
		IOptionButtonViewAdapter VerticalSyncButton { get; }
		IOptionButtonViewAdapter ColorModeButton { get; }
		IOptionButtonViewAdapter DrawDistanceButton { get; }
		IOptionButtonViewAdapter TextureQualityButton { get; }
		IOptionButtonViewAdapter ShadowQualityButton { get; }
		IOptionButtonViewAdapter BillboardDensityButton { get; }
		IOptionButtonViewAdapter GrassButton { get; }
		IOptionButtonViewAdapter CloudsButton { get; }
		IOptionButtonViewAdapter WaterQualityButton { get; }
		IOptionButtonViewAdapter WaterReflectionsButton { get; }
		IOptionButtonViewAdapter CausticsButton { get; }
		IOptionButtonViewAdapter AntialiasingButton { get; }
		IOptionButtonViewAdapter AmbientOcclusionButton { get; }
		IOptionButtonViewAdapter BloomButton { get; }
		IOptionButtonViewAdapter LensEffectsButton { get; }
		IOptionButtonViewAdapter MotionBlurButton { get; }
		/// <summary>
		/// The only slider here; every other setting is an IOptionButtonViewAdapter that selects
		/// one entry from a list of elements.
		/// </summary>
		ISliderViewAdapter FieldOfViewSlider { get; }

		#endregion
	}
}
