// The game's graphics and HUD option values that GraphicsSettings, GeneralSettings and the option menus use; each
// Description pairs a label key with a tooltip key, in the order the option buttons list them.
using System;

/// <summary>
/// OFF is 0, so index 0 on the frame-rate button leaves vertical sync free.
/// </summary>
public enum Quality_FixedFrameRate
{
	[Description("QUALITY_FIXED_FRAME_RATE_OFF", "QUALITY_FIXED_FRAME_RATE_DESC")]
	OFF,
	[Description("QUALITY_FIXED_FRAME_RATE_30", "QUALITY_FIXED_FRAME_RATE_DESC")]
	THIRTY,
	[Description("QUALITY_FIXED_FRAME_RATE_40", "QUALITY_FIXED_FRAME_RATE_DESC")]
	FORTY,
	[Description("QUALITY_FIXED_FRAME_RATE_50", "QUALITY_FIXED_FRAME_RATE_DESC")]
	FIFTY,
	[Description("QUALITY_FIXED_FRAME_RATE_60", "QUALITY_FIXED_FRAME_RATE_DESC")]
	SIXTY,
	[Description("QUALITY_FIXED_FRAME_RATE_70", "QUALITY_FIXED_FRAME_RATE_DESC")]
	SEVENTY,
	[Description("QUALITY_FIXED_FRAME_RATE_80", "QUALITY_FIXED_FRAME_RATE_DESC")]
	EIGHTY,
	[Description("QUALITY_FIXED_FRAME_RATE_90", "QUALITY_FIXED_FRAME_RATE_DESC")]
	NINETY,
	[Description("QUALITY_FIXED_FRAME_RATE_100", "QUALITY_FIXED_FRAME_RATE_DESC")]
	ONE_HUNDRED,
	[Description("QUALITY_FIXED_FRAME_RATE_110", "QUALITY_FIXED_FRAME_RATE_DESC")]
	ONE_HUNDRED_TEN,
	[Description("QUALITY_FIXED_FRAME_RATE_120", "QUALITY_FIXED_FRAME_RATE_DESC")]
	ONE_HUNDRED_TWENTY
}

public enum Quality_AmbientOcclusion
{
	[Description("QUALITY_AMBIENT_OCCLUSION_OFF", "QUALITY_AMBIENT_OCCLUSION_OFF_DESC")]
	OFF,
	[Description("QUALITY_AMBIENT_OCCLUSION_LOW", "QUALITY_AMBIENT_OCCLUSION_LOW_DESC")]
	LOW,
	[Description("QUALITY_AMBIENT_OCCLUSION_MEDIUM", "QUALITY_AMBIENT_OCCLUSION_MEDIUM_DESC")]
	MEDIUM,
	[Description("QUALITY_AMBIENT_OCCLUSION_HIGH", "QUALITY_AMBIENT_OCCLUSION_HIGH_DESC")]
	HIGH
}

public enum Quality_Antialiasing
{
	[Description("QUALITY_ANTIALIASING_OFF", "QUALITY_ANTIALIASING_OFF_DESC")]
	OFF,
	[Description("QUALITY_ANTIALIASING_FXAA", "QUALITY_ANTIALIASING_FXAA_DESC")]
	FXAA,
	[Description("QUALITY_ANTIALIASING_SMAA", "QUALITY_ANTIALIASING_SMAA_DESC")]
	SMAA,
	[Description("QUALITY_ANTIALIASING_TXAA", "QUALITY_ANTIALIASING_TXAA_DESC")]
	TXAA
}

public enum Quality_DrawDistance
{
	[Description("QUALITY_DRAW_DISTANCE_NEAR", "QUALITY_DRAW_DISTANCE_NEAR_DESC")]
	NEAR,
	[Description("QUALITY_DRAW_DISTANCE_FAR", "QUALITY_DRAW_DISTANCE_FAR_DESC")]
	FAR,
	[Description("QUALITY_DRAW_DISTANCE_VERY_FAR", "QUALITY_DRAW_DISTANCE_VERY_FAR_DESC")]
	VERY_FAR
}

public enum Quality_Bloom
{
	[Description("QUALITY_BLOOM_OFF", "QUALITY_BLOOM_OFF_DESC")]
	OFF,
	[Description("QUALITY_BLOOM_ON", "QUALITY_BLOOM_ON_DESC")]
	ON
}

public enum Quality_Caustics
{
	[Description("QUALITY_CAUSTICS_OFF", "QUALITY_CAUSTICS_OFF_DESC")]
	OFF,
	[Description("QUALITY_CAUSTICS_ON", "QUALITY_CAUSTICS_ON_DESC")]
	ON
}

public enum Quality_Grass
{
	[Description("QUALITY_GRASS_OFF", "QUALITY_GRASS_OFF_DESC")]
	OFF,
	[Description("QUALITY_GRASS_ON", "QUALITY_GRASS_ON_DESC")]
	ON
}

public enum Quality_BillboardDensity
{
	[Description("QUALITY_BILLBOARD_DENSITY_LOW", "QUALITY_BILLBOARD_DENSITY_LOW_DESC")]
	LOW,
	[Description("QUALITY_BILLBOARD_DENSITY_MEDIUM", "QUALITY_BILLBOARD_DENSITY_MEDIUM_DESC")]
	MEDIUM,
	[Description("QUALITY_BILLBOARD_DENSITY_HIGH", "QUALITY_BILLBOARD_DENSITY_HIGH_DESC")]
	HIGH
}

/// <summary>
/// Colour profile of the picture; only the normal profile is known to the game's files.
/// </summary>
public enum Quality_ColorMode
{
	[Description("QUALITY_COLOR_MODE_NORMAL", "")]
	NORMAL
}

/// <summary>
/// How much the HUD tells: OFF hides the placing hints, ITEM_NAMES shows the names of the objects
/// looked at.
/// </summary>
public enum Quality_HUDInformation
{
	[Description("QUALITY_HUD_INFORMATION_OFF", "")]
	OFF,
	[Description("QUALITY_HUD_INFORMATION_ITEM_NAMES", "")]
	ITEM_NAMES
}

public static class QualityPresetExtensions
{
	/// <summary>
	/// True when the preset is above the other in the LAPTOP..ULTRA order; CUSTOM counts as above
	/// ULTRA.
	/// </summary>
	public static bool HigherThan(this Quality_Preset preset, Quality_Preset other)
	{
		return preset > other;
	}
}
