// The game's input options (toggles, mouse, joystick-to-player assignments, saved key maps), saved in the "Input"
// section of the options file.
using System.Collections.Generic;
using Prinelix.Serialization.Json;

namespace Prinelix
{
	public class InputSettings : ISaveable
	{
		public Quality_OFF_ON ToggleRadialMenus = Quality_OFF_ON.OFF;
		public Quality_OFF_ON CrouchToggle = Quality_OFF_ON.OFF;
		public Quality_OFF_ON SprintToggle = Quality_OFF_ON.OFF;
		public Quality_OFF_ON AutoWalk = Quality_OFF_ON.OFF;
		public Quality_OFF_ON InvertY = Quality_OFF_ON.OFF;
		/// <summary>
		/// Slider value 0..1; MouseLook doubles it.
		/// </summary>
		public float MouseSmoothness = 0.5f;
		/// <summary>
		/// Slider value 0..1; MouseLook multiplies it by 6.
		/// </summary>
		public float MouseSensitivity = 0.5f;
		/// <summary>
		/// Player assigned to each joystick, keyed by the joystick's device GUID.
		/// </summary>
		public Dictionary<string, ControllerAssignment> ControllerAssignments = new Dictionary<string, ControllerAssignment>();
		/// <summary>
		/// JSON text of the player's mouse and keyboard maps, written by RewiredOptions before
		/// each save and stored as the "RewiredData" node.
		/// </summary>
		public string RewiredJsonData = string.Empty;

		public JObject Save()
		{
			var data = new JObject();
			data.AddField("ToggleRadialMenus", JSerializer.Serialize(ToggleRadialMenus));
			data.AddField("CrouchToggle", JSerializer.Serialize(CrouchToggle));
			data.AddField("SprintToggle", JSerializer.Serialize(SprintToggle));
			data.AddField("AutoWalk", JSerializer.Serialize(AutoWalk));
			data.AddField("InvertY", JSerializer.Serialize(InvertY));
			data.AddField("MouseSmoothness", MouseSmoothness);
			data.AddField("MouseSensitivity", MouseSensitivity);

			var assignments = new JObject();
			foreach (var kvp in ControllerAssignments)
			{
				if (kvp.Value == null)
					continue;
				var assignment = new JObject();
				assignment.AddField("ControllerName", kvp.Value.ControllerName ?? string.Empty);
				assignment.AddField("ControllerGuid", kvp.Value.ControllerGuid ?? string.Empty);
				assignment.AddField("PlayerId", kvp.Value.PlayerId);
				assignments.AddField(kvp.Key, assignment);
			}
			data.AddField("ControllerAssignments", assignments);

			if (!string.IsNullOrWhiteSpace(RewiredJsonData))
				data.AddField("RewiredData", new JObject(RewiredJsonData));

			return data;
		}

		/// <summary>
		/// Fields missing from the data keep their current values.
		/// </summary>
		public void Load(JObject data)
		{
			OptionsFields.Read(data, "ToggleRadialMenus", ref ToggleRadialMenus);
			OptionsFields.Read(data, "CrouchToggle", ref CrouchToggle);
			OptionsFields.Read(data, "SprintToggle", ref SprintToggle);
			OptionsFields.Read(data, "AutoWalk", ref AutoWalk);
			OptionsFields.Read(data, "InvertY", ref InvertY);
			OptionsFields.Read(data, "MouseSmoothness", ref MouseSmoothness);
			OptionsFields.Read(data, "MouseSensitivity", ref MouseSensitivity);

			JObject assignments = data.GetField("ControllerAssignments");
			if (assignments != null && assignments.Type == JObject.EToken.OBJECT)
			{
				ControllerAssignments = new Dictionary<string, ControllerAssignment>();
				for (int i = 0; i < assignments.Keys.Count; i++)
				{
					JObject assignmentData = assignments.Children[i];
					var assignment = new ControllerAssignment();
					OptionsFields.Read(assignmentData, "ControllerName", ref assignment.ControllerName);
					OptionsFields.Read(assignmentData, "ControllerGuid", ref assignment.ControllerGuid);
					OptionsFields.Read(assignmentData, "PlayerId", ref assignment.PlayerId);
					ControllerAssignments[assignments.Keys[i]] = assignment;
				}
			}

			JObject rewiredData = data.GetField("RewiredData");
			if (rewiredData != null && !rewiredData.IsNull())
				RewiredJsonData = rewiredData.ToString();
		}
	}
}
