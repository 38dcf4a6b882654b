// The game's general options (HUD, crosshair, units, tutorial, camera view, language, last save slot), saved in the
// "General" section of the options file.
using Prinelix.Serialization.Json;

namespace Prinelix
{
	public class GeneralSettings : ISaveable
	{
		public Quality_HUDInformation HudInformation = Quality_HUDInformation.ITEM_NAMES;
		public Quality_OFF_ON ShowCrosshair = Quality_OFF_ON.ON;
		public Quality_OFF_ON ShowHighlighting = Quality_OFF_ON.ON;
		public Temperature Temperature = Temperature.FAHRENHEIT;
		public Quality_OFF_ON Tutorial = Quality_OFF_ON.ON;
		public CameraViewMode CameraViewMode = CameraViewMode.FIRST_PERSON;
		/// <summary>
		/// Slider value 0..1 for how much the ocean rocks the camera.
		/// </summary>
		public float OceanRotationIntensity = 1f;
		/// <summary>
		/// Path or code of the chosen language; empty means the system language.
		/// </summary>
		public string LangPath = string.Empty;
		public bool AlwaysShowHotkeyBar = false;
		/// <summary>
		/// The save slot picked last; it names the slot folder and the stats keys.
		/// </summary>
		public int LastSaveSlotUsed = 0;

		public JObject Save()
		{
			var data = new JObject();
			data.AddField("HudInformation", JSerializer.Serialize(HudInformation));
			data.AddField("ShowCrosshair", JSerializer.Serialize(ShowCrosshair));
			data.AddField("ShowHighlighting", JSerializer.Serialize(ShowHighlighting));
			data.AddField("Temperature", JSerializer.Serialize(Temperature));
			data.AddField("Tutorial", JSerializer.Serialize(Tutorial));
			data.AddField("CameraViewMode", JSerializer.Serialize(CameraViewMode));
			data.AddField("OceanRotationIntensity", OceanRotationIntensity);
			data.AddField("LangPath", LangPath ?? string.Empty);
			data.AddField("AlwaysShowHotkeyBar", AlwaysShowHotkeyBar);
			data.AddField("LastSaveSlotUsed", LastSaveSlotUsed);
			return data;
		}

		/// <summary>
		/// Fields missing from the data keep their current values.
		/// </summary>
		public void Load(JObject data)
		{
			OptionsFields.Read(data, "HudInformation", ref HudInformation);
			OptionsFields.Read(data, "ShowCrosshair", ref ShowCrosshair);
			OptionsFields.Read(data, "ShowHighlighting", ref ShowHighlighting);
			OptionsFields.Read(data, "Temperature", ref Temperature);
			OptionsFields.Read(data, "Tutorial", ref Tutorial);
			OptionsFields.Read(data, "CameraViewMode", ref CameraViewMode);
			OptionsFields.Read(data, "OceanRotationIntensity", ref OceanRotationIntensity);
			OptionsFields.Read(data, "LangPath", ref LangPath);
			OptionsFields.Read(data, "AlwaysShowHotkeyBar", ref AlwaysShowHotkeyBar);
			OptionsFields.Read(data, "LastSaveSlotUsed", ref LastSaveSlotUsed);
		}
	}
}
