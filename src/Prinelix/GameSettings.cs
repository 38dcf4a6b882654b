/*
 * Holds the custom game options and saves and loads them as a JObject. Save writes six of the
 * fields; Mode and World are set only by the constructor. Load reads each key only when present,
 * so missing keys keep their current values, and it raises a difficulty changed event after every
 * load.
 */
using Prinelix.Serialization.Json;
using Renmelia;
using UnityEngine;

using REvent = Prinelix.Events.DifficultyChangedEvent;

namespace Prinelix
{
	/// <summary>
	/// Represents what would have been 'customsettings' originally.
	/// </summary>
	public class GameSettings : ISaveable
	{
		#region Data

		public EGameMode Mode;
		public EGameDifficultyMode Difficulty;
		public EGameWorldMode World;
		public EGameGenderMode Gender;
		/// <summary>
		/// Defaults to Female, a value that survives a Load without a Gender2 key.
		/// </summary>
		public EGameGenderMode Gender2 = EGameGenderMode.Female;
		public EGamePermadeathMode Permadeath;
		public EGameWildlifeMode Wildlife;
		public EGameStartingCrate StartingCrate;

		/// <summary>
		/// In multiplayer the server peer decides, with Male when there is no server peer.
		/// Otherwise ids 0 and 1 use the two stored fields, and higher ids alternate by parity: id
		/// 2 casts 0, id 3 casts 1.
		/// </summary>
		public EGameGenderMode GetGenderById(int id)
		{
			if (Game.Mode.IsMultiplayer())
			{
				return PlayerRegistry.ServerPeer?.GetGenderById(id) ?? EGameGenderMode.Male;
			}
			else
			{
				switch (id)
				{
					case 0: return Gender;
					case 1: return Gender2;
					default: return (EGameGenderMode)(id % 2);
				}
			}
		}

		#endregion Data

		public GameSettings() { }

		public GameSettings(EGameMode mode, EGameDifficultyMode difficulty, EGameWorldMode world, EGameGenderMode gender, EGameGenderMode gender2, EGamePermadeathMode permadeath, EGameWildlifeMode wildlife, EGameStartingCrate startingCrate)
		{
			Mode = mode;
			Difficulty = difficulty;
			World = world;
			Gender = gender;
			Gender2 = gender2;
			Permadeath = permadeath;
			Wildlife = wildlife;
			StartingCrate = startingCrate;
		}

		#region Serialization

		public JObject Save()
		{
			JObject data = new JObject();
			data.AddField("Difficulty", JSerializer.Serialize(Difficulty));
			data.AddField("Gender", JSerializer.Serialize(Gender));
			data.AddField("Gender2", JSerializer.Serialize(Gender2));
			data.AddField("Permadeath", JSerializer.Serialize(Permadeath));
			data.AddField("Wildlife", JSerializer.Serialize(Wildlife));
			data.AddField("StartingCrate", JSerializer.Serialize(StartingCrate));
			return data;
		}

		public void Load(JObject data)
		{
			var field = data.GetField("Difficulty");
			if (field != null) Difficulty = JSerializer.Deserialize<EGameDifficultyMode>(field);

			// Reads "CharacterGender" when present and falls back to "Gender", so data saved under
			// either key loads.
			var charGenderField = data.GetField("CharacterGender") ?? data.GetField("Gender");
			if (charGenderField != null) Gender = JSerializer.Deserialize<EGameGenderMode>(charGenderField);

			var gender2Field = data.GetField("Gender2");
			if (gender2Field != null) Gender2 = JSerializer.Deserialize<EGameGenderMode>(gender2Field);

			var permaDeathField = data.GetField("Permadeath");
			if (permaDeathField != null) Permadeath = JSerializer.Deserialize<EGamePermadeathMode>(permaDeathField);

			var wildlifeField = data.GetField("Wildlife");
			if (wildlifeField != null) Wildlife = JSerializer.Deserialize<EGameWildlifeMode>(wildlifeField);

			// Uses the field name as the key, so renaming the field changes the saved and loaded
			// key.
			var startingCrateField = data.GetField(nameof(StartingCrate));
			if (startingCrateField != null) StartingCrate = JSerializer.Deserialize<EGameStartingCrate>(startingCrateField);

			// Raised even when no fields were present, so listeners re-read the difficulty after
			// every Load.
			Events.EventManager.RaiseEvent(new REvent());

			Debug.Log("CustomSettings::Load::Loaded:: Difficulty " + Difficulty);
		}

		#endregion Serialization
	}
}
