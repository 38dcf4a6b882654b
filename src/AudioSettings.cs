// The game's audio options: linear 0..1 volume per mixer channel, saved in the "Audio" section of the options file.
using Prinelix.Serialization.Json;

/// <summary>
/// AudioManager turns each volume into decibels on the mixer parameter of the same name.
/// </summary>
public class AudioSettings : ISaveable
{
	public float MasterVolume = 1f;
	public float MusicVolume = 1f;
	public float EnvironmentVolume = 1f;
	public float EffectsVolume = 1f;
	public float VoiceVolume = 1f;
	public float UIVolume = 1f;

	public JObject Save()
	{
		var data = new JObject();
		data.AddField("MasterVolume", MasterVolume);
		data.AddField("MusicVolume", MusicVolume);
		data.AddField("EnvironmentVolume", EnvironmentVolume);
		data.AddField("EffectsVolume", EffectsVolume);
		data.AddField("VoiceVolume", VoiceVolume);
		data.AddField("UIVolume", UIVolume);
		return data;
	}

	/// <summary>
	/// Fields missing from the data keep their current values; loaded volumes are clamped to 0..1.
	/// </summary>
	public void Load(JObject data)
	{
		OptionsFields.Read(data, "MasterVolume", ref MasterVolume);
		OptionsFields.Read(data, "MusicVolume", ref MusicVolume);
		OptionsFields.Read(data, "EnvironmentVolume", ref EnvironmentVolume);
		OptionsFields.Read(data, "EffectsVolume", ref EffectsVolume);
		OptionsFields.Read(data, "VoiceVolume", ref VoiceVolume);
		OptionsFields.Read(data, "UIVolume", ref UIVolume);

		MasterVolume = Clamp01(MasterVolume);
		MusicVolume = Clamp01(MusicVolume);
		EnvironmentVolume = Clamp01(EnvironmentVolume);
		EffectsVolume = Clamp01(EffectsVolume);
		VoiceVolume = Clamp01(VoiceVolume);
		UIVolume = Clamp01(UIVolume);
	}

	private static float Clamp01(float value)
	{
		return float.IsNaN(value) ? 1f : value < 0f ? 0f : value > 1f ? 1f : value;
	}
}
