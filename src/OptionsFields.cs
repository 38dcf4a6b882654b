// Reading of the game's options sections (GraphicsSettings, AudioSettings, GeneralSettings, InputSettings) from their JSON data.
using Prinelix.Serialization.Json;

internal static class OptionsFields
{
	/// <summary>
	/// Reads a field when it is present; a missing field or a JSON null keeps the current value.
	/// A value of the wrong kind throws JSerializerException, which fails the section's load.
	/// </summary>
	public static void Read<T>(JObject data, string key, ref T value)
	{
		JObject field = data.GetField(key);
		if (field == null || field.IsNull())
			return;

		value = JSerializer.Deserialize<T>(field);
	}
}
