/*
 * Holds a serializable map (editor metadata, object JSON and a 2D heightmap grid) and classifies
 * it by substrings of its editor Id; each check returns false when EditorData is null.
 */
using Prinelix.Serialization.Json;
using static Zone;

namespace Prinelix.Terrain
{
    [System.Serializable]
    public partial class Map
	{
		public MapEditorData EditorData;

		public JObject ObjectData;

		public float[,] HeightmapData;

		public Map()
		{
			EditorData = new MapEditorData();
		}

		public bool IsProceduralMap()
		{
			if (EditorData == null)
			{
				return false;
			}
			return EditorData.Id.Contains("INTERNAL_PROCEDURAL");
		}

		/// <summary>
		/// An Id holding "INTERNAL" but not "INTERNAL_PROCEDURAL" counts as custom here, yet
		/// IsUserMap reports false for it.
		/// </summary>
		public bool IsCustomMap()
		{
			if (EditorData == null)
			{
				return false;
			}
			return !IsProceduralMap();
		}

		private bool IsInternalMap()
		{
			if (EditorData == null)
			{
				return false;
			}
			return EditorData.Id.Contains("INTERNAL");
		}

		public bool IsUserMap()
		{
			if (EditorData == null)
			{
				return false;
			}
			return !IsInternalMap();
		}
	}
}
