/*
 * Declares global option enums for quality levels, presets, shadows, textures, vertical sync,
 * clouds and temperature units, plus constraint, version and zone-generation types. Most members
 * carry a Description attribute with two text keys: the first names the choice, and the second is
 * either a matching _DESC key or empty. Values are implicit and count up from zero in declaration
 * order unless set, so reordering members changes their numbers. UsingConstraint is the only
 * [Flags] enum here.
 */
using System;

/// <summary>
/// LAPTOP takes 0 and ULTRA 4; Quality_Preset repeats the same five names with the same numbers and
/// adds CUSTOM as 5, so a value from one converts to the other by number.
/// </summary>
public enum Quality_LAPTOP_ULTRA
{
	[Description("QUALITY_LAPTOP_ULTRA_LAPTOP", "")]
	LAPTOP,
	[Description("QUALITY_LAPTOP_ULTRA_LOW", "")]
	LOW,
	[Description("QUALITY_LAPTOP_ULTRA_MEDIUM", "")]
	MEDIUM,
	[Description("QUALITY_LAPTOP_ULTRA_HIGH", "")]
	HIGH,
	[Description("QUALITY_LAPTOP_ULTRA_ULTRA", "")]
	ULTRA
}

public enum Quality_LOW_HIGH
{
	[Description("QUALITY_LOW_HIGH_LOW", "")]
	LOW,
	[Description("QUALITY_LOW_HIGH_MEDIUM", "")]
	MEDIUM,
	[Description("QUALITY_LOW_HIGH_HIGH", "")]
	HIGH
}

public enum Quality_LOW_ULTRA
{
	[Description("QUALITY_LOW_ULTRA_LOW", "")]
	LOW,
	[Description("QUALITY_LOW_ULTRA_MEDIUM", "")]
	MEDIUM,
	[Description("QUALITY_LOW_ULTRA_HIGH", "")]
	HIGH,
	[Description("QUALITY_LOW_ULTRA_ULTRA", "")]
	ULTRA
}

public enum Quality_MotionBlur
{
	[Description("QUALITY_MOTION_BLUR_ON", "QUALITY_MOTION_BLUR_ON_DESC")]
	ON,
	[Description("QUALITY_MOTION_BLUR_OFF", "QUALITY_MOTION_BLUR_OFF_DESC")]
	OFF
}

public enum Quality_OFF_HIGH
{
	[Description("QUALITY_OFF_HIGH_OFF", "")]
	OFF,
	[Description("QUALITY_OFF_HIGH_LOW", "")]
	LOW,
	[Description("QUALITY_OFF_HIGH_MEDIUM", "")]
	MEDIUM,
	[Description("QUALITY_OFF_HIGH_HIGH", "")]
	HIGH
}

/// <summary>
/// ON is 0 and OFF is 1, as in Quality_MotionBlur, the reverse of a bool, so a true converted to 1
/// lands on OFF; convert by name rather than by number.
/// </summary>
public enum Quality_OFF_ON
{
	[Description("QUALITY_OFF_ON_ON", "")]
	ON,
	[Description("QUALITY_OFF_ON_OFF", "")]
	OFF
}

public enum Quality_OFF_ULTRA
{
	[Description("QUALITY_OFF_ULTRA_OFF", "")]
	OFF,
	[Description("QUALITY_OFF_ULTRA_LOW", "")]
	LOW,
	[Description("QUALITY_OFF_ULTRA_MEDIUM", "")]
	MEDIUM,
	[Description("QUALITY_OFF_ULTRA_HIGH", "")]
	HIGH,
	[Description("QUALITY_OFF_ULTRA_ULTRA", "")]
	ULTRA
}

public enum Quality_Preset
{
	[Description("QUALITY_PRESET_LAPTOP", "")]
	LAPTOP,
	[Description("QUALITY_PRESET_LOW", "")]
	LOW,
	[Description("QUALITY_PRESET_MEDIUM", "")]
	MEDIUM,
	[Description("QUALITY_PRESET_HIGH", "")]
	HIGH,
	[Description("QUALITY_PRESET_ULTRA", "")]
	ULTRA,
	[Description("QUALITY_PRESET_CUSTOM", "")]
	CUSTOM
}

