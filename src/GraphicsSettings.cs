// The game's graphics options (preset, frame rate, quality levels, resolution), saved in the "Graphics" section of the options file.
using Prinelix.Serialization.Json;

/// <summary>
/// A new instance holds the MEDIUM preset's values. Options keeps one instance; the graphics menu
/// edits a ShallowCopy and stores it back on Apply.
/// </summary>
public class GraphicsSettings : ISaveable
{
	public Quality_Preset Preset = Quality_Preset.MEDIUM;
	/// <summary>
	/// Display text of the chosen resolution ("1920 x 1080"); empty means the current window size.
	/// </summary>
	public string Resolution = string.Empty;
	public Quality_FixedFrameRate FixedFrameRate = Quality_FixedFrameRate.OFF;
	public Quality_VerticalSync VerticalSync = Quality_VerticalSync.OFF;
	public Quality_OFF_ON FullScreen = Quality_OFF_ON.ON;
	public Quality_ColorMode ColorMode = Quality_ColorMode.NORMAL;
	/// <summary>
	/// Slider value 0..1, mapped by the menu to 60..90 degrees.
	/// </summary>
	public float FieldOfView = 0f;
	public Quality_DrawDistance DrawDistance = Quality_DrawDistance.FAR;
	public Quality_Textures TextureQuality = Quality_Textures.MEDIUM;
	public Quality_Shadows ShadowQuality = Quality_Shadows.MEDIUM;
	public Quality_LOW_ULTRA ShaderQuality = Quality_LOW_ULTRA.MEDIUM;
	public Quality_BillboardDensity BillboardDensity = Quality_BillboardDensity.MEDIUM;
	public Quality_Grass Grass = Quality_Grass.ON;
	public Quality_VolumetricClouds Clouds = Quality_VolumetricClouds.LOW;
	public Quality_Antialiasing Antialiasing = Quality_Antialiasing.FXAA;
	public Quality_AmbientOcclusion AmbientOcclusion = Quality_AmbientOcclusion.OFF;
	public Quality_MotionBlur MotionBlur = Quality_MotionBlur.OFF;
	public Quality_Bloom Bloom = Quality_Bloom.OFF;
	public Quality_OFF_ON LensEffects = Quality_OFF_ON.ON;
	public Quality_LAPTOP_ULTRA WaterQuality = Quality_LAPTOP_ULTRA.MEDIUM;
	public Quality_OFF_HIGH WaterReflections = Quality_OFF_HIGH.OFF;
	public Quality_Caustics Caustics = Quality_Caustics.ON;

	/// <summary>
	/// All fields are values, so a member-wise copy is independent of the original.
	/// </summary>
	public GraphicsSettings ShallowCopy()
	{
		return (GraphicsSettings)MemberwiseClone();
	}

	public JObject Save()
	{
		var data = new JObject();
		data.AddField("Preset", JSerializer.Serialize(Preset));
		data.AddField("Resolution", Resolution ?? string.Empty);
		data.AddField("FixedFrameRate", JSerializer.Serialize(FixedFrameRate));
		data.AddField("VerticalSync", JSerializer.Serialize(VerticalSync));
		data.AddField("FullScreen", JSerializer.Serialize(FullScreen));
		data.AddField("ColorMode", JSerializer.Serialize(ColorMode));
		data.AddField("FieldOfView", FieldOfView);
		data.AddField("DrawDistance", JSerializer.Serialize(DrawDistance));
		data.AddField("TextureQuality", JSerializer.Serialize(TextureQuality));
		data.AddField("ShadowQuality", JSerializer.Serialize(ShadowQuality));
		data.AddField("ShaderQuality", JSerializer.Serialize(ShaderQuality));
		data.AddField("BillboardDensity", JSerializer.Serialize(BillboardDensity));
		data.AddField("Grass", JSerializer.Serialize(Grass));
		data.AddField("Clouds", JSerializer.Serialize(Clouds));
		data.AddField("Antialiasing", JSerializer.Serialize(Antialiasing));
		data.AddField("AmbientOcclusion", JSerializer.Serialize(AmbientOcclusion));
		data.AddField("MotionBlur", JSerializer.Serialize(MotionBlur));
		data.AddField("Bloom", JSerializer.Serialize(Bloom));
		data.AddField("LensEffects", JSerializer.Serialize(LensEffects));
		data.AddField("WaterQuality", JSerializer.Serialize(WaterQuality));
		data.AddField("WaterReflections", JSerializer.Serialize(WaterReflections));
		data.AddField("Caustics", JSerializer.Serialize(Caustics));
		return data;
	}

	/// <summary>
	/// Fields missing from the data keep their current values.
	/// </summary>
	public void Load(JObject data)
	{
		OptionsFields.Read(data, "Preset", ref Preset);
		OptionsFields.Read(data, "Resolution", ref Resolution);
		OptionsFields.Read(data, "FixedFrameRate", ref FixedFrameRate);
		OptionsFields.Read(data, "VerticalSync", ref VerticalSync);
		OptionsFields.Read(data, "FullScreen", ref FullScreen);
		OptionsFields.Read(data, "ColorMode", ref ColorMode);
		OptionsFields.Read(data, "FieldOfView", ref FieldOfView);
		OptionsFields.Read(data, "DrawDistance", ref DrawDistance);
		OptionsFields.Read(data, "TextureQuality", ref TextureQuality);
		OptionsFields.Read(data, "ShadowQuality", ref ShadowQuality);
		OptionsFields.Read(data, "ShaderQuality", ref ShaderQuality);
		OptionsFields.Read(data, "BillboardDensity", ref BillboardDensity);
		OptionsFields.Read(data, "Grass", ref Grass);
		OptionsFields.Read(data, "Clouds", ref Clouds);
		OptionsFields.Read(data, "Antialiasing", ref Antialiasing);
		OptionsFields.Read(data, "AmbientOcclusion", ref AmbientOcclusion);
		OptionsFields.Read(data, "MotionBlur", ref MotionBlur);
		OptionsFields.Read(data, "Bloom", ref Bloom);
		OptionsFields.Read(data, "LensEffects", ref LensEffects);
		OptionsFields.Read(data, "WaterQuality", ref WaterQuality);
		OptionsFields.Read(data, "WaterReflections", ref WaterReflections);
		OptionsFields.Read(data, "Caustics", ref Caustics);
	}
}
