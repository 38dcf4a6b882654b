/*
 * Serializable metadata for one map in the editor, with nested enums for where a map came from and
 * its status. The constructor gives each instance a fresh GUID Id, the build version as a padded
 * string, the island biome, empty text and "--" dates. Valid and both preview textures are not
 * serialized, so only the raw large preview bytes persist.
 */
using UnityEngine;
using static Zone;

namespace Prinelix.Terrain
{
    [System.Serializable]
    public class MapEditorData
	{
		[System.NonSerialized]
		public bool Valid;

		public int VersionNumber;

		public string Id;

		public string GameVersionNumber;

		public BiomeType Biome;

		public string Name;

		public string Author;

		public string Description;

		public string DateCreated;

		public string DateEdited;

		public string DateAdded;

		public EMapSource Source;

		public EMapState State;

		public byte[] LargePreviewImageBytes;

		[System.NonSerialized]
		public Texture2D LargePreviewImage;

		[System.NonSerialized]
		public Texture2D SmallPreviewImage;

		public MapEditorData()
		{
			Valid = true;
			// A GUID string holds only hex digits and hyphens, so it never contains "INTERNAL" and
			// Map treats a fresh map as a user map.
			Id = System.Guid.NewGuid().ToString();
			GameVersionNumber = ExtensionMethods.ToPaddedString(BuildInformation.BuildVersion);
			Biome = BiomeType.ISLAND;
			Name = "";
			Author = "";
			Description = "";
			DateCreated = "--";
			DateEdited = "--";
			DateAdded = "--";
		}

		public enum EMapSource
		{
			[Description("MAP_SOURCE_LOCAL", "")]
			Local,
			[Description("MAP_SOURCE_COMMUNITY", "")]
			Community
		}
		public enum EMapState
		{
			[Description("MAP_STATUS_CURRENT", "")]
			Current,
			[Description("MAP_STATUS_OLDER", "")]
			Older,
			[Description("MAP_STATUS_UNAVAILABLE", "")]
			Unavailable
		}
	}
}