public enum Quality_Shadows
{
	[Description("QUALITY_SHADOWS_OFF", "QUALITY_SHADOWS_OFF_DESC")]
	OFF,
	[Description("QUALITY_SHADOWS_LOW", "QUALITY_SHADOWS_LOW_DESC")]
	LOW,
	[Description("QUALITY_SHADOWS_MEDIUM", "QUALITY_SHADOWS_MEDIUM_DESC")]
	MEDIUM,
	[Description("QUALITY_SHADOWS_HIGH", "QUALITY_SHADOWS_HIGH_DESC")]
	HIGH,
	[Description("QUALITY_SHADOWS_ULTRA", "QUALITY_SHADOWS_ULTRA_DESC")]
	ULTRA
}

public enum Quality_Textures
{
	[Description("QUALITY_TEXTURES_LOW", "QUALITY_TEXTURES_LOW_DESC")]
	LOW,
	[Description("QUALITY_TEXTURES_MEDIUM", "QUALITY_TEXTURES_MEDIUM_DESC")]
	MEDIUM,
	[Description("QUALITY_TEXTURES_HIGH", "QUALITY_TEXTURES_HIGH_DESC")]
	HIGH,
	[Description("QUALITY_TEXTURES_ULTRA", "QUALITY_TEXTURES_ULTRA_DESC")]
	ULTRA
}

/// <summary>
/// Each value equals the frame count in its name: OFF is 0, ONE_FRAME 1 and TWO_FRAMES 2.
/// </summary>
public enum Quality_VerticalSync
{
	[Description("QUALITY_VERTICAL_SYNC_OFF", "QUALITY_VERTICAL_SYNC_OFF_DESC")]
	OFF,
	[Description("QUALITY_VERTICAL_SYNC_1_FRAME", "QUALITY_VERTICAL_SYNC_1_FRAME_DESC")]
	ONE_FRAME,
	[Description("QUALITY_VERTICAL_SYNC_2_FRAME", "QUALITY_VERTICAL_SYNC_2_FRAME_DESC")]
	TWO_FRAMES
}

public enum Quality_VolumetricClouds
{
	[Description("QUALITY_VOLUMETRIC_CLOUDS_OFF", "QUALITY_VOLUMETRIC_CLOUDS_OFF_DESC")]
	OFF,
	[Description("QUALITY_VOLUMETRIC_CLOUDS_LOW", "QUALITY_VOLUMETRIC_CLOUDS_LOW_DESC")]
	LOW,
	[Description("QUALITY_VOLUMETRIC_CLOUDS_MEDIUM", "QUALITY_VOLUMETRIC_CLOUDS_MEDIUM_DESC")]
	MEDIUM,
	[Description("QUALITY_VOLUMETRIC_CLOUDS_HIGH", "QUALITY_VOLUMETRIC_CLOUDS_HIGH_DESC")]
	HIGH
}

public enum Temperature
{
	[Description("QUALITY_TEMPERATURE_FAHRENHEIT", "")]
	FAHRENHEIT,
	[Description("QUALITY_TEMPERATURE_CELSIUS", "")]
	CELSIUS
}

/// <summary>
/// Floating | Underwater gives 3; test bits with a bitwise AND, since HasFlag(None) returns true
/// for any value.
/// </summary>
[Flags]
public enum UsingConstraint
{
	None = 0,
	Floating = 1,
	Underwater = 2
}

/// <summary>
/// Older -1, Equal 0 and Newer 1 match the sign of a CompareTo result, so Math.Sign of a comparison
/// casts straight to this type.
/// </summary>
public enum VersionStatus
{
	Older = -1,
	Equal,
	Newer
}

public enum ZoneGenerationType
{
	Procedural,
	Position
}
